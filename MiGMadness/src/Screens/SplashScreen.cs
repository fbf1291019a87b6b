/*
 * Start-up screen that fades in the splash texture, fitted to the viewport with its aspect ratio
 * kept. It draws two credit lines at the bottom right and a pulsing prompt to press the select
 * control. The first player to press select becomes the primary player. The screen then replaces
 * itself with a background, an animated background and the main menu, and asks for a storage
 * device. Layout cells are computed once in the constructor.
 */
#region Using Statements

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MiGMadness.Common;
using MiGMadness.GameStateManagement;

#endregion

#region Namespace Declaration

namespace MiGMadness.Screens
{
    #region Class Declaration

    /// <summary>
    /// The splash screen shown at start-up. It waits for a player to press
    /// the select button and then opens the main menu.
    /// </summary>
    class SplashScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created on the first LoadContent and unloaded in UnloadContent, so UnloadContent must
        /// follow a LoadContent; the splash texture itself comes from ScreenManager.Content.
        /// </summary>
        ContentManager content;

        Texture2D _splashTexture;

        Rectangle _bodyRegion;
        Rectangle _textRegion;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public SplashScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            LayoutManager layoutManager = LayoutManager.Instance;
            // One column over two rows: the star row takes what remains, and the 0.25 row holds
            // the credits and the prompt.
            Rectangle[,] combinedRegion =
                layoutManager.GetCellRectangles(new string[] { "*" },
                                                new string[] { "*", "0.25", },
                                                true);

            _bodyRegion = combinedRegion[0, 0];
            _textRegion = combinedRegion[0, 1];
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            _splashTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/Splash");
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Draws the splash screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Alpha follows TransitionAlpha, so the splash fades over the 0.5 s on and off
            // transitions set in the constructor.
            Color color = new Color(255, 255, 255, (int)TransitionAlpha);
            Rectangle bodyRegion = LayoutManager.GetAspectCorrectRectForTexture(_splashTexture, PointAlignment.MiddleCenter, viewport);
            ScreenManager.SpriteBatch.Draw(_splashTexture, bodyRegion, color);

            float fontScale;
            double seconds = gameTime.TotalGameTime.TotalSeconds;
            // sin(6t) + 1 runs from 0 to 2, so fontScale pulses between 1.0 and 1.1 with a period
            // of 2π/6, about 1.05 s; at t = 0 it is 1.05.
            float coeff = ((float)Math.Sin(seconds * 6)) + 1;
            color = Color.White;
            fontScale = 1 + (coeff * 0.05f);
            color = Color.White;
            color.A = TransitionAlpha;
            TextContext textContext = new TextContext();
            textContext.SpriteBatch = ScreenManager.SpriteBatch;
            textContext.Font = MiGMadnessGame.FontManager.SmallFont;
            textContext.Color = color;
            textContext.Scale = 0.7f;
            // Credits are anchored at the text region's bottom-right corner, inset 16 pixels. The
            // second line is lifted by the height DrawText returns for the first, so the lines
            // stack without overlap.
            Vector2 pos = LayoutManager.GetPositionInRegion(_textRegion, PointAlignment.BottomRight);
            pos.X -= 16;
            pos.Y -= 16;
            Vector2 size = LayoutManager.DrawText(textContext, 0, pos, PointAlignment.BottomRight, "http://studio.example");
            pos.Y -= size.Y;
            size = LayoutManager.DrawText(textContext, 0, pos, PointAlignment.BottomRight, "Twitter @ExampleStudio");

            color = new Color(color.R, color.G, color.B, TransitionAlpha);
            TextContext hintTextContext = new TextContext();
            hintTextContext.SpriteBatch = ScreenManager.SpriteBatch;
            hintTextContext.Font = ScreenManager.HintFont;
            hintTextContext.Color = color;
            hintTextContext.Scale = fontScale;
            
            TextContext listTextContext = new TextContext();
            listTextContext.SpriteBatch = hintTextContext.SpriteBatch;
            listTextContext.Font = ScreenManager.ButtonFont;
            listTextContext.Color = color;
            // The button glyphs are drawn at half the pulsing hint scale, so both pulse together.
            listTextContext.Scale = fontScale * 0.5f;

            // The prompt's wording depends on whether the default player's gamepad is connected.
            LayoutManager.DrawControlsText(hintTextContext, listTextContext, _textRegion, PointAlignment.BottomCenter, PointAlignment.BottomCenter,
                                           MiGMadnessGame.PlayerManager.DefaultPlayer.Controls.IsGamePadConnected,
                                           "Press {0} to continue", "\'");

            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Handle inputs for title.
        /// </summary>
        public override void HandleInput(GameControls input)
        {
            // MenuSelectWho is null until some player presses select; that player's index is kept
            // as the primary player.
            PlayerIndex? playerIndex = input.MenuSelectWho;
            // We pressed the start button, 
            if (playerIndex != null)
            {
                MiGMadnessGame.PlayerManager.PrimaryPlayerIndex = playerIndex.Value;
                // The backgrounds are added before the main menu, which is added last.
                ScreenManager.AddScreen(new BackgroundScreen());
                ScreenManager.AddScreen(new AnimatedBackgroundScreen());
                ScreenManager.AddScreen(new MainMenuScreen());
                ExitScreen();

                // The storage-device prompt comes after the new screens are queued and this screen
                // is told to exit.
                MiGMadnessGame.PlayerManager.PromptForStorageDevice();
            }
        }

        #endregion Methods
    }

    #endregion Class Declaration
}

#endregion Namespace Declaration
