/*
 * Shows a full-screen upsell page that cross-fades through a fixed list of slide images every two
 * seconds. Darkened header and footer bands carry a title and three controller prompts, and
 * feature lines cycle through a message system. The constructor computes all regions and queues
 * the feature lines. LoadContent must run before Update or Draw, because both index the slide
 * array it fills. Select raises Accepted and cancel raises Cancelled, and both exit the screen;
 * the screen also cancels itself once Update sees that the game is full.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using MiGMadness.Common;
using MiGMadness.GameStateManagement;
using MiGMadness.Messages;

namespace MiGMadness.Screens
{
    public class BuyScreen : GameScreen
    {
        const float BUTTONS_FONT_SCALE = 0.5f;
        const float HEADING_FONT_SCALE = 1f;
        /// <summary>
        /// Seconds per slide: Update adds elapsed/2 to _slidePosition, so at 60 fps each frame adds
        /// about 0.0083 and a slide advances after roughly 120 frames.
        /// </summary>
        const float SLIDE_DURATION_SECONDS = 2;

        const float MESSAGE_HEADING_SCALE = 0.5f;
        const float MESSAGE_INFO_SCALE = 0.4f;

        /// <summary>
        /// Countdown length in seconds for every queued message, unless AddNameCredit is given
        /// another duration.
        /// </summary>
        const float CreditNameDuration = 7f;

        Texture2D gradientTexture;

        Rectangle _messageRect;

        Rectangle _headerRegion;
        Rectangle _footerRegion;
        Rectangle _footerLeftRegion;
        Rectangle _footerCenterRegion;
        Rectangle _footerRightRegion;

        /// <summary>
        /// Slide drawn underneath at full opacity; it becomes the outgoing slide each time
        /// _slideIndex advances.
        /// </summary>
        Texture2D _lastSlideTexture;

        Texture2D[] _slideTextures;

        /// <summary>
        /// Index into _slideTextures of the slide drawn on top with variable alpha; it wraps to 0
        /// after the last entry.
        /// </summary>
        int _slideIndex;

        /// <summary>
        /// Progress from 0 to 1 through the current slide; it drives both the blend alpha in Draw
        /// and the advance in Update.
        /// </summary>
        float _slidePosition;

        public event EventHandler<EventArgs> Accepted;
        SceneItem _scene;

        /// <summary>
        /// Feature-line messages shown in the lower third of the message region; Update refills
        /// them whenever both systems are empty.
        /// </summary>
        MessageSystem _creditHeadingSystem;
        MessageSystem _creditNameSystem;

        public event EventHandler<EventArgs> Cancelled;

        public BuyScreen()
        {
            IsPopup = false;

            // The display area is split into the following rows:

            // - header area
            // - message area
            // - footer area

            var areaHeights = new string[] { "0.15", "*", "0.1" };

            // Three columns (two flexible columns around a 0.15 center) by three rows; cells are
            // indexed [column, row], so [1,0] is the top middle cell.
            var cells = LayoutManager.Instance.GetCellRectangles(new string[] { "*", "0.15", "*" }, areaHeights, true);

            _headerRegion = cells[1, 0];
            // Stretches the header to the full viewport width and moves its top to the viewport's
            // Y, first adding the old Y to the height so the bottom edge is kept when the viewport
            // Y is 0.
            _headerRegion.X = LayoutManager.Instance.EntireViewport.X;
            _headerRegion.Width = LayoutManager.Instance.EntireViewport.Width;
            _headerRegion.Height += _headerRegion.Y;
            _headerRegion.Y = LayoutManager.Instance.EntireViewport.Y;

            _messageRect = cells[1, 1];

            _footerLeftRegion = cells[0, 2];
            _footerCenterRegion = cells[1, 2];
            _footerRightRegion = cells[2, 2];

            // A single-column layout with the same row heights supplies a full-width footer row to
            // union with the left and right footer cells.
            cells = LayoutManager.Instance.GetCellRectangles(new string[] { "*" }, areaHeights, false);

            _footerRegion = Rectangle.Union(_footerLeftRegion, _footerRightRegion);
            _footerRegion = Rectangle.Union(_footerRegion, cells[0, 2]);

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            _creditHeadingSystem = new MessageSystem();
            
            var viewport = MiGMadnessGame.EntireViewport;
            // Heading messages occupy the bottom third of the message rectangle: for a rect 300
            // high at Top 100, the height is 99 and Y is 100 + 300 - 99 = 301.
            var height = (int) (_messageRect.Height * 0.33f);
            viewport.X = _messageRect.Left;
            viewport.Y = _messageRect.Height - height + _messageRect.Top;
            viewport.Width = _messageRect.Width;
            viewport.Height = height;
            _creditHeadingSystem.Viewport = viewport;

            _creditNameSystem = new MessageSystem();
            // Name messages use the game's bottom viewport rather than a region of this screen's
            // layout.
            var nameViewport = MiGMadnessGame.BottomViewport;
            _creditNameSystem.Viewport = nameViewport;

            _slideIndex = 0;
            _slidePosition = 0f;

            LoadCreditMessages();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            gradientTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/gradient");

            // Array order is display order; Update wraps past the last of these 14 entries back to
            // index 0.
            _slideTextures = new Texture2D[] { 
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide01"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide02"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide10"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide13"),

                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide05"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide06"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide14"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide08"),

                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide04"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide11"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide07"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide09"),

                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide16"),
                ScreenManager.Content.Load<Texture2D>("Content/Textures/buySlide15")
            };

            // Uses the first slide as the underlay so Draw has a previous slide before the first
            // advance; with _slideIndex also 0, the first blend draws a slide over itself.
            _lastSlideTexture = _slideTextures[0];

            _creditHeadingSystem.DoLoadContent();

            _creditNameSystem.DoLoadContent();

        }

        private void LoadCreditMessages()
        {
            // Each line counts down for 1 × 7 seconds. This runs from the constructor and again
            // from Update whenever both queues have drained, so the lines repeat.
            var sleepMultiplier = 1;
            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem,
                MessageAnimationStyle.Countdown,
                sleepMultiplier * CreditNameDuration,                                                                        
                "+ unlimited single player...", MESSAGE_HEADING_SCALE, 
                null, true
            ));

            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem,
                MessageAnimationStyle.Countdown, 
                sleepMultiplier * CreditNameDuration,
                "+ unlimited 1-4 player coop...", MESSAGE_HEADING_SCALE,
                null, true
            ));

            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem,
                MessageAnimationStyle.Countdown, 
                sleepMultiplier * CreditNameDuration,
                "+ more flyable aircraft...", MESSAGE_HEADING_SCALE
                , null, true
            ));

        }

        /// <summary>
        /// Shorthand overload that uses CreditNameDuration.
        /// </summary>
        void AddNameCredit(string text, ref bool nameAlt)
        {
            AddNameCredit(text, CreditNameDuration, ref nameAlt);
        }

        void AddNameCredit(string text, float duration, ref bool nameAlt)
        {
            _creditNameSystem.EnqueueMessage(new GenericTextMessage(_creditNameSystem,
                MessageAnimationStyle.Countdown,
                duration
                , text, MESSAGE_INFO_SCALE
                ));


            // Toggles the caller's flag, so consecutive calls alternate its value.
            nameAlt = !nameAlt;

        }

        /// <summary>
        /// Shared by the cancel input and by Update's full-game check; it raises Cancelled before
        /// exiting.
        /// </summary>
        void DoCancel()
        {
            if (Cancelled != null)
                Cancelled(this, EventArgs.Empty);

            ExitScreen();
        }

        public override void HandleInput(GameControls input)
        {

            // Select wins over cancel in the same frame because each branch returns.
            if (input.MenuSelect)
            {
                PlayMenuClick();

                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);

                ExitScreen();

                return;
            }
            if (input.MenuCancel)
            {
                PlayMenuClick();

                DoCancel();

                return;
            }

            // While the game is not full, a marketplace press starts a purchase for the player who
            // pressed it, and the screen stays open.
            if (MiGMadnessGame.IsNotFullGame)
            {

                var playerIndex = GameControls.Instance.MenuMarketplaceSelectWho;

                if (playerIndex.HasValue)
                {
                    PlayerManager.HandleBuyGame(playerIndex.Value);

                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            _slidePosition += (float) gameTime.ElapsedGameTime.TotalSeconds / SLIDE_DURATION_SECONDS;

            // Once progress passes 1, the top slide just shown becomes the underlay, and the next
            // index, wrapping at the array length, is drawn over it.
            if (_slidePosition > 1f)
            {
                _slidePosition = 0f;
                _lastSlideTexture = _slideTextures[_slideIndex];
                _slideIndex += 1;

                if (_slideIndex >= _slideTextures.Count())
                    _slideIndex = 0;

            }
            _creditHeadingSystem.Update(gameTime);
            _creditNameSystem.Update(gameTime);


            // Refills the feature lines only after both systems report no queued messages.
            if (_creditNameSystem.Count == 0 && _creditHeadingSystem.Count == 0)
            {
                LoadCreditMessages();

            }

            // Once the game is full, the screen closes itself through the cancel path and raises
            // Cancelled.
            if (MiGMadnessGame.IsFullGame)
            {
                DoCancel();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            
            // Draws to the whole screen regardless of the viewport left by earlier drawing.
            ScreenManager.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;

            // Washes the back buffer toward white at two thirds of the transition alpha; for
            // example, 255 becomes 170 when fully on.
            ScreenManager.FadeBackBufferToColor(Color.White, TransitionAlpha * 2 / 3);

            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            var destination = new Rectangle(MiGMadnessGame.EntireViewport.X, MiGMadnessGame.EntireViewport.Y, MiGMadnessGame.EntireViewport.Width, MiGMadnessGame.EntireViewport.Height);

            // SmoothStep runs from 1 at position 0 to 0 at position 1 with eased ends (0.5 at the
            // midpoint); PositionToAlpha turns that into the top slide's alpha.
            var slideBrightness = MathHelper.SmoothStep(1f, 0f, _slidePosition);
            var brightness = PositionToAlpha(slideBrightness);

            var rect = LayoutManager.GetTextureToFitRectangle(_lastSlideTexture, destination);
            var brightColor = new Color(255, 255, 255, 255);
            // Underlay at full opacity, then the current slide on top with the computed alpha,
            // both fitted into the whole viewport.
            ScreenManager.SpriteBatch.Draw(_lastSlideTexture, rect, brightColor);

            rect = LayoutManager.GetTextureToFitRectangle(_slideTextures[_slideIndex], destination);
            brightColor = new Color(255, 255, 255, (int)brightness);
            ScreenManager.SpriteBatch.Draw(_slideTextures[_slideIndex], rect, brightColor);

            // Darkened gradient bands sit behind the header and footer text; the footer band is
            // slightly more opaque (220 against 192).
            var color = new Color(32, 32, 32, 192);
            ScreenManager.SpriteBatch.Draw(gradientTexture, _headerRegion, color);

            color = new Color(32, 32, 32, 220);
            ScreenManager.SpriteBatch.Draw(gradientTexture, _footerRegion, color);

            var context = new TextContext()
            {
                SpriteBatch = ScreenManager.SpriteBatch,
                Font = MiGMadnessGame.FontManager.Title1,
                Color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha),
                Scale = HEADING_FONT_SCALE
            };

            LayoutManager.DrawText(context, 0f, _headerRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, "Want the full game?");

            var buttonContext = new TextContext
            {
                SpriteBatch = ScreenManager.SpriteBatch,
                Font = MiGMadnessGame.FontManager.Heading2,
                Color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha),
                Scale = HEADING_FONT_SCALE,
            };

            var controllerContext = new TextContext
            {
                SpriteBatch = ScreenManager.SpriteBatch,
                Font = MiGMadnessGame.FontManager.XboxControllerSpriteFont,
                Color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha),
                Scale = BUTTONS_FONT_SCALE,
            };

            // The pulse ranges from 0 to 2 with a period of 2π/6, about 1.05 s. Multiplied by
            // 0.025, it adds up to 0.05, so the controller glyph swings from 0.5 to 0.55 and the
            // label from 1.0 to 1.05.
            var controllerPulse = (float)(Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1f);
            var controllerTextScale = controllerContext.Scale + (controllerPulse * (BUTTONS_FONT_SCALE / 20));

            var buttonTextScale = buttonContext.Scale + (controllerPulse * (BUTTONS_FONT_SCALE / 20));


            var position = LayoutManager.GetPositionInRegion(_footerCenterRegion, PointAlignment.MiddleCenter);
            // The center prompt is drawn at a point 16 pixels below the middle of the center
            // footer cell, instead of aligned within a region.
            position.Y = position.Y + 16;

            // Side prompts use the fixed scales; only the center prompt gets the pulsing scales,
            // which are restored afterwards for the right prompt.
            controllerContext.Scale = BUTTONS_FONT_SCALE;
            buttonContext.Scale = HEADING_FONT_SCALE;

            LayoutManager.DrawControlsTextOptimised(buttonContext,
                controllerContext, _footerLeftRegion,
                PointAlignment.MiddleCenter,
                PointAlignment.MiddleCenter,
                " Quit", @"'");


            controllerContext.Scale =
                controllerTextScale;

            buttonContext.Scale = buttonTextScale;


            LayoutManager.DrawControlsTextOptimised(buttonContext,
                controllerContext, position,
                PointAlignment.MiddleCenter, " Unlock it", @"(");

            controllerContext.Scale = BUTTONS_FONT_SCALE;
            buttonContext.Scale = HEADING_FONT_SCALE;

            LayoutManager.DrawControlsTextOptimised(buttonContext,
                controllerContext, _footerRightRegion,
                PointAlignment.MiddleCenter,
                PointAlignment.MiddleCenter,
                " Keep playing", @")");

            // Ends this batch before the message systems draw on top of everything.
            ScreenManager.SpriteBatch.End();

            _creditHeadingSystem.Draw(gameTime);
            _creditNameSystem.Draw(gameTime);
        }

    }
}
