/*
 * Shows a popup while any active player's gamepad is unplugged, listing each such player beside a
 * spinning copy of their aircraft, and closes once they are all back. The constructor aims the
 * shared player camera at a fixed depth, splits the screen into a title, four player bands and a
 * three-cell footer, and adds one menu aircraft per player to a scene. Update raises OnResume and
 * exits once no active player is disconnected, and input can force a resume or go back to the main
 * menu. Draw renders all text inside one sprite batch, ends it, then renders the aircraft of the
 * disconnected players.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using MiGMadness.GameStateManagement;
using MiGMadness;
using MiGMadness.Common.Menu;
using MiGMadness.Messages;
using MiGMadness.Common;

namespace MiGMadness.Screens
{
    /// <summary>
    /// Asks the players to reconnect their disconnected controllers.
    /// </summary>
    public class ReconnectScreen : GameScreen
    {
        /// <summary>
        /// The aircraft scale for the aircraft get look normal in freelook
        /// mode.
        /// </summary>
        private const float AircraftScaleFreelook = 3.1f;

        #region "Fields"
        /// <summary>
        /// The aircraft scale for the aircraft looking normal.
        /// </summary>
        private const float AircraftScaleNormal = 1.825f;
        /// <summary>
        /// The aircraft scale for the aircraft pulsed scale.
        /// </summary>
        private const float AircraftScalePulsed = 2.4625f;
        /// <summary>
        /// The scene
        /// </summary>
        public SceneItem Scene;
        #endregion

        #region "Properties"
        /// <summary>
        /// The color used to fade the screen.
        /// </summary>
        public Color FadeColor { get; set; }
        #endregion

        #region "Event Handlers"
        /// <summary>
        /// The on resume event handler.
        /// </summary>
        public event EventHandler OnResume;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ReconnectScreen"/> class.
        /// </summary>
        public ReconnectScreen()
        {
            // Every per-player array has four slots, indexed by (int)PlayerIndex in the
            // constructor and Update, but by a running count of disconnected players in Draw.
            _lobbyAircraft = new AircraftInMenu[4];
            _playerRegion = new Rectangle[4] { Rectangle.Empty, Rectangle.Empty, Rectangle.Empty, Rectangle.Empty };            
            _playerNameRegion = new Rectangle[4] { Rectangle.Empty, Rectangle.Empty, Rectangle.Empty, Rectangle.Empty };
            _playerAircraftRegion = new Rectangle[4] { Rectangle.Empty, Rectangle.Empty, Rectangle.Empty, Rectangle.Empty };
            _playerControllerStatusRegion = new Rectangle[4] { Rectangle.Empty, Rectangle.Empty, Rectangle.Empty, Rectangle.Empty };
            _playerAircraftPosition = new Vector3[4] { Vector3.Zero, Vector3.Zero, Vector3.Zero, Vector3.Zero };

            IsPopup = true;
            Scene = new SceneItem();

            // The aircraft are placed at the camera's current LookAt X and Y but at the fixed
            // depth Constants.AircraftPositionCentreZ, so the view is rebuilt around that point.
            Vector3 playerAircraftPlace = new Vector3(
                MiGMadnessGame.PlayerManager.Camera.LookAt.X,
                MiGMadnessGame.PlayerManager.Camera.LookAt.Y,
                Constants.AircraftPositionCentreZ);

            // Looking from that point one unit along negative Z keeps the camera's direction fixed
            // no matter where it pointed before this screen opened.
            Vector3 playerLookAt = playerAircraftPlace + new Vector3(0f, 0f, -1f);

            MiGMadnessGame.PlayerManager.Camera.SetView(playerAircraftPlace, playerLookAt, true);

            // With a zero off-transition, ExitScreen removes the screen at once, while it takes
            // 1.5 seconds to fade in.
            this.TransitionOnTime = TimeSpan.FromSeconds(1.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0);
            this.FadeColor = Color.White;

            LayoutManager layoutManager = LayoutManager.Instance;
            // Column and row sizes are passed as strings, "*" taking what the fixed fractions
            // leave; the result is indexed [column, row], so [1, 0] is the middle column's top
            // row.
            Rectangle[,] mainRegion = layoutManager
                .GetCellRectangles(new string[] { "*", "0.76", "*" }, new string[] { "0.22", "0.1", "*", "0.1" }, false);
            _titleRegion = mainRegion[1, 0];
            Rectangle aircraftArea = mainRegion[1, 2];
            Rectangle footerRegion = mainRegion[1, 3];
            // One column and four equal rows give one horizontal band per player, so
            // lobbyRegions[0, i] is band i.
            Rectangle[,] lobbyRegions = LayoutManager.Instance.GetCellRectangles(new string[] { "*" }, new string[] { "*", "*", "*", "*" }, aircraftArea);
            
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                _playerRegion[(int)playerIndex] = lobbyRegions[0, (int)playerIndex];
                // Despite the name, this splits the band into three side-by-side cells: aircraft
                // in the left quarter, name in the middle, controller status in the right quarter.
                Rectangle[,] playerRows = LayoutManager.Instance.GetCellRectangles(new string[] { "0.25", "*", "0.25" }, new string[] { "*" }, _playerRegion[(int)playerIndex]);
                _playerAircraftRegion[(int)playerIndex] = playerRows[0, 0];
                _playerNameRegion[(int)playerIndex] = playerRows[1, 0];
                _playerControllerStatusRegion[(int)playerIndex] = playerRows[2, 0];
                Player player = MiGMadnessGame.PlayerManager[playerIndex];
                Rectangle aircraftRegion = _playerAircraftRegion[(int)playerIndex];
                Vector3 aircraftPosition = Get3DPositionInRegionCenter(aircraftRegion);
                _playerAircraftPosition[(int)playerIndex] = aircraftPosition;
                AircraftInMenu lobbyAircraft = GetMenuAircraft(player.Vehicle, aircraftPosition);
                // Names are one-based, so PlayerIndex.Three gives "Controller.Aircraft.P3".
                lobbyAircraft.Name = "Controller.Aircraft.P" + ((int)playerIndex + 1).ToString();
                lobbyAircraft.LockOnTurnToAngle = false;
                // Starting angles step by 30 per player (0, 30, 60 and 90 for players one to
                // four), so the aircraft do not spin in lockstep.
                lobbyAircraft.Angle = (int)playerIndex * 30f;
                _lobbyAircraft[(int)playerIndex] = lobbyAircraft;
                // Adding each aircraft to the scene means Scene.LoadContent and Scene.Update reach
                // it.
                Scene.Add(lobbyAircraft);
            }


            // Three equal columns in a single row; only the left and right cells receive controls
            // text in Draw.
            Rectangle[,] footerRegions = LayoutManager.Instance.GetCellRectangles(new string[] { "*", "*", "*" }, new string[] { "*" }, footerRegion);
            _footerLeftRegion = footerRegions[0, 0];
            _footerCenterRegion = footerRegions[1, 0];
            _footerRightRegion = footerRegions[2, 0];
        }

        #endregion

        #region Regions

        /// <summary>
        /// One aircraft per PlayerIndex, created in the constructor whether or not that player is
        /// active.
        /// </summary>
        private AircraftInMenu[] _lobbyAircraft;
        private Rectangle[] _playerRegion;
        private Rectangle[] _playerNameRegion;        
        private Rectangle[] _playerAircraftRegion;
        private Rectangle[] _playerControllerStatusRegion;
        /// <summary>
        /// Recomputed in Update for each player; Draw reads these slots by disconnected-player
        /// count to stack the shown aircraft from the top band downward.
        /// </summary>
        private Vector3[] _playerAircraftPosition;
        Rectangle _titleRegion;
        Rectangle _footerLeftRegion;
        Rectangle _footerCenterRegion;
        Rectangle _footerRightRegion;
        #endregion

        /// <summary>
        /// Handles the resume.
        /// </summary>
        private void HandleResume()
        {
            // Handlers run before ExitScreen, while this screen is still part of the screen
            // manager.
            if(OnResume != null)
            {          
                OnResume(this, EventArgs.Empty);
            }
            this.ExitScreen();
        }

        #region Overridden Handle Input
        /// <summary>
        /// Handles user input.  Selecting resumes the game; going back loads the main
        /// menu.
        /// </summary>
        public override void HandleInput(GameControls input)
        {
            // A select press resumes even if some controllers are still disconnected, since
            // HandleResume makes no connection check.
            if (GameControls.Instance.MenuSelect)
            {
                HandleResume();                
            }
            else if (GameControls.Instance.EscapePressed || GameControls.Instance.BackPressed)
            {
                // Normal back button use doesn't seem to work in this case, so we will just
                // make the call directly to LoadingScreen.Load() to go back to the start menu.
                LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(this.LoadMainMenuScreen), false);
            }
        }

        #endregion

        /// <summary>
        /// Loads the main menu screens.
        /// </summary>
        void LoadMainMenuScreen(object sender, EventArgs e)
        {
            // The three screens are added in this order, so the main menu is added last, above
            // both backgrounds.
            this.ScreenManager.AddScreen(new BackgroundScreen());
            this.ScreenManager.AddScreen(new AnimatedBackgroundScreen());
            this.ScreenManager.AddScreen(new MainMenuScreen());
        }

        #region Overridden Update
        /// <summary>
        /// Updates the menu.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="otherScreenHasFocus">if set to <c>true</c> [other screen has focus].</param>
        /// <param name="coveredByOtherScreen">if set to <c>true</c> [covered by other screen].</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base update runs first so that IsActive reflects the current transition and
            // focus state before it is tested.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The shared camera keeps updating even when this screen is not active, so it follows
            // the view set in the constructor.
            MiGMadnessGame.PlayerManager.Camera.Update(gameTime);
            if (this.IsActive)
            {
                bool allPlayersConnected = true;
                for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                {
                    Player player = MiGMadnessGame.PlayerManager[playerIndex];
                    Rectangle aircraftRegion = _playerAircraftRegion[(int)playerIndex];
                    // Positions are rebuilt each frame from the same regions, so the stored values
                    // match what the helper returns now, not only what it returned at
                    // construction.
                    Vector3 aircraftPosition = Get3DPositionInRegionCenter(aircraftRegion);
                    _playerAircraftPosition[(int)playerIndex] = aircraftPosition;
                    // Inactive players are ignored, so an unplugged pad in an unused slot never
                    // holds the game here.
                    if (player.Active && player.Controls.IsGamePadConnected == false)
                    {
                        allPlayersConnected = false;
                    }
                }
                if (allPlayersConnected)
                {
                    // Called on every active frame with all pads present; for example, plugging
                    // back the only missing pad makes the next update raise OnResume and exit.
                    HandleResume();
                }

                Scene.Update(gameTime);
            }
        }
        #endregion

        #region Overridden Draw
        /// <summary>
        /// Draws the reconnect screen.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // The back buffer is washed toward white at two thirds of the transition alpha, so the
            // game behind stays partly visible.
            ScreenManager.FadeBackBufferToColor(Color.White, (TransitionAlpha * 2 / 3));
            ScreenManager.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            TextContext textContext = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = MiGMadnessGame.FontManager.Title1 };
            TextContext heading1Context = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = MiGMadnessGame.FontManager.Heading1 };
            TextContext playerNameContext = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = MiGMadnessGame.FontManager.SmallFont };
            TextContext hintContext = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = ScreenManager.HintFont };
            TextContext buttonContext = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = ScreenManager.ButtonFont };

            double timeInSeconds = gameTime.TotalGameTime.TotalSeconds;

            // Math.Sin returns -1 to 1, so this is 0 to 2 with a period of about 1.05 seconds (2π
            // / 6); halved, it is 0 to 1.
            float opacityPulse2 = (float)Math.Sin(timeInSeconds * 6) + 1;
            PositionToAlpha(opacityPulse2 * 0.5f);

            float playerNameScale = 1f;

            string displayText;
            float titleScale = 0.8f;

            {

                // The alpha channel follows the transition, so the title fades in over the 1.5
                // second on-transition.
                Color disconnectedTitleFlash = new Color(Color.White.R, Color.White.G, Color.White.B, (byte)TransitionAlpha);

                displayText = "Controller disconnected";
                textContext.Color = disconnectedTitleFlash;
                textContext.Scale = titleScale;

                // Both title lines share _titleRegion: the main text centred, the second line
                // pinned to its bottom-left corner.
                LayoutManager.DrawText(textContext, 0f, 
                    _titleRegion, 
                    PointAlignment.MiddleCenter, 
                    PointAlignment.MiddleCenter, 
                    displayText);

                displayText = "Players, check your controllers";
                heading1Context.Color = disconnectedTitleFlash;
                heading1Context.Scale = titleScale;
                LayoutManager.DrawText(heading1Context, 0f, 
                    _titleRegion, 
                    PointAlignment.BottomLeft, 
                    PointAlignment.BottomLeft, 
                    displayText);

                int playersDisconnected = 0;
                for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                {
                    Player player = MiGMadnessGame.PlayerManager[playerIndex];
                    if (player.Active && player.Controls.IsGamePadConnected == false)
                    {
                        // Names and statuses are packed into bands by disconnected count, not
                        // player index: if only player three is disconnected, its name goes in the
                        // top band.
                        Rectangle nameRegion = _playerNameRegion[playersDisconnected];
                        Rectangle statusRegion = _playerControllerStatusRegion[playersDisconnected];
                        displayText = "\"" + player.Name + "\"";
                        playerNameContext.Color = player.HUDColor;
                        playerNameContext.Scale = playerNameScale;
                        LayoutManager.DrawText(playerNameContext, 0f, 
                            nameRegion, 
                            PointAlignment.MiddleCenter,
                            PointAlignment.MiddleCenter, 
                            displayText);

                        // The pulse (0 to 2) times 0.025 makes the status text grow by up to 0.05
                        // over the base small controls scale, about once a second.
                        float statusScale = Constants.ControlsFontScaleSmall + (opacityPulse2 * 0.025f);
                        Color colorWhite = Color.White;
                        heading1Context.Color = new Color(colorWhite.R, colorWhite.G, colorWhite.B, (byte)TransitionAlpha);
                        heading1Context.Scale = statusScale;
                        LayoutManager.DrawText(heading1Context, 0f, 
                            statusRegion,
                            PointAlignment.MiddleCenter,
                            PointAlignment.MiddleCenter, 
                            "disconnected!");
                        
                        // Only disconnected players advance the slot, so displayed rows have no
                        // gaps between them.
                        playersDisconnected++;
                    }
                }

                Color menuInstructions2 = Color.White;
                hintContext.Color = new Color(menuInstructions2.R, menuInstructions2.G, menuInstructions2.B, (byte)TransitionAlpha);
                // Hint text and button glyphs share the transition alpha; the button font is
                // scaled by Constants.ButtonsToControlsScaleRatio relative to the hint text.
                hintContext.Scale = Constants.ControlsFontScale;

                Color menuInstructions1 = Color.White;
                buttonContext.Color = new Color(menuInstructions1.R, menuInstructions1.G, menuInstructions1.B, (byte)TransitionAlpha);
                buttonContext.Scale = Constants.ControlsFontScale * Constants.ButtonsToControlsScaleRatio;


                Color menuInstructions3 = Color.White;
                heading1Context.Color = new Color(menuInstructions3.R, menuInstructions3.G, menuInstructions3.B, (byte)TransitionAlpha);
                heading1Context.Scale = Constants.ControlsFontScale;
                // Resume is drawn in the left footer cell and Quit in the right, matching the
                // select and back handling in HandleInput.
                LayoutManager.DrawControlsTextOptimised(hintContext, buttonContext, 
                    _footerLeftRegion, 
                    PointAlignment.MiddleCenter, 
                    PointAlignment.MiddleCenter, 
                    " Resume", 
                    "'");

                Color menuInstructions4 = Color.White;
                heading1Context.Color = new Color(menuInstructions4.R, menuInstructions4.G, menuInstructions4.B, (byte)TransitionAlpha);
                heading1Context.Scale = Constants.ControlsFontScale;
                LayoutManager.DrawControlsTextOptimised(hintContext, buttonContext, 
                    _footerRightRegion, 
                    PointAlignment.MiddleCenter, 
                    PointAlignment.MiddleCenter, 
                    " Quit", 
                    "#");
            
                // The sprite batch must be ended before the 3D aircraft render, as they draw
                // outside it.
                ScreenManager.SpriteBatch.End();

                int playersConnected = 0;
                for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                {
                    AircraftInMenu aircraft = _lobbyAircraft[(int)playerIndex];
                    Player player = MiGMadnessGame.PlayerManager[playerIndex];
                    
                    if (player.Active && player.Controls.IsGamePadConnected == false)
                    {
                        // Despite its name, this counter counts disconnected players, so each
                        // shown aircraft lines up with the name drawn in the same band.
                        aircraft.Position = _playerAircraftPosition[playersConnected];
                        // Only disconnected players' aircraft are rendered; the rest still update
                        // themselves through UpdateSelf but are not drawn.
                        aircraft.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;
                        aircraft.Render();
                        playersConnected++;
                    }
                    else
                    {
                        aircraft.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.UpdateSelf;
                    }
                }

                base.Draw(gameTime);
            }
        }
        #endregion

        /// <summary>
        /// Gets the spinning aircraft.
        /// </summary>
        /// <param name="vehicle">The player's vehicle.</param>
        /// <param name="initialPosition">The initial position.</param>
        /// <returns></returns>
        private AircraftInMenu GetMenuAircraft(PlayerVehicle vehicle, Vector3 initialPosition)
        {
            // Built at the constructor's projected position, then moved each frame by Draw.
            AircraftInMenu lobbyAircraft = new AircraftInMenu(vehicle, initialPosition);
            lobbyAircraft.RenderStyle = RenderStyle.DayNightCycle;
            lobbyAircraft.RollDegrees = 0f;
            // The aircraft rests at 1.825 and can pulse up to 2.4625; with Pulse at 0 it starts at
            // the resting scale.
            lobbyAircraft.RestingScale = ReconnectScreen.AircraftScaleNormal;
            lobbyAircraft.PulseScale = ReconnectScreen.AircraftScalePulsed;
            lobbyAircraft.Pulse = 0f;
            return lobbyAircraft;
        }

        /// <summary>
        /// Load the graphics and sounds.
        /// </summary>
        public override void LoadContent()
        {
            Scene.LoadContent();
            // A full garbage collection is forced right after the scene has loaded, so the
            // collection happens here instead of at some later frame.
            GC.Collect();
        }
    }
}
