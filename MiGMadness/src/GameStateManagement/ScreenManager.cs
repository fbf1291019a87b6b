/*
 * Keeps a list of game screens, with the last added on top, and runs them as one drawable game
 * component. Each update walks a copy of the list from top to bottom, so only the topmost screen
 * in an on or active state gets input and resume countdowns, and screens under a non-popup are
 * told they are covered. Drawing goes bottom to top, skipping hidden screens, so upper screens
 * paint over lower ones. Screens load content when added if a graphics device exists, and unload
 * and shut down when removed.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace MiGMadness.GameStateManagement
{
    public class ScreenManager : DrawableGameComponent
    {
        public Game Game
        {
            get { return base.Game; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        public ContentManager Content
        {
            get { return content; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// These font properties forward to the global FontManager, so they return null until its
        /// Preload has run.
        /// </summary>
        public SpriteFont Font
        {
            get { return MiGMadnessGame.FontManager.Heading1; }
        }

        public SpriteFont ButtonFont
        {
            get { return MiGMadnessGame.FontManager.XboxControllerSpriteFont; }
        }

        public SpriteFont HintFont
        {
            get { return MiGMadnessGame.FontManager.Heading2; }
        }

        public SpriteFont InfoTitle1Font
        {
            get { return MiGMadnessGame.FontManager.InfoTitle1; }
        }

        /// <summary>
        /// screens is ordered bottom to top; screensToUpdate is the working copy for one update,
        /// taken from its end.
        /// </summary>
        private List<GameScreen> screens = new List<GameScreen>();
        private List<GameScreen> screensToUpdate = new List<GameScreen>();

        private Texture2D blankTexture;

        private ContentManager content;
        private IGraphicsDeviceService graphicsDeviceService;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Throws unless an IGraphicsDeviceService is registered with the game's services, so the
        /// graphics device manager must exist before this is constructed.
        /// </summary>
        public ScreenManager(Game game) : base(game)
        {
            content = new ContentManager(game.Services);
            graphicsDeviceService = game.Services.GetService(
                typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;

            if (graphicsDeviceService == null)
            {
                throw new InvalidOperationException("No graphics device service.");
            }
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            spriteBatch = new SpriteBatch(GraphicsDevice);
            // The blank texture is what FadeBackBufferToColor stretches over the screen; the
            // sprite batch created above is also needed there.
            blankTexture = content.Load<Texture2D>("Content/Textures/blank");

            // Loads every screen already in the list, including any added before a graphics device
            // existed.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            content.Unload();

            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
            {
                screensToUpdate.Add(screen);
            }

            // When the game window is not active, every screen is treated as lacking focus, so
            // none gets input or countdown ticks.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Takes the top of the remaining copy, so screens are visited from top to bottom.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1); // should remove the top

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // Only the first on or active screen met gets here; setting
                    // otherScreenHasFocus afterwards keeps every lower screen from input and
                    // countdowns.
                    if (!otherScreenHasFocus)
                    {
                        // For example, 3 s left with 16 ms frames reaches zero on the 188th frame,
                        // and HandleOnResumeComplete fires once then.
                        if (screen.TimeToResumeCountdown > TimeSpan.Zero)
                        {
                            screen.TimeToResumeCountdown -= gameTime.ElapsedGameTime;
                            if (screen.TimeToResumeCountdown <= TimeSpan.Zero)
                            {
                                screen.HandleOnResumeComplete();
                            }
                        }

                        // Input is held off while this delay is positive and while a resume
                        // countdown runs; the frame on which the delay reaches zero still skips
                        // input, which begins on the next frame.
                        if (screen.TimeToHandleInput > TimeSpan.Zero)
                        {
                            screen.TimeToHandleInput -= gameTime.ElapsedGameTime;
                        }
                        else if (!screen.IsInTimeToResumeCountdown)
                        {
                            screen.HandleInput(Common.GameControls.Instance);
                        }

                        otherScreenHasFocus = true;
                    }

                    // If this is a popup, it won't cover the screens below it,
                    // so we'll go back to telling these lower screens they are covered = false.

                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
            }
        }

        /// <summary>
        /// Draws in list order, bottom first, so later-added screens appear on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                {
                    continue;
                }

                screen.Draw(gameTime);
            }
        }

        public void AddScreen(GameScreen screen)
        {
            // Set before LoadContent so the screen can reach this manager while loading.
            screen.ScreenManager = this;
            if (graphicsDeviceService != null && graphicsDeviceService.GraphicsDevice != null)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Always removes the front screen; each RemoveScreen call shrinks the list, so the loop
        /// ends.
        /// </summary>
        public void RemoveAllScreens()
        {
            while (screens.Count > 0)
            {
                GameScreen screen = screens[0];

                RemoveScreen(screen);
            }
        }

        public void RemoveScreen(GameScreen screen)
        {
            if (graphicsDeviceService != null && graphicsDeviceService.GraphicsDevice != null)
            {
                screen.UnloadContent();
            }
            screen.Shutdown();
            screens.Remove(screen);
            // Also drops the screen from the update copy, so a screen removed during Update is not
            // updated later in that same pass.
            screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        public void FadeBackBufferToBlack(int alpha)
        {
            FadeBackBufferToColor(Color.Black, alpha);
        }

        /// <summary>
        /// Covers the whole viewport with the blank texture tinted by the colour: alpha 0 leaves
        /// the frame unchanged and 255 hides it. The byte cast keeps only the low 8 bits, so 256
        /// becomes 0.
        /// </summary>
        public void FadeBackBufferToColor(Color color, int alpha)
        {
            // Switches to the full-screen viewport first so the fade covers everything; the
            // viewport is left set that way afterwards.
            GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, GraphicsDevice.Viewport.Width,
                                                 GraphicsDevice.Viewport.Height),
                             new Color(color.R, color.G, color.B, (byte)alpha));

            spriteBatch.End();
        }
    }
}
