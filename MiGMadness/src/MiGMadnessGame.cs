using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.Common;
using MiGMadness.Environments;
using MiGMadness.GameStateManagement;
using MiGMadness.Screens;
using MiGMadness.Shapes;

namespace MiGMadness
{
    /// <summary>
    /// The game: owns the graphics device, the components and the shared managers every screen
    /// reaches through the static members, and opens the studio logo as the first screen.
    /// </summary>
    public class MiGMadnessGame : Game
    {
        private static MiGMadnessGame _instance;

        private LegendsGraphicsDeviceManager _graphics;

        /// <summary>
        /// Created on first use; every asset name already starts with "Content/", so the content
        /// root is the executable's folder.
        /// </summary>
        public static MiGMadnessGame Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MiGMadnessGame();
                }
                return _instance;
            }
        }

        public static Settings Settings { get; private set; }
        public static ScreenManager ScreenManager { get; private set; }
        public static ContentManager ContentManager { get; private set; }
        public static AudioManager AudioManager { get; private set; }
        public static EnvironmentManager EnvironmentManager { get; private set; }
        public static SaveDevice SaveDevice { get; private set; }
        public static PlayerManager PlayerManager { get; private set; }
        public static FontManager FontManager { get; private set; }
        public static ShapeFactory ShapeFactory { get; private set; }
        public static HintSystem HintSystem { get; private set; }
        public static MusicManager MusicManager { get; private set; }

        public static Viewport EntireViewport
        {
            get { return LayoutManager.Instance.EntireViewport; }
        }

        public static Viewport BottomViewport
        {
            get { return LayoutManager.Instance.BottomViewport; }
        }

        /// <summary>
        /// Screens are laid out in 1280x720 design units; this scales them to the back buffer.
        /// </summary>
        public static float FixedDrawingScale
        {
            get { return EntireViewport.Height / 720f; }
        }

        public static bool IsFullGame
        {
            get { return !Guide.IsTrialMode; }
        }

        public static bool IsNotFullGame
        {
            get { return !IsFullGame; }
        }

        /// <summary>
        /// Settings come first: the players and the music read them as they are built.
        /// </summary>
        private MiGMadnessGame()
        {
            _instance = this;
            Settings = new Settings();

            _graphics = new LegendsGraphicsDeviceManager(this);
            _graphics.PreferredBackBufferWidth = Settings.PreferredBackBufferWidth;
            _graphics.PreferredBackBufferHeight = Settings.PreferredBackBufferHeight;
            _graphics.IsFullScreen = Settings.FullScreen;
            _graphics.PreferMultiSampling = Settings.AllowMultiSampling;
            _graphics.SynchronizeWithVerticalRetrace = !Settings.UncapFPS;
            IsFixedTimeStep = !Settings.UncapFPS;

            Content.RootDirectory = "";
            ContentManager = Content;

            ScreenManager = new ScreenManager(this);
            Components.Add(ScreenManager);
            AudioManager = new AudioManager(this);
            Components.Add(AudioManager);
            EnvironmentManager = new EnvironmentManager(this);
            Components.Add(EnvironmentManager);

            // The storage prompt closes once the highscores on the chosen device are loaded.
            SaveDevice = new SaveDevice(this, "MiGMadness");
            SaveDevice.DeviceSelected += (sender, e) => PlayerManager.LoadStorage(null);
            Components.Add(SaveDevice);

            if (Settings.ShowFPS)
            {
                Components.Add(new FrameRateCounter(this) { ShowFPS = true });
            }

            // A machine without pads can plug in virtual ones; every playing slot needs a pad.
            VirtualGamePads.AttachFromEnvironment();
        }

        /// <summary>
        /// The device exists from here on, so the layout, camera, fonts and shapes are built before
        /// the components load their content.
        /// </summary>
        protected override void Initialize()
        {
            LayoutManager.Instance.EntireViewport = GraphicsDevice.Viewport;

            PlayerManager = new PlayerManager(MathHelper.PiOver4, EntireViewport.AspectRatio, 1f, 1000f);
            FontManager = new FontManager();
            FontManager.Preload();
            ShapeFactory = new ShapeFactory();
            ShapeFactory.Preload();
            HintSystem = new HintSystem();
            MusicManager = new MusicManager();

            base.Initialize();

            ScreenManager.AddScreen(new SplashScreenBionic());
        }

        /// <summary>
        /// Input is read once a frame, before any screen looks at it.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            GameControls.Instance.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
