#region Using Statements
using System;
using System.Collections.Generic;
#if WINDOWS_PHONE
using Microsoft.Devices;
#endif
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using MiGMadness.Common;
using MiGMadness.Common.Extensions;
using MiGMadness.GameStateManagement;
using MiGMadness.Messages;
using MiGMadness.Objectives;
#endregion

namespace MiGMadness.Screens
{
    public class PlayFlightSchoolScreen : GameScreen
    {
        #region Fields (Constants)
        private const float FONT_SCALE_SCORE_SUBHEADING = 1f;
        private const float FONT_SCALE_SCORE_SUBTEXT = 1f;
        private const float POINTER_FADE_FULL = 200f;
        private const float POINTER_FADE_START = 50f;
        #endregion

        #region Fields
        protected AircraftInGame _playerOneAircraft = null;
        private MessageSystem _lessonMessageSystem = null;
        private int _objectiveIndex = 0;
        private List<IObjective> _objectives = new List<IObjective>();
        private Rectangle[,] _scoresGrid;
        private Rectangle _objectiveHeadingRegion;
        private Rectangle _objectiveBodyRegion;
        private Rectangle _footerLeftRegion;
        private Rectangle _footerRightRegion;
        private CloudManager _cloudManagerBackground = null;
        private CloudManager _cloudManagerForeground = null;
        private Texture2D _scoreBoxTexture;
        private Texture2D _otherPlayerPointer = null;
        private Texture2D _player1Label;
        private Texture2D _player2Label;
        private Texture2D _overheatedTexture;
        protected Skybox _skybox;
        private ParticleSystemsShared _particleSystemsShared = null;
        private World _world = null;
        private PlayerIndex _playerIndex; // local for this screen; usually, but not always, primary controller
        public SceneItem Scene;
        private Color _clearColor = Color.Black;
        private TextContext _textContext = new TextContext();
        private TextContext _buttonsContext = new TextContext();
        private Random random = new Random();
        #endregion

        #region Properties
        public Player Player
        {
            get
            {
                return MiGMadnessGame.PlayerManager[this._playerIndex];
            }
        }

        private int ObjectiveIndex
        {
            get
            {
                return _objectiveIndex;
            }
            set
            {
                if (value != _objectiveIndex)
                {
                    _objectiveIndex = value;
                    LoadObjective();
                }
            }
        }

        private IObjective Objective
        {
            get
            {
                if (_objectiveIndex < _objectives.Count)
                {
                    return _objectives[_objectiveIndex];
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        #region Initialization
        public PlayFlightSchoolScreen(PlayerIndex primaryController)
        {
            this._playerIndex = primaryController;
            MiGMadnessGame.PlayerManager.DeactivateAllPlayers();
            MiGMadnessGame.PlayerManager[this._playerIndex].Active = true;
            this._world = new World();
            MiGMadnessGame.PlayerManager.Camera.SetCameraPositionPhysics(_world.CameraPositionStiffness, _world.CameraPositionDamping, _world.CameraPositionMass);
            _world.Reset();
            MiGMadnessGame.PlayerManager.ResetAllPlayers();
            Scene = new SceneItem();
            this._skybox = new Skybox(new Vector3(0, 0, Constants.AircraftPositionCentreZ));
            this.Scene.Add(this._skybox);
            MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleStart();
            this._cloudManagerBackground = new CloudManager(CloudManagerType.Background, Convert.ToInt32(Constants.MaxClouds / 2));
            this.Scene.Add(this._cloudManagerBackground);
            this._playerOneAircraft = new AircraftInGame(this._world, this.Player.Vehicle, this.GetRandomRespawnPosition(new Vector3(-200f, -20f, Constants.AircraftPositionCentreZ), new Vector3(POINTER_FADE_FULL, 20f, Constants.AircraftPositionCentreZ)), this._playerIndex, MiGMadnessGame.Settings.BulletsPerAircraftPlayer, 0.5f, Constants.RocketCap);
            this._playerOneAircraft.RenderStyle = RenderStyle.DayNightCycle;
            this.Scene.Add(this._playerOneAircraft);
            this._world.RegisterEntity(this._playerOneAircraft);
            this._particleSystemsShared = new ParticleSystemsShared();
            this.Scene.Add(this._particleSystemsShared);
            this._cloudManagerForeground = new CloudManager(CloudManagerType.Foreground, Convert.ToInt32(Constants.MaxClouds / 2));
            this.Scene.Add(this._cloudManagerForeground);
            PlayFlightSchoolScreen screen = this;
            LayoutManager layoutManager = LayoutManager.Instance;
            string[] scoresColumns = new string[] {
				"*"};
            screen._scoresGrid = layoutManager.GetCellRectangles(scoresColumns, new string[] {
				"0.1",
				"*",
				"0.1",
				"*",
				"0.2",
				"0.1"}, true);
            _objectiveHeadingRegion = this._scoresGrid[0, 1];
            _objectiveBodyRegion = this._scoresGrid[0, 3];
            LayoutManager footerLayoutManager = LayoutManager.Instance;
            string[] footerColumns = new string[] {
				"*",
				"*",
				"*"};
            Rectangle[,] footerGrid = footerLayoutManager.GetCellRectangles(footerColumns, new string[] {
				"*"}, this._scoresGrid[0, 5]);
            this._footerLeftRegion = footerGrid[0, 0];
            this._footerRightRegion = footerGrid[2, 0];
            this._skybox.Radius = 15f;
            this._skybox.Name = "Skybox";
            this._cloudManagerBackground.ZPositionMax = 40f;
            this._cloudManagerBackground.ZPositionMin = 30f;
            this._cloudManagerBackground.CentreAround.Add(this._playerOneAircraft);
            this._cloudManagerBackground.RestockClouds(true);
            this._playerOneAircraft.Name = "FlightSchoolAircraft";
            this._playerOneAircraft.Pilot = new HumanPilot(this._playerIndex);
            this._playerOneAircraft.OnSceneItemDies += new SceneItemDiesEventDelegate(this.Aircraft_SceneItemDies);
            this._playerOneAircraft.IsAffectedByGravity = false;
            this._cloudManagerForeground.ZPositionMax = 10f;
            this._cloudManagerForeground.ZPositionMin = 1f;
            this._cloudManagerForeground.CentreAround.Add(this._playerOneAircraft);
            this._cloudManagerForeground.RestockClouds(true);
            this._lessonMessageSystem = new MessageSystem();
            this._lessonMessageSystem.Viewport = MiGMadnessGame.EntireViewport;
            BuildObjectives();
            Restart();
        }

        private void BuildObjectives()
        {
            _objectives.Add(new FlightSchoolObjectiveTurn());
            _objectives.Add(new FlightSchoolObjectiveThrottle());
            _objectives.Add(new FlightSchoolObjectiveFireGuns());
            _objectives.Add(new FlightSchoolObjectiveFireRockets());
        }
        private void LoadObjective()
        {
            _lessonMessageSystem.Clear();
            if (Objective != null)
            {
                Objective.IsComplete = false;
                Objective.QueueBodyMessages(_lessonMessageSystem);
                if (Objective is FlightSchoolObjectiveFireRockets)
                {
                    _playerOneAircraft.SecondaryAmmo = Constants.RocketCap;
                }
            }
        }

        private void RestartLesson()
        {
            this._objectiveIndex = 0;
            LoadObjective(); // always happens because setter might not be triggered
        }

        private void Restart()
        {
            _world.Reset();
            MiGMadnessGame.PlayerManager.ResetAllPlayers();

            RestartLesson();

            // set up the camera and spawn the players
            this.InitCamera();
            List<AircraftInGame> livingAircraft = new List<AircraftInGame>();
            for (int index = 0; index < this._world.Aircraft.Count; index++)
            {
                AircraftInGame ac = this._world.Aircraft[index] as AircraftInGame;
                livingAircraft.Add(ac);
            }
            for (int i = 0; i < livingAircraft.Count; i++)
            {
                AircraftInGame ship = livingAircraft[i];
                HumanPilot pilot = (HumanPilot)ship.Pilot;
                // if this player is active, give them the primary ship
                if (MiGMadnessGame.PlayerManager[pilot.PlayerIndex].Active)
                {
                    Vector3 spawn = GetRandomRespawnPosition();
                    Single heading = RandomHelper.GetRandomFloat(0f, 360f);
                    ship.Respawn(spawn, heading, true, true, false);
                }
                else
                {
                    ship.Kill();
                    ship.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderNoneAndUpdateNone;
                }
            }
            MiGMadnessGame.PlayerManager.Camera.SetView(_playerOneAircraft.Position, _playerOneAircraft.Position, 0f);
        }

        private void PlayFlightSchoolScreen_Restart(Object sender, System.EventArgs e)
        {
            this.Restart(); // restart level
        }

        public World World
        {
            get
            {
                return _world;
            }
        }
        #endregion

        #region Camera and Bullets
        public void InitCamera()
        {
            Single fov = MathHelper.PiOver4;
            Single aspectRatio = MiGMadnessGame.EntireViewport.AspectRatio;
            Single near = 1f;
            Single far = 1000f;
            MiGMadnessGame.PlayerManager.SetCameraPositionPhysics(this._world.CameraPositionStiffness, this._world.CameraPositionDamping, this._world.CameraPositionMass);
            MiGMadnessGame.PlayerManager.SetProjections(fov, aspectRatio, near, far);
            MiGMadnessGame.PlayerManager.Camera.SetView(new Vector3(0f, 0, Constants.AircraftPositionCentreZ));
            MiGMadnessGame.PlayerManager.Camera.RenderCameraMode = CameraManagerRenderMode.EntireViewport;
            MiGMadnessGame.PlayerManager.Camera.ZoomComponentEnabled = true;
        }
        #endregion

        #region Handle input

        public override void HandleInput(GameControls input)
        {
            Boolean exitToMainMenu = false;
            Boolean reconnectController = false;
            PlayerIndex? playerToReactivate = null;
            PlayerIndex? whoStarted = GameControls.Instance.StartPressedWho;
            PlayerIndex? whoCalledMenu = GameControls.Instance.MenuSelectWho;

            if (!Player.Controls.IsGamePadConnected)
            {
                reconnectController = true;
            }
            else if (Player.Controls.PauseGame)
            {
                exitToMainMenu = true;
                playerToReactivate = Player.PlayerIndex;
            }

            // if the pause button was not pressed, check the escape key
            if (!exitToMainMenu && GameControls.Instance.EscapePressed)
            {
                exitToMainMenu = true;
                playerToReactivate = MiGMadnessGame.PlayerManager.PrimaryPlayerIndex;
            }
            if (reconnectController)
            {
                this.PromptReconnectController();
            }
            else if (exitToMainMenu)
            {
                PauseMenuScreen pauseMenu = new PauseMenuScreen(playerToReactivate, false);
                pauseMenu.OnResume += new EventHandler<EventArgs>(this.PauseScreen_Resume);
                MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleStop();
                PauseSounds();
                ScreenManager.AddScreen(pauseMenu);
            }
            else
            {
				// advance the lesson
				if (Player.Controls.MenuMarketplaceSelect)
				{
					if (Objective != null)
					{
						if (_lessonMessageSystem.Count >= 0) // move BEFORE test for message
						{
							_lessonMessageSystem.NextMessage();
						}
						if (_lessonMessageSystem.Count == 0)
						{
							this.PlayMenuClick();
							Objective.IsComplete = true;
						}
						else
						{
							this.PlayMenuTap();
						}
					}
					else
					{
						RestartLesson();
					}
				}
            }
        }
        private void PromptReconnectController()
        {
            ReconnectScreen reconnect = new ReconnectScreen();
            reconnect.FadeColor = new Color(Color.White.R, Color.White.G, Color.White.B, (byte)0);
            reconnect.OnResume += new EventHandler(ReconnectScreen_OnResume);
            MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleStop();
            PauseSounds();
            ScreenManager.AddScreen(reconnect);
        }
        private void ReconnectScreen_OnResume(Object sender, EventArgs e)
        {
            this.Resume();
        }
        private void PauseScreen_Resume(Object sender, EventArgs e)
        {
            this.Resume();
        }
        private void Resume()
        {
            ResumeGameplay();
        }
        private void ResumeGameplay()
        {
            MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleStart();
            ResumeSounds();
        }
        private void PauseSounds()
        {
            for (int i = 0; i < _world.Aircraft.Count; i++)
            {
                AircraftInGame aircraft = _world.Aircraft[i] as AircraftInGame;
                aircraft.PauseSounds();
            }
        }
        private void ResumeSounds()
        {
            for (int i = 0; i < _world.Aircraft.Count; i++)
            {
                AircraftInGame aircraft = _world.Aircraft[i] as AircraftInGame;
                aircraft.ResumeSounds();
            }
        }
        private AircraftInGame GetAircraftForPlayer(Player player, Boolean activeOnly)
        {
            return _playerOneAircraft;
        }
        #endregion

        #region Update and Draw
        private string lastDebugString = String.Empty;
        public override void Update(GameTime gameTime, Boolean otherScreenHasFocus, Boolean coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (this.IsActive)
            {
                Scene.Update(gameTime);
                UpdatePlayerCamera(gameTime, _playerOneAircraft);

                if (Objective != null)
                {
                    Objective.Update(gameTime);
                    if (Objective.IsComplete)
                    {
                        ObjectiveIndex += 1;
                    }
                }
                _lessonMessageSystem.Update(gameTime);
                if (_lessonMessageSystem.Count == 0 && Objective != null)
                {
                    Objective.IsComplete = true;
                }
            }
        }

        private void UpdatePlayerCamera(GameTime gameTime, AircraftInGame aircraft)
        {
            Camera camera = MiGMadnessGame.PlayerManager.Camera;

            if (camera != null)
            {
                camera.CameraStyle = CameraStyle.Default;
                camera.SetView(aircraft.Position, aircraft.Position, -75f);
                camera.Update(gameTime);
                Vector3 listenerPosition = camera.Position;
                listenerPosition.Z = listenerPosition.Z / 2;
                MiGMadnessGame.AudioManager.Listener.Position = listenerPosition;
                MiGMadnessGame.AudioManager.Listener.Forward = camera.Forward;
                MiGMadnessGame.AudioManager.Listener.Up = camera.Up;
                MiGMadnessGame.AudioManager.Listener.Velocity = camera.PositionVelocity;
            }
        }

        private void RenderHUD(GameTime gameTime, AircraftInGame aircraft)
        {
            // draw the score grid
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            ScreenManager.Game.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;

            RenderAircraftHUD(gameTime, spriteBatch, aircraft);

            Rectangle scoresRegion = this._scoresGrid[0, 0];
            String text;
            Color drawColor = new Color(Color.White.R, Color.White.G, Color.White.B, Convert.ToByte(TransitionAlpha * 1f));
            this._textContext.Font = ScreenManager.HintFont;
            this._textContext.SpriteBatch = spriteBatch;
            this._buttonsContext.SpriteBatch = this._textContext.SpriteBatch;
            this._buttonsContext.Font = ScreenManager.ButtonFont;

            if (Objective != null)
            {
                Single subHeadingTextScale = FONT_SCALE_SCORE_SUBTEXT;
                Color gameStatsHeaderColor = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
                _textContext.Color = gameStatsHeaderColor;
                _textContext.Scale = Constants.ControlsFontScale * subHeadingTextScale;
                _buttonsContext.Color = gameStatsHeaderColor;
                _buttonsContext.Scale = Constants.ButtonsFontScale * subHeadingTextScale;
                LayoutManager.DrawComboText(this._textContext, this._objectiveHeadingRegion, PointAlignment.TopCenter, PointAlignment.TopCenter, Objective.HeadingFormatText, this._buttonsContext, Objective.HeadingFormatParams);
            }

            _buttonsContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
            _buttonsContext.Scale = Constants.ButtonsFontScale;
            _textContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
            _textContext.Scale = Constants.ControlsFontScale;
            if (Objective == null)
            {
                text = " Restart the lesson";
            }
            else
            {
                text = " Next";
            }
            LayoutManager.DrawControlsTextOptimised(_textContext, _buttonsContext, this._footerLeftRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, text, "(");
            LayoutManager.DrawControlsTextOptimised(_textContext, _buttonsContext, this._footerRightRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, "Menu", "%");
            _lessonMessageSystem.Draw(gameTime);

            spriteBatch.End();
        }

        private void RenderAircraftHUD(GameTime gameTime, SpriteBatch spriteBatch, AircraftInGame aircraft)
        {
            // draw the overheating icon
            if (aircraft.GunTemperature > 0.9f)
            {
                Vector3 viewPos = MiGMadnessGame.EntireViewport.Project(aircraft.WorldPosition, MiGMadnessGame.PlayerManager.Camera.Projection, MiGMadnessGame.PlayerManager.Camera.View, Matrix.Identity);
                Vector2 centerPos = new Vector2(viewPos.X, viewPos.Y);
                Single verticalOffset = 80f;
                Vector2 labelPos = centerPos + new Vector2(0f, verticalOffset);

                Single alphaOpacity = (aircraft.GunTemperature - 0.9f) / 0.1f;
                Vector2 labelPosition = labelPos;
                Single scale = MathHelper.SmoothStep(0.75f, 1f, alphaOpacity);
                Byte opacity = CalcOpacityAlpha(MathHelper.Lerp(1f, 0f, alphaOpacity));
                Color coloring = new Color(Color.White.R, Color.White.G, Color.White.B, opacity);
                spriteBatch.Draw(_overheatedTexture, labelPosition, null, coloring, 0f, _overheatedTexture.Bounds.Center.ToVector2(), scale, SpriteEffects.None, 0f);
            }
        }

        #region Orthographic Projection
        public override void Draw(GameTime gameTime)
        {
            MiGMadnessGame.PlayerManager.Camera.RenderCameraMode = CameraManagerRenderMode.EntireViewport;
            Viewport viewport = MiGMadnessGame.EntireViewport;
            ScreenManager.Game.GraphicsDevice.Viewport = viewport;
            ScreenManager.Game.GraphicsDevice.Clear(_clearColor);

            float rotation = -this._playerOneAircraft.Position.X / 2f;

            // for skybox stuff: rotate with the aircraft's horizontal position, centred on the camera
            _skybox.Position = MiGMadnessGame.PlayerManager.Camera.Position;
            _skybox.Rotation.Y = MathHelper.ToRadians(rotation);
            _skybox.CalcWorldMatrix();

            Scene.Render();

            RenderHUD(gameTime, this._playerOneAircraft);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }
        #endregion
        #endregion

        #region Shutdown
        /// <summary>
        /// Dispose of objects
        /// </summary>
        public override void Shutdown()
        {
            base.Shutdown();
            _world = null;
            _playerOneAircraft = null;
            _skybox = null;
            _cloudManagerBackground = null;
            _cloudManagerForeground = null;
            if (Scene != null)
            {
                Scene.Silence();
                Scene = null;
            }

            System.GC.Collect();
        }
        #endregion

        #region LoadContent
        public override void LoadContent()
        {
            this.Scene.LoadContent();
            this._scoreBoxTexture = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/Panel");
            this._otherPlayerPointer = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/PlayerArrow");
            this._player1Label = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/Player1Label");
            this._player2Label = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/Player2Label");
            this._overheatedTexture = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/Overheated");
            this._lessonMessageSystem.DoLoadContent();
            System.GC.Collect();
        }
        #endregion

        #region JOB: Handle Dying Aircraft
        public void Aircraft_SceneItemDies(Object sender, SceneItemEventArgs e)
        {
            AircraftInGame aircraft = e.SceneItem as AircraftInGame;
            if (aircraft != null)
            {
                AircraftInGame killingAircraft = null;
                HumanPilot pilot = (HumanPilot)aircraft.Pilot;
                MiGMadnessGame.PlayerManager[pilot.PlayerIndex].Stats.AddDeath(false);
                this._world.TeamsList[aircraft.TeamAsIndex].Stats.AddDeath(false);
                if (e.Killer != null)
                {
                    killingAircraft = e.Killer as AircraftInGame;
                    if (killingAircraft != null)
                    {
                        pilot = (HumanPilot)killingAircraft.Pilot;
                        MiGMadnessGame.PlayerManager[pilot.PlayerIndex].Stats.AddKill();
                        this._world.TeamsList[killingAircraft.TeamAsIndex].Stats.AddKill();
                    }
                }
                HumanPilot victimPilot = (HumanPilot)aircraft.Pilot;
                if (MiGMadnessGame.PlayerManager[victimPilot.PlayerIndex].Active)
                {
                    Vector3 spawn = this.GetRandomRespawnPosition();
                    Single heading = this.GetRandomRespawnHeading();
                    aircraft.Respawn(spawn, heading, false);
                    MiGMadnessGame.PlayerManager.Camera.SetView(spawn, spawn, 0f);
                }
            }
        }
        private Single GetRandomRespawnHeading()
        {
            return RandomHelper.GetRandomFloat(0f, 360f);
        }

        private Vector3 GetRandomRespawnPosition()
        {
            return this.GetRandomRespawnPosition(this._playerOneAircraft.WorldPosition, this._playerOneAircraft.WorldPosition);
        }

        private Vector3 GetRandomRespawnPosition(Vector3 hotspot1, Vector3 hotspot2)
        {
            Vector3 startingPosition = Vector3.Zero;
            Int32 attemptCounter = 0;
            Boolean succeeded = false;
            while (!succeeded && attemptCounter < 10)
            {
                Single centerLeft = MathHelper.Min(hotspot1.X, hotspot2.X);
                Single centerRight = MathHelper.Max(hotspot1.X, hotspot2.X);
                Single spawnDelta = Math.Abs(centerRight - centerLeft);
                if (spawnDelta < POINTER_FADE_START * 2f)
                {
                    centerLeft -= POINTER_FADE_START;
                    centerRight += POINTER_FADE_START;
                }
                Single extraSpace = MathHelper.Clamp(Math.Abs(centerRight - centerLeft), POINTER_FADE_FULL, 300f);
                centerLeft -= extraSpace;
                centerRight += extraSpace;
                Single spawnY1 = Math.Min(hotspot1.Y, hotspot2.Y) - 20f;
                Single spawnY2 = Math.Max(hotspot1.Y, hotspot2.Y) + 20f;
                startingPosition = RandomHelper.GetRandomVector3(new Vector3(centerLeft, spawnY2, 0), new Vector3(centerRight, spawnY1, 32), false);
                succeeded = true;
                for (Int32 j = 0; j < this._world.Aircraft.Count; j++)
                {
                    IEntity candidate = this._world.Aircraft[j];
                    Single distanceMin = POINTER_FADE_START;
                    Single distance1to2 = (candidate.WorldPosition - startingPosition).Length();
                    if (distance1to2 < distanceMin)
                    {
                        succeeded = false;
                        attemptCounter++;
                        break;
                    }
                }
            }
            return startingPosition;
        }
        #endregion

    }
}
