using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Common;
using MiGMadness.GameStateManagement;

namespace MiGMadness.Screens
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages or other general messages.
    /// </summary>
    public class MessageBoxScreen : GameScreen
    {
        #region Constants

        /// <summary>
        /// Scale for the controller-font glyph strings drawn beside the OK and Back labels.
        /// </summary>
        const float BUTTONS_FONT_SCALE = 0.5f;

        #endregion

        #region Fields

        Texture2D gradientTexture;

        string message;

        Rectangle _messageRect;
        Rectangle _footerLeftRegion;
        Rectangle _footerRightRegion;
        Rectangle _footerRegion;

        #endregion

        #region Properties

        /// Gets or sets color to fade the screen during transitions.
        /// Defaults to <see cref="Color.White"/>.
        public Color FadeColor { get; set; }

        /// <summary>
        /// Multiplies TransitionAlpha when dimming the back buffer. With the default 0.66, a fully
        /// shown box fades by (int)(255 * 0.66) = 168.
        /// </summary>
        public float FadeOpacity { get; set; }

        #endregion

        #region Events

        /// An event raised when the user accepts the message box.
        public event EventHandler<EventArgs> Accepted;

        /// An event raised when the user cancels the message box.
        public event EventHandler<EventArgs> Cancelled;

        #endregion

        #region Initialization

        /// Constructs a new message box with the specified body message.
        public MessageBoxScreen(string message)
            : this(message, true, true)
        {
        }

        /// <summary>
        /// Fixed at construction. Each flag decides both whether its prompt is drawn and whether
        /// its input is honoured, so a hidden prompt can never be triggered.
        /// </summary>
        private bool _showOkButton = true;
        private bool _showCancelButton = true;

        /// Constructs a new message box with the specified body message.
        public MessageBoxScreen(string message, bool showOkButton, bool showCancelButton)
        {
            FadeColor = Color.White;

            FadeOpacity = 0.66f;

            this.message = message;

            _showOkButton = showOkButton;
            _showCancelButton = showCancelButton;

            // Marked as a popup so the screens beneath keep drawing and are darkened rather than
            // replaced.
            IsPopup = true;

            //  Layout for Message
            Rectangle[,] matrix = LayoutManager.Instance.GetCellRectangles(
                new string[] {  "*",
                            "0.75",
                            "*"},
                new string[] {  "*",
                            "0.25",
                            "0.25",
                            "*"},
                true);

            // The first index picks the column and the second the row. Columns are *, 0.75, * and
            // rows are *, 0.25, 0.25, *, so [1,1] is the centre message cell and [1,2] the cell
            // below it.
            _messageRect = matrix[1, 1];
            
            //  Layout for controls
            Rectangle matrixPosition = matrix[1, 2];

            // Splits the footer cell into three columns. The 0.15 middle column leaves a gap
            // between the OK and Back prompts.
            matrix = LayoutManager.Instance.GetCellRectangles(
            new string[] { "*",
                           "0.15",
                           "*"},
            new string[] { "*" },
            matrixPosition);

            _footerLeftRegion = matrix[0, 0];
            _footerRightRegion = matrix[2, 0];
            // Spans both prompts and the gap between them.
            _footerRegion = Rectangle.Union(_footerLeftRegion, _footerRightRegion);

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            gradientTexture = ScreenManager.Content.Load<Texture2D>(@"Content/Textures/gradient");
        }

        #endregion

        #region Handle Input

        /// Responds to user input, accepting or cancelling the message box.
        public override void HandleInput(GameControls input)
        {
            if (_showOkButton && input.MenuSelect)
            {
                input.Update();
                PlayMenuClick();

                //  Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);

                // The event is raised before ExitScreen, so handlers run while this screen is
                // still on the stack.
                ExitScreen();
            }
            else if (_showCancelButton && input.MenuCancel)
            {
                PlayMenuClick();
                //  Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);

                ExitScreen();
            }
        }


        #endregion

        #region Draw

        /// Draws the message box.
        public override void Draw(GameTime gameTime)
        {
            //  Masking
            ScreenManager.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;

            //  Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToColor(FadeColor, (int)(TransitionAlpha * FadeOpacity));

            // Non-premultiplied blending so the per-colour alpha values below fade the gradient
            // and text.
            ScreenManager.SpriteBatch.Begin(
                SpriteSortMode.Deferred,
                BlendState.NonPremultiplied);

            //  Draw the background rectangle
            {
                // Alpha 192 keeps the gradient partly see-through over the dimmed screens.
                Color color = new Color(255, 255, 255, 192);
                Viewport viewport = MiGMadnessGame.EntireViewport;
                Rectangle backgroundRectangle = new Rectangle(viewport.X, MiGMadnessGame.EntireViewport.Y, MiGMadnessGame.EntireViewport.Width,  MiGMadnessGame.EntireViewport.Height);

                ScreenManager.SpriteBatch.Draw(gradientTexture, backgroundRectangle, color);
            }

            //  Draw the text
            if (!string.IsNullOrEmpty(message))
            {
                TextContext textContext = new TextContext();
                textContext.SpriteBatch = ScreenManager.SpriteBatch;
                textContext.Font = ScreenManager.Font;
                // Text alpha follows TransitionAlpha so the message fades in and out with the
                // screen.
                textContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
                textContext.Scale = 1;

                LayoutManager.DrawText(textContext, 0, _messageRect, PointAlignment.BottomCenter, PointAlignment.BottomCenter, message);
            }

            //  Draw the controllers
            {
                TextContext headingTextContext = new TextContext();
                headingTextContext.SpriteBatch = ScreenManager.SpriteBatch;
                headingTextContext.Font = MiGMadnessGame.FontManager.Heading2;
                headingTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
                headingTextContext.Scale = 1;

                TextContext buttonTextContext = new TextContext();
                buttonTextContext.SpriteBatch = ScreenManager.SpriteBatch;
                buttonTextContext.Font = MiGMadnessGame.FontManager.XboxControllerSpriteFont;
                buttonTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
                buttonTextContext.Scale = BUTTONS_FONT_SCALE;

                if (_showOkButton)
                {
                    // The leading space separates the label from the glyph string drawn in the
                    // controller font.
                    LayoutManager.DrawControlsTextOptimised(headingTextContext, buttonTextContext, _footerLeftRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " OK", "'");
                }

                if (_showCancelButton)
                {
                    LayoutManager.DrawControlsTextOptimised(headingTextContext, buttonTextContext, _footerRightRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " Back", ")");
                }
            }

            //  Done
            ScreenManager.SpriteBatch.End();
        }

        #endregion
    }
}
