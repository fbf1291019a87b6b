#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.GameStateManagement;
using MiGMadness.Common;
using MiGMadness.Messages;
#endregion

namespace MiGMadness.Screens
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    internal class LoadingScreen : GameScreen
    {
        #region Constructors

        /// <summary>
        /// Constructor of the Loading Screen
        /// Private to prevent instantiation outside of this class, use the static
        /// Load method.
        /// </summary>
        private LoadingScreen()
        {
            // The fade-in is half a second; there is no off time here because the screen removes
            // itself once the countdown ends.
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            _hintMessages = new MessageSystem("Heading2", "Title2");
            _hintMessages.Viewport = MiGMadnessGame.EntireViewport;

            // The loading screen has its own scene holding only the skybox, so it can draw a sky
            // while every other screen is gone.
            Scene = new SceneItem();
            _skybox = new Skybox(new Vector3(0f, 0f, Constants.AircraftPositionCentreZ));
            _skybox.Radius = 15.0f;
            _skybox.Name = "Skybox";
            this.Scene.Add(_skybox);
            // The day/night cycle starts here so the sky is already lit when the next screen
            // appears.
            MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleStart();

            LayoutManager layoutManager = LayoutManager.Instance;
            string[] columnDefinitions = new string[] { "*" };
            string[] rowDefinitions = new string[] { "*", "0.1" };
            // One column and two rows: the star row takes everything except the 0.1 footer row.
            // The array is indexed [column, row], so [0, 0] is the hint area and [0, 1] is the
            // footer.
            Rectangle[,] rectangles = layoutManager.GetCellRectangles(columnDefinitions, rowDefinitions, true);

            _hintsRegion = rectangles[0, 0];

            layoutManager = LayoutManager.Instance;
            columnDefinitions = new string[] { "*", "*", "*" };
            rowDefinitions = new string[] { "*" };
            // The footer row is split into three equal cells: next hint, play now, and the loading
            // text on the right.
            rectangles = layoutManager.GetCellRectangles(columnDefinitions, rowDefinitions, rectangles[0, 1]);
            _footerLeftRegion = rectangles[0, 0];
            _footerRightRegion = rectangles[1, 0];
            _loadingRegion = rectangles[2, 0];
        }

        #endregion

        #region Properties
        public SceneItem Scene;

        /// <summary>
        /// Setting this also restarts the countdown, so the countdown always begins at the minimum
        /// duration.
        /// </summary>
        public float MinimumDurationSeconds
        {
            get { return _minimumDurationSeconds; }
            set
            {
                _minimumDurationSeconds = value;
                _timeRemaining = value;
            }
        }

        byte ControlsAlpha
        {
            get
            {
                // Two fades are combined by multiplying them. The screen's own transition fades
                // the controls out, and _controlsTransitionPosition fades them in once loading
                // completes.
                return PositionToAlpha((1f - base.TransitionPosition) * _controlsTransitionPosition);
            }
        }
        #endregion

        #region Fields
        private Skybox _skybox;
        private float _angle;

        private Rectangle _hintsRegion;
        private Rectangle _loadingRegion;
        private Rectangle _footerLeftRegion;
        private Rectangle _footerRightRegion;

        /// <summary>
        /// When this is false, Draw renders nothing, so a quick load never flashes a loading
        /// message.
        /// </summary>
        private bool loadingIsSlow;

        /// <summary>
        /// Handler for the Load Next Screen event which gets fired when
        /// the previous screens are transitioned out
        /// </summary>
        private EventHandler<EventArgs> loadNextScreen;

        /// <summary>
        /// Flag to indicate that the previous screens have been transitioned out
        /// completely
        /// </summary>
        private bool otherScreensAreGone;
        private string _countdownSecondsText = string.Empty;
        private bool _loadingComplete;
        private float _minimumDurationSeconds;
        /// <summary>
        /// Counts down to zero in seconds. The next screen is only loaded once this is zero and the
        /// previous screens are gone.
        /// </summary>
        private float _timeRemaining;
        private float _controlsTransitionPosition = 1;

        MessageSystem _hintMessages;
        #endregion

        #region Methods
        /// <summary>
        /// Fired when content should be loaded, we need to start loading the hint message now
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            _hintMessages.DoLoadContent();
        }

        /// <summary>
        /// Activates the loading screen. The loading screen appears in order
        /// to transition between a fade out for the current screen and a fade
        /// in for the game
        /// </summary>
        /// <param name="screenManager">Screen manager</param>
        /// <param name="loadNextScreen">Event to next screen</param>
        /// <param name="loadingIsSlow">Flag to signify if the loading time is fast or slow</param>
        public static void Load(ScreenManager screenManager, EventHandler<EventArgs> loadNextScreen, bool loadingIsSlow)
        {
            Load(screenManager, loadNextScreen, loadingIsSlow, 0);
        }

        /// <summary>
        /// Activates the loading screen. The loading screen appears in order
        /// to transition between a fade out for the current screen and a fade
        /// in for the game
        /// </summary>
        /// <param name="screenManager">Screen manager</param>
        /// <param name="loadNextScreen">Event to next screen</param>
        /// <param name="loadingIsSlow">Flag to signify if the loading time is fast or slow</param>
        /// <param name="minimumDurationSeconds">Minimum amount of time to stay on this screen</param>
        public static void Load(ScreenManager screenManager, EventHandler<EventArgs> loadNextScreen, bool loadingIsSlow, float minimumDurationSeconds)
        {

            // Every current screen is told to exit first, so the loading screen can wait until it
            // is the only screen left.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }

            LoadingScreen loadingScreen = new LoadingScreen();
            loadingScreen.loadingIsSlow = loadingIsSlow;
            loadingScreen.loadNextScreen = loadNextScreen;
            // This goes through the property so that _timeRemaining starts equal to the minimum
            // duration.
            loadingScreen.MinimumDurationSeconds = minimumDurationSeconds;
            screenManager.AddScreen(loadingScreen);

        }

        /// <summary>
        /// Updates the loading screen
        /// </summary>
        /// <param name="gameTime">Game time</param>
        /// <param name="otherScreenHasFocus">Flag to indicate that a screen is on top</param>
        /// <param name="coveredByOtherScreen">Flag to indicate another screen is covering this screen</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            _hintMessages.Update(gameTime);
            // Counts down by real frame time. Below zero it is pinned to 0 and the countdown text
            // is cleared.
            _timeRemaining -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (_timeRemaining <= 0f)
            {
                _timeRemaining = 0;
                _countdownSecondsText = string.Empty;
            }
            else
            {
                // Splits the remaining time into whole seconds and a fraction. For example, 3.95
                // becomes 3 and 0.95.
                float timeRemaining = MathHelperExtended.Truncate(_timeRemaining);
                float timeRemainingFractionalPart = _timeRemaining - timeRemaining;
                if (string.IsNullOrEmpty(_countdownSecondsText))
                {
                    // The first number is only shown close to a whole-second boundary (fraction
                    // under 0.1 or over 0.9). This stops the first number from appearing partway
                    // through a second. After that it updates every frame.
                    if ((timeRemainingFractionalPart < 0.1f) || (timeRemainingFractionalPart > 0.9f))
                    {
                        _countdownSecondsText = timeRemaining.ToString();
                    }
                }
                else
                {
                    _countdownSecondsText = timeRemaining.ToString();
                }

                // Hints are only topped up while the countdown runs, one at a time, whenever the
                // queue is empty.
                if (_hintMessages.Count == 0)
                {
                    EnqueueHintMessage();
                }
            }

            // otherScreensAreGone is set in Draw. Once it is seen here, the loading state is
            // latched and never goes back.
            if (otherScreensAreGone)
            {
                _loadingComplete = true;
            }

            if (_loadingComplete)
            {
                // Both conditions must hold: the old screens have gone and the minimum duration
                // has passed.
                if (_timeRemaining <= 0f)
                {
                    // if all the previous screens have finished transitioning
                    // off, it is time to actually perform the load

                    // trigger next screen loading
                    ScreenManager.RemoveScreen(this);

                    // The screen removes itself before raising the handler, so the handler can add
                    // the next screen without this one still in the list.
                    loadNextScreen(this, EventArgs.Empty);
                }
            }
        }

        void EnqueueHintMessage()
        {
            this._hintMessages.EnqueueMessage(MiGMadnessGame.HintSystem.DequeueNextHint(_hintMessages), true);
        }

        /// <summary>
        /// Handles user input
        /// </summary>
        /// <param name="input">User input</param>
        public override void HandleInput(GameControls input)
        {
            base.HandleInput(input);

            // Play now is only honoured once the previous screens have gone. Before that, skipping
            // the countdown could not start the load any sooner.
            if (_loadingComplete && input.MenuSelect)
            {
                _timeRemaining = 0;
                return;
            }

            // Next hint restarts the full countdown, which gives the player time to read the new
            // hint.
            if (input.MenuAltSelect)
            {
                this._timeRemaining = this._minimumDurationSeconds;
                this.EnqueueHintMessage();
                return;
            }
        }

        /// <summary>
        /// Draws the loading screen
        /// </summary>
        /// <param name="gameTime">Game time</param>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((this.ScreenState == GameStateManagement.ScreenState.Active) &&
                (this.ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                // Sways at pi/8 radians per second, a full cycle every 16 seconds. The angle is
                // wrapped so it stays within 0 to 2pi.
                _angle += MathHelper.Pi / 8f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                _angle %= MathHelper.TwoPi;
                // We must draw the skybox first to avoid clearing away what we've drawn already
                // http://www.xnawiki.com/index.php/Tutorial:_Integrating_Skyboxes_into_an_XNA_Scene

                float yaw = MathHelper.Pi * 0.33f + (float)Math.Sin(-_angle) * 0.12f;
                float pitch = (float)Math.Cos(_angle) * 0.12f;

                // The skybox follows the camera position, so it always surrounds the viewer
                // whatever the camera does.
                _skybox.Position = MiGMadnessGame.PlayerManager.Camera.Position;
                _skybox.Rotation.Y = yaw;
                _skybox.Rotation.X = pitch;

                // radians (y up)
                _skybox.CalcWorldMatrix();

                // The sky is rendered before the sprite batch begins, so the text is drawn on top
                // of it.
                Scene.Render();

                string message;
                if (_loadingComplete)
                {
                    message = "Get ready... " + _countdownSecondsText;
                }
                else
                {
                    message = "Loading...";
                }

                ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                TextContext footerTextContext = new TextContext()
                {
                    SpriteBatch = ScreenManager.SpriteBatch,
                    Font = ScreenManager.ButtonFont,
                    Color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha),
                    Scale = Constants.ButtonsFontScale,
                };
                TextContext hintTextContext = new TextContext()
                {
                    SpriteBatch = ScreenManager.SpriteBatch,
                    Font = ScreenManager.HintFont,
                    Color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha),
                    Scale = Constants.ControlsFontScale,
                };

                LayoutManager.DrawControlsTextOptimised(hintTextContext, footerTextContext, _footerLeftRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " Next hint", "&");
                if (_loadingComplete)
                {
                    // The fade-in position runs from 1 down to 0 at ControlsTextFadeInSeconds per
                    // second, and is clamped so the alpha stays in range.
                    _controlsTransitionPosition -= (float)(gameTime.ElapsedGameTime.TotalSeconds * Constants.ControlsTextFadeInSeconds);
                    if ((_controlsTransitionPosition <= 0f) || (_controlsTransitionPosition >= 1f))
                    {
                        _controlsTransitionPosition = MathHelper.Clamp(_controlsTransitionPosition, 0f, 1f);
                    }

                    // Both text styles switch to ControlsAlpha, so the play now prompt fades in
                    // separately from the screen transition.
                    footerTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, ControlsAlpha);
                    hintTextContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, ControlsAlpha);
                    LayoutManager.DrawControlsTextOptimised(hintTextContext, footerTextContext, _footerRightRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " Play NOW!", "'");
                }

                TextContext textContext = new TextContext()
                {
                    SpriteBatch = ScreenManager.SpriteBatch,
                    Font = ScreenManager.Font,
                    Color = new Color(255, 255, 255, (int)TransitionAlpha),
                    Scale = 1f,
                };

                LayoutManager.DrawText(textContext, 0f, _loadingRegion, PointAlignment.MiddleRight, PointAlignment.MiddleRight, message);

                ScreenManager.SpriteBatch.End();
                // Hints are drawn after SpriteBatch.End because the message system draws itself.
                _hintMessages.Draw(gameTime);
            }
        }

        #endregion
    }
}
