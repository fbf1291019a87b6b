/*
 * Shows a fading overlay with a message while a caller-supplied action runs. Run builds the screen
 * and adds it to the ScreenManager. Update invokes the action once, after the transition on has
 * finished, and polls the completion callback every frame. The screen exits once that callback
 * reports done and the minimum display time has run out. Draw fades the back buffer to FadeColor
 * by TransitionAlpha and draws the message at the bottom centre of its layout cell.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.GameStateManagement;
using MiGMadness.Common;

namespace MiGMadness.Screens
{
    internal class ProgressScreen : GameScreen
    {
        #region Constants

        private const float BUTTONS_FONT_SCALE = 0.5f;

        #endregion


        #region Fields

        Texture2D gradientTexture;

        string _message;
        System.Action _action;
        ActionComplete _isActionComplete;
        Rectangle _messageRect;
        Rectangle _footerLeftRegion;
        Rectangle _footerRightRegion;
        Rectangle _footerRegion;

        bool _actionInvoked = false;
        bool loadingIsSlow = false;
        bool otherScreensAreGone = false;
        bool _loadingComplete = false;
        float _minimumDurationSeconds;
        /// <summary>
        /// Seconds still to show, counted down from MinimumDurationSeconds and clamped at 0.
        /// </summary>
        float _timeRemaining;

        #endregion


        #region Properties

        public Color FadeColor { get; set; }
        byte ControlsAlpha { get { return PositionToAlpha((1.0f - TransitionPosition) * _controlsTransitionPosition); } }
        public float MinimumDurationSeconds
        {
            get { return _minimumDurationSeconds; }
            // Setting the minimum restarts the countdown.
            set { _minimumDurationSeconds = value; _timeRemaining = value; }
        }
        bool _showOkButton = true;
        bool _showCancelButton = true;

        #endregion


        #region Video

        float _controlsTransitionPosition = 1;

        #endregion


        #region Initialization

        /// <summary>
        /// The constructor is private, so screens are made only through Run.
        /// </summary>
        private ProgressScreen(string message, System.Action action, ActionComplete isActionComplete)
        {
            this.FadeColor = Color.Black;
            // Set the details about this message box
            _message = message;
            _action = action;
            _isActionComplete = isActionComplete;

            // Lay out the content region for the message text
            // We want the text in the bottom half of the screen,
            // 3/4s the width
            Rectangle[,] rects = LayoutManager.Instance.GetCellRectangles(new string[] { "*", "0.75", "*" }, new string[] { "*", "0.25", "0.25", "*" }, true);
            // The first index is the column. Cell [1,1] is the 0.75-wide middle column in the
            // second of four rows, and [1,2] is the row under it.
            _messageRect = rects[1, 1];
            Rectangle footerRegion = rects[1, 2];

            // Now, we want to split up the footer section into two regions - OK and Cancel, which line up
            // vertically with the content region above it (and Cancel ok/Cancel is in column 2 of the main content
            rects = LayoutManager.Instance.GetCellRectangles(new string[] { "*", "0.15", "*" }, new string[] { "*" }, footerRegion);
            _footerLeftRegion = rects[0, 0];
            _footerRightRegion = rects[2, 0];

            // Create a union of the two footer regions, for testing touch inputs on the whole footer region
            _footerRegion = Rectangle.Union(_footerLeftRegion, _footerRightRegion);

            // This transition time decides how soon the action is invoked.
            TransitionOnTime = TimeSpan.FromSeconds(.2);
        }


        public override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// A minimum of 0 lets the screen close as soon as the callback reports completion.
        /// </summary>
        public static void Run(ScreenManager screenManager, string message, System.Action action, ActionComplete isActionComplete, bool loadingIsSlow)
        {
            Run(screenManager, message, action, isActionComplete, loadingIsSlow, 0);
        }

        public static void Run(ScreenManager screenManager, string message, System.Action action, ActionComplete isActionComplete, bool loadingIsSlow, float minimumDurationSeconds)
        {
            ProgressScreen screen = new ProgressScreen(message, action, isActionComplete);
            screen.loadingIsSlow = loadingIsSlow;
            screen.MinimumDurationSeconds = minimumDurationSeconds;
            screenManager.AddScreen(screen);
        }

        #endregion


        #region Update and Draw

        /// <summary>
        /// Updates the MessageBox.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            _timeRemaining -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (_timeRemaining <= 0)
            {
                _timeRemaining = 0;
            }

            // Both conditions must hold. For example, with a 2 s minimum and work done after 0.5
            // s, the screen stays until 2 s.
            bool isActionComplete = _isActionComplete();
            if (isActionComplete && _timeRemaining <= 0)
            {
                ExitScreen();
                _loadingComplete = true;
            }

            // The action fires only once, on the first update where the transition on is complete,
            // so the message is fully shown before the work begins.
            if (!_actionInvoked && TransitionPosition <= 0f)
            {
                _actionInvoked = true;
                _action();
            }
        }

        // Draws the MessageBox, which fades the background to the fade colour
        // and shows the message.
        public override void Draw(GameTime gameTime)
        {
            // Drawing uses the whole viewport so the fade covers the entire screen, whatever
            // viewport was set before.
            ScreenManager.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;

            ScreenManager.FadeBackBufferToColor(this.FadeColor, this.TransitionAlpha);

            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            if (!string.IsNullOrEmpty(_message))
            {
                TextContext textContext = default(TextContext);
                textContext.SpriteBatch = ScreenManager.SpriteBatch;
                textContext.Font = ScreenManager.Font;
                // The text alpha follows TransitionAlpha, so the message fades together with the
                // overlay.
                textContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
                textContext.Scale = 1;

                LayoutManager.DrawText(textContext, 0, _messageRect,
                    PointAlignment.BottomCenter, PointAlignment.BottomCenter, _message);
            }

            ScreenManager.SpriteBatch.End();
        }

        #endregion
    }
}
