/*
 * Runs the lobby where up to four controller slots join, pick an aircraft and mark themselves
 * ready before a match. The constructor sets up the camera, splits the screen into title,
 * per-player and footer regions, and places a 3D menu aircraft under each player column by
 * unprojecting that column's centre into the scene. Each frame, HandleInput moves every slot
 * between Inactive, Customize and Ready, swaps aircraft models when the vehicle changes, and
 * decides whether to return to the title menus or load the play screen. Update advances the
 * buy-now shake and the scene, and Draw reads the shared per-slot arrays to lay out text and
 * sprites before rendering the active aircraft.
 */
using System;
using MiGMadness.Common;
using MiGMadness.Common.Extensions;
using MiGMadness.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Color = Microsoft.Xna.Framework.Color;
using DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState;

namespace MiGMadness.Screens
{
	/// <summary>
	/// Lobby screen that holds one lobby state, one freelook flag and one menu aircraft per
	/// PlayerIndex, kept in parallel arrays indexed by (int)PlayerIndex (0 to 3).
	/// </summary>
	public class LobbyScreen : GameScreen
	{
		#region Constants

		/// <summary>
		/// Resting scale of a menu aircraft, the larger scale used while the slot's freelook stick
		/// is held, and the peak scale passed as PulseScale when a model is rebuilt.
		/// </summary>
		private const float AircraftScaleNormal = 1.825f;
		private const float AircraftScaleFreelook = 3.1f;
		private const float AircraftScalePulsed = 2.4625f;
		/// <summary>
		/// Each hint line moves down by half the height of the previous line, so stacked hints
		/// overlap slightly rather than sitting a full line apart.
		/// </summary>
		private const float HintLineSpacingModifier = 0.5f;
		private const float MENU_ITEM_LEFT = 32f;
		private const float MENU_ITEM_SPACING = 128f;
		private const float MENU_ITEM_TOP_PERCENT = 0.7f;
		private const float SHOOT_BURST_SECONDS = 0.25f;
		#endregion

		#region Fields
		private float _angle = 0f;
		private Color _clearColor = Color.CornflowerBlue;
		private Vector3 CameraPlayerOffset = new Vector3(0, 0, -66);
		/// <summary>
		/// Progress of the buy-now shake from 0 to 1. HandleInput resets it to 0 and Update raises
		/// it back to 1 over about two seconds; at 1 or above, Draw applies no offset.
		/// </summary>
		private float _buyNowAnimate = 1f;
		/// <summary>
		/// The controller that opened the lobby; the Player property resolves it through the player
		/// manager.
		/// </summary>
		private PlayerIndex _playerIndex;
		private Color _fontColorBoth = new Color( 255, 238, 214 );
		private Color _fontColorPlayer1 = new Color( 255, 238, 214 );
		private Color _fontColorPlayer2 = new Color( 255, 238, 214 );
		/// <summary>
		/// Menu aircraft per slot. Each entry is also an item in Scene, so replacing a model must
		/// update both this array and the scene (see ChangeMenuAircraft).
		/// </summary>
		private AircraftInMenu[] _lobbyAircraft = new AircraftInMenu[4];
		/// <summary>
		/// Set when a slot's state changed during the current HandleInput pass, so freelook is not
		/// applied on the same frame; cleared at the start of every pass.
		/// </summary>
		private bool[] _playerFinishedHandling = new bool[4];
		/// <summary>
		/// Written by HandleInput and read by Draw, which hides some hint lines while a slot is in
		/// freelook.
		/// </summary>
		private bool[] _playersFreelook = new bool[4];
		private LobbyPlayerState[] _playersLobbyState = new LobbyPlayerState[4];
		private Rectangle _titleRegion = Rectangle.Empty;
		private Rectangle[] _playerRegion = new Rectangle[]{Rectangle.Empty,Rectangle.Empty,Rectangle.Empty,Rectangle.Empty};
		private Rectangle[] _playerAircraftNameRegion = new Rectangle[]{Rectangle.Empty,Rectangle.Empty,Rectangle.Empty,Rectangle.Empty};
		private Rectangle[] _playerAircraftBodyRegion = new Rectangle[]{Rectangle.Empty,Rectangle.Empty,Rectangle.Empty,Rectangle.Empty};
		private Rectangle[] _playerAircraftOptionsRegion = new Rectangle[]{Rectangle.Empty,Rectangle.Empty,Rectangle.Empty,Rectangle.Empty};
		private Rectangle _footerLeftRegion = Rectangle.Empty;
		private Rectangle _footerCenterRegion = Rectangle.Empty;
		private Rectangle _footerRightRegion = Rectangle.Empty;
		private Texture2D _padlockTexture = null;
		private Texture2D _frameTexture = null;
		private Texture2D _arrowUpTexture = null;
		private Texture2D _arrowDownTexture = null;
		private bool _restartMusic = true;
		private Skybox _skybox;

		#endregion

		#region Properties
		public SceneItem Scene;
		/// <summary>
		/// Player bound to the controller that opened the lobby.
		/// </summary>
		public MiGMadness.Player Player
		{
			get { return MiGMadnessGame.PlayerManager[_playerIndex]; }
		}
		public Color ClearColor
		{
			get { return _clearColor; }
			set { _clearColor = value; }
		}
		#endregion
		#region Constructor & Initialisation
		/// <summary>
		/// InitCamera has to run before the layout loop, because the loop unprojects screen points
		/// through the camera's Projection and View. Only the primary controller's player is left
		/// active, so only that slot starts in Customize and the other three start Inactive.
		/// </summary>
		public LobbyScreen(bool restartMusic, PlayerIndex primaryController)
		{
			this._playerIndex = primaryController;
			this.InitCamera();
			MiGMadnessGame.PlayerManager.DeactivateAllPlayers();
			this.Player.Active = true;
			this.Scene = new SceneItem();
			this.TransitionOnTime = TimeSpan.FromSeconds(1.5);
			this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
			_restartMusic = restartMusic;
			// The skybox is the first scene item, and the four aircraft are appended after it;
			// ChangeMenuAircraft later replaces aircraft by their scene index.
			_skybox = new Skybox(new Vector3(0, 0, Constants.AircraftPositionCentreZ));
			_skybox.Radius = 15.0f;
			_skybox.Name = "Skybox";
			Scene.Add(_skybox);
			MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleSet(0.33f);
			ClearColor = Color.Black;

			#region Title, Player, and Footer Regions
			// Cells returned by GetCellRectangles are indexed column first, then row, as these
			// lookups show: [1,0] is the middle column of the top row.
			LayoutManager layoutTopLevel = LayoutManager.Instance;
			string[] layoutColumnDefinitionsTopLevel = new[] { "*", "0.76", "*" };
			string[] layoutRowDefinitionsTopLevel = new[] { "0.22", "0.78", "*" };

			Rectangle[,] layoutRegionsTopLevel = layoutTopLevel.GetCellRectangles( layoutColumnDefinitionsTopLevel, layoutRowDefinitionsTopLevel, false );
			_titleRegion = layoutRegionsTopLevel[1, 0];
			Rectangle playerAreaRegion = layoutRegionsTopLevel[1, 1];
			Rectangle footerAreaRegion = layoutRegionsTopLevel[1, 2];
			#endregion
			#region Player Area
			LayoutManager layoutPlayersArea = LayoutManager.Instance;
			string[] layoutColumnDefinitionsPlayersArea = new[] { "*", "*", "*", "*" };

			// The player area is split into four equal columns, one per PlayerIndex, so column n
			// belongs to player n.
			Rectangle[,] layoutRegionsPlayersArea = layoutPlayersArea.GetCellRectangles( layoutColumnDefinitionsPlayersArea, new[] { "*" }, playerAreaRegion );
			PlayerIndex player;
			for(player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
			{
				_playerRegion[(int)player] = layoutRegionsPlayersArea[(int)player, 0];
				LayoutManager layoutPlayerRegion = LayoutManager.Instance;
				string[] layoutColumnDefinitionsPlayerRegion = new[] { "0.08", "*", "0.08" }; // padding, content area, padding
				string[] layoutRowDefinitionsPlayerRegion = new[] { "0.07", "0.5", "*" }; // player number, aircraft image container, press start and character/aircraft selection

				// Each player column is split again into padding and content columns. The middle
				// column gives the name strip, the aircraft body area and the options area.
				Rectangle[,] layoutRegionsPlayerRegion = layoutPlayerRegion.GetCellRectangles( layoutColumnDefinitionsPlayerRegion, layoutRowDefinitionsPlayerRegion, _playerRegion[(int)player] );
				_playerAircraftNameRegion[(int)player] = layoutRegionsPlayerRegion[1, 0];
				_playerAircraftBodyRegion[(int)player] = layoutRegionsPlayerRegion[1, 1];
				_playerAircraftOptionsRegion[(int)player] = layoutRegionsPlayerRegion[1, 2];

				Player p = MiGMadnessGame.PlayerManager[player];

				Rectangle bodyRegion = _playerAircraftBodyRegion[(int)player];
				// Screen depth 0 and 1 at the body centre unproject to points on the near and far
				// planes. Their difference is the view ray through that pixel.
				Vector3 source = new Vector3((float)bodyRegion.Center.X, (float)bodyRegion.Center.Y, 0f);
				Vector3 target = new Vector3((float)bodyRegion.Center.X, (float)bodyRegion.Center.Y, 1f);
				Vector3 position = MiGMadnessGame.EntireViewport.Unproject(source, MiGMadnessGame.PlayerManager.Camera.Projection, MiGMadnessGame.PlayerManager.Camera.View, Matrix.Identity);
				Vector3 position2 = MiGMadnessGame.EntireViewport.Unproject(target, MiGMadnessGame.PlayerManager.Camera.Projection, MiGMadnessGame.PlayerManager.Camera.View, Matrix.Identity);
				Vector3 rayDirection = position2 - position;
				// A zero vector is not normalized, because normalizing it would give NaN
				// components and place the aircraft at NaN.
				if (rayDirection != Vector3.Zero)
				{
					rayDirection.Normalize();
				}
				// Moves along the unit ray by the Z gap between the near-plane point and z = -40,
				// so the aircraft sits roughly in that plane, behind its column's centre on
				// screen.
				float zDistance = -40f - position.Z;
				Vector3 menuAircraftPosition = position + rayDirection * zDistance;

				AircraftInMenu aircraft = GetMenuAircraft(p.Vehicle, menuAircraftPosition);
				// Slot index 0 is named P1, so names run P1 to P4.
				aircraft.Name = "Lobby.Aircraft.P" + ((int)player+1).ToString();
				aircraft.LockOnTurnToAngle = false;
				aircraft.Angle = 120f;
				_lobbyAircraft[(int)player] = aircraft;
				this.Scene.Add(aircraft);
			}
			#endregion
			#region Footer Area
			LayoutManager layoutFooter = LayoutManager.Instance;
			string[] layoutColumnDefinitionsFooter = new[] { "*", "*", "*" };
			Rectangle[,] layoutRegionsFooter = layoutFooter.GetCellRectangles( layoutColumnDefinitionsFooter, new[] { "*" }, footerAreaRegion);

			_footerLeftRegion = layoutRegionsFooter[0,0];
			_footerCenterRegion = layoutRegionsFooter[1,0];
			_footerRightRegion = layoutRegionsFooter[2,0];
			#endregion

			// Runs after DeactivateAllPlayers and the activation of the primary player, so only
			// the primary controller's slot starts in Customize.
			for(player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
			{
				Player p = MiGMadnessGame.PlayerManager[player];
				if( p.Active )
				{
					this._playersLobbyState[(int)player] = LobbyPlayerState.Customize;
				}
				else
				{
					this._playersLobbyState[(int)player] = LobbyPlayerState.Inactive;
				}
			}
		}
		#endregion
		#region Aircraft Management Methods
		/// <summary>
		/// Builds a new model for the vehicle in the same scene slot, keeping position, name and
		/// angle. Pulse is set to 1 so the new model starts at its pulse scale. The ref argument
		/// updates the caller's local, but callers must still write it back to _lobbyAircraft
		/// themselves.
		/// </summary>
		private void ChangeMenuAircraft(ref AircraftInMenu aircraft, PlayerVehicle vehicle)
		{
			Vector3 position = aircraft.Position;
			string name = aircraft.Name;
			float angle = aircraft.Angle;
			// The old model must already be in Scene; its index is used to swap the new model in
			// place, so scene order stays the same.
			int sceneIndex = this.Scene.IndexOf(aircraft);
			aircraft = GetMenuAircraft(vehicle, position);
			aircraft.Name = name;
			aircraft.Angle = angle;
			this.Scene[sceneIndex] = (SceneItem)aircraft;
			aircraft.Pulse = 1f;
		}

		/// <summary>
		/// Creates a menu aircraft with a fixed 315 degree roll, normal resting scale and no pulse,
		/// at the given position.
		/// </summary>
		private AircraftInMenu GetMenuAircraft(PlayerVehicle vehicle, Vector3 initialPosition)
		{
			return new AircraftInMenu(vehicle, initialPosition)
			{
				RenderStyle = RenderStyle.DayNightCycle,
				RollDegrees = 315f,
				RestingScale = AircraftScaleNormal,
				PulseScale = AircraftScalePulsed,
				Pulse = 0f
			};
		}
		#endregion
		#region Camera Methods
		/// <summary>
		/// Resets the shared camera to a 45 degree field of view with near and far planes at 1 and
		/// 1000. It looks at the aircraft centre depth and draws to the whole viewport.
		/// </summary>
		public void InitCamera()
		{
			float fieldOfView = MathHelper.PiOver4;
			float aspectRatio = MiGMadnessGame.EntireViewport.AspectRatio;
			float nearPlaneDist = 1f;
			float farPlaneDist = 1000f; // Higher = longer draw distance

			MiGMadnessGame.PlayerManager.SetCameraPositionPhysicsDefault();
			MiGMadnessGame.PlayerManager.SetProjections(fieldOfView, aspectRatio, nearPlaneDist, farPlaneDist);
			MiGMadnessGame.PlayerManager.SetView(new Vector3(0, 0, Constants.AircraftPositionCentreZ));
			MiGMadnessGame.PlayerManager.Camera.CameraStyle = CameraStyle.Default;
			MiGMadnessGame.PlayerManager.Camera.RenderCameraMode = CameraManagerRenderMode.EntireViewport;
			MiGMadnessGame.PlayerManager.Camera.ZoomComponentEnabled = true;

			// Recomputes the matrices at once, so the constructor's Unproject calls see the
			// projection and view set just above.
			MiGMadnessGame.PlayerManager.Camera.UpdateMatrices();
		}
		#endregion

		#region Input Handling

		/// <summary>
		/// Advances each slot's lobby state from its controls, then checks all slots together to
		/// decide whether to leave the lobby. Escape always goes back to the title menus.
		/// </summary>
		public override void HandleInput( GameControls input )
		{
			// Per-frame flags are cleared first so that a state change from the previous frame
			// does not block freelook now.
			_playerFinishedHandling[0] = false;
			_playerFinishedHandling[1] = false;
			_playerFinishedHandling[2] = false;
			_playerFinishedHandling[3] = false;
			bool start2playerModeAsPlayerOne = false;
			for(PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
			{
				// Freelook is cleared for every slot and re-set only while its stick is held, so
				// letting go restores the normal scale and hints on the next frame.
				this._playersFreelook[(int)player] = false;
				Player p = MiGMadnessGame.PlayerManager[player];
				AircraftInMenu aircraft = this._lobbyAircraft[(int)player];
				aircraft.LockOnTurnToAngle = false;
				aircraft.RestingScale = AircraftScaleNormal;
				LobbyPlayerState state = this._playersLobbyState[(int)player];
				switch ( state )
				{
					case LobbyPlayerState.Inactive:
					{
						// An idle slot joins only on Start or Shoot. Otherwise continue skips the
						// rest of the loop for that slot, so its aircraft keeps the reset scale.
						if(p.Controls.StartPressed == false && p.Controls.ShootPressed == false)
						{
							continue;
						}
						p.Active = true;
						this._playersLobbyState[(int)player] = LobbyPlayerState.Customize;
						this._playerFinishedHandling[(int)player] = true;
						break;
					}
					case LobbyPlayerState.Customize:
					{
						// Cancel drops the player back to Inactive. The model is rebuilt
						// from the current vehicle so it pulses as the slot leaves.
						if(p.Controls.MenuCancel)
						{
							PlayMenuClick();
							this.ChangeMenuAircraft(ref aircraft, p.Vehicle);
							// ChangeMenuAircraft replaced the local through ref, so the array
							// entry has to be updated or it would keep the model that was removed
							// from the scene.
							this._lobbyAircraft[(int)player] = aircraft;
							p.Active = false;
							this._playerFinishedHandling[(int)player] = true;
							this._playersLobbyState[(int)player] = LobbyPlayerState.Inactive;
						}
						else if(p.Controls.StartPressed || p.Controls.ShootPressed)
						{
							// In the trial, an aircraft marked full-game-only cannot be readied.
							// Instead the message sound plays and the buy-now shake starts from 0.
							if(MiGMadnessGame.IsFullGame || Constants.IsAircraftFullGameOnly( p.Vehicle ) == false)
							{
								this._playersLobbyState[(int)player] = LobbyPlayerState.Ready;
								PlayMenuClick();
							}
							else
							{
								PlayMenuMessage();
								_buyNowAnimate = 0f;
							}
						}
						else if(p.Controls.MenuDown || p.Controls.MenuAltSelect)
						{
							// Down or alt-select steps forward through the team's range and wraps.
							// For example, on the Axis team, stepping past MIG15b lands on MIG15;
							// on the other team, stepping past MIG15USA lands on F86Sabre.
							p.Vehicle = (PlayerVehicle)((int)p.Vehicle + 1);
							if(MiGMadnessGame.PlayerManager.Team == Teams.Axis)
							{
								if((int)p.Vehicle > (int)PlayerVehicle.MIG15b)
									p.Vehicle = PlayerVehicle.MIG15;
							}
							else
							{
								if((int)p.Vehicle > (int)PlayerVehicle.MIG15USA)
									p.Vehicle = PlayerVehicle.F86Sabre;
							}
							PlayMenuClick();
							this.ChangeMenuAircraft(ref aircraft, p.Vehicle);
							this._lobbyAircraft[(int)player] = aircraft;
						}
						else if(p.Controls.MenuUp)
						{
							// Up steps backward and wraps the other way: below MIG15 goes to
							// MIG15b, below F86Sabre goes to MIG15USA.
							p.Vehicle = (PlayerVehicle)((int)p.Vehicle - 1);
							if(MiGMadnessGame.PlayerManager.Team == Teams.Axis)
							{
								if((int)p.Vehicle < (int)PlayerVehicle.MIG15)
									p.Vehicle = PlayerVehicle.MIG15b;
							}
							else
							{
								if((int)p.Vehicle < (int)PlayerVehicle.F86Sabre)
									p.Vehicle = PlayerVehicle.MIG15USA;
							}
							PlayMenuClick();
							this.ChangeMenuAircraft(ref aircraft, p.Vehicle);
							this._lobbyAircraft[(int)player] = aircraft;
						}
						// Skipped on the frame a slot cancels, since _playerFinishedHandling is
						// then true. A vehicle change does not set the flag, so freelook can still
						// apply on that frame.
						if(p.Controls.FreeLookVector != Vector2.Zero && this._playerFinishedHandling[(int)player] == false)
						{
							aircraft.LockOnTurnToAngle = true;
							// The aircraft turns to face the stick direction plus 180 degrees and
							// grows to the freelook scale while the stick is held.
							aircraft.TurnToAngle = p.Controls.LookDirectionAngle + 180;
							aircraft.RestingScale = AircraftScaleFreelook;
							this._playersFreelook[(int)player] = true;
						}
						break;
					}
					case LobbyPlayerState.Ready:
					{
						// Cancel or Start takes a ready slot back to Customize without changing
						// its vehicle.
						if(p.Controls.MenuCancel || p.Controls.StartPressed)
						{
							PlayMenuClick();
							this._playersLobbyState[(int)player] = LobbyPlayerState.Customize;
							this._playerFinishedHandling[(int)player] = true;
						}
						else if(p.Controls.FreeLookVector != Vector2.Zero)
						{
							aircraft.LockOnTurnToAngle = true;
							aircraft.TurnToAngle = p.Controls.LookDirectionAngle + 180;
							aircraft.RestingScale = AircraftScaleFreelook;
							this._playersFreelook[(int)player] = true;
						}
						break;
					}
				}
			}
			// Only in the trial: a marketplace select from a known player opens the purchase flow
			// for that player.
			if(MiGMadnessGame.IsNotFullGame)
			{
				if( MiGMadness.Common.GameControls.Instance.MenuMarketplaceSelectWho.HasValue )
				{
					PlayerManager.HandleBuyGame( MiGMadness.Common.GameControls.Instance.MenuMarketplaceSelectWho.Value );
				}
			}

			bool exitDirectlyToTitleScreen = false;
			if(MiGMadness.Common.GameControls.Instance.EscapePressed)
			{
				exitDirectlyToTitleScreen = true;
			}
			else
			{
				// allPlayersReady stays true only if every slot is Inactive, because both Ready
				// and Customize clear it. allPlayersReadyPressStart stays true only if every
				// joined slot is Ready on a connected gamepad.
				bool allPlayersReady = true;
				bool allPlayersReadyPressStart = true;
				for(PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
				{
					Player p = MiGMadnessGame.PlayerManager[player];
					LobbyPlayerState state = this._playersLobbyState[(int)player];
					switch (state)
					{
						// Empty slots do not count against either flag.
						case LobbyPlayerState.Inactive:
						continue;
						case LobbyPlayerState.Ready:
						{
							allPlayersReady = false;
							// A ready slot whose gamepad is connected still allows a start. If its
							// gamepad is disconnected, the start is blocked.
							if(p.Controls.IsGamePadConnected)
							{
								continue;
							}
							allPlayersReadyPressStart = false;
						}
						break;
						default:
						{
							allPlayersReadyPressStart = false;
							allPlayersReady = false;
						}
						break;
					}
				}
				// Example: slot 1 is Ready on a connected pad and the others are Inactive, so
				// allPlayersReady is false and the press-start flag is true, and play loads. If
				// slot 2 is still in Customize, both flags are false and the lobby stays open. If
				// every slot has left, the lobby returns to the title menus.
				if(allPlayersReady)
				{
					exitDirectlyToTitleScreen = true;
				}
				else if(allPlayersReadyPressStart)
				{
					start2playerModeAsPlayerOne = true;
				}
			}

			if(exitDirectlyToTitleScreen)
			{
				// The menu stack is rebuilt in order, so the play menu ends up on top of the main
				// menu and the two backgrounds before this screen exits.
				this.ScreenManager.AddScreen(new BackgroundScreen());
				this.ScreenManager.AddScreen(new AnimatedBackgroundScreen());
				this.ScreenManager.AddScreen(new MainMenuScreen());
				this.ScreenManager.AddScreen(new PlayMenuScreen());
				this.ExitScreen();
			}
			else if(start2playerModeAsPlayerOne)
			{
				// The play screen is added through the LoadPlayScreen callback once the loading
				// screen runs, using the hint duration constant.
				LoadingScreen.Load(base.ScreenManager, new EventHandler<EventArgs>(this.LoadPlayScreen), true, Constants.HintDurationSeconds);
				this.ExitScreen();
			}
		}

		#endregion

		/// <summary>
		/// The buy-now shake and the scene advance only while this screen is active. The camera
		/// updates every frame, even during transitions.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			if (IsActive)
			{
				if (_buyNowAnimate < 1)
				{
					// Adding half the elapsed seconds means a shake started at 0 reaches 1 after
					// about two seconds, for example 120 frames at 1/60 second each.
					_buyNowAnimate += (float)(gameTime.ElapsedGameTime.TotalSeconds / 2.0);
				}
				Scene.Update(gameTime);
			}
			MiGMadnessGame.PlayerManager.Camera.Update(gameTime);
		}

		#region Display logic
		private void LoadPlayScreen(Object sender, EventArgs e)
		{
			this.ScreenManager.AddScreen(new PlayScreen());
		}

		/// <summary>
		/// Draws the 2D layer in one sprite batch (title, per-slot frames, names, hints and
		/// padlocks, then the trial footer), ends the batch, and then renders each active slot's 3D
		/// aircraft.
		/// </summary>
		public override void Draw( GameTime gameTime )
		{
			this.ScreenManager.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;

			// The skybox angle turns at pi/8 radians per second, a full turn every 16 seconds, and
			// is wrapped into 0 to 2 pi so the float does not grow without bound.
			_angle += ( (float)Math.PI * 0.125f ) * (float)gameTime.ElapsedGameTime.TotalSeconds;
			_angle %= MathHelper.TwoPi;

			// Elevation sways by up to 0.12 radians around 0.33 pi, and heading sways by up to
			// 0.12 radians, a quarter turn out of phase, which gives a slow circular drift.
			float baseElevation = ( (float)Math.PI * 0.33f );
			float elevation = baseElevation + (float)Math.Sin( -_angle ) * 0.12f;
			float heading = (float)Math.Cos( _angle ) * 0.12f;

			// The skybox is centred on the camera each frame so it stays around the viewer.
			_skybox.Position = MiGMadnessGame.PlayerManager.Camera.Position;
			_skybox.Rotation.Y = elevation;
			_skybox.Rotation.X = heading;
			_skybox.CalcWorldMatrix();

			ScreenManager.SpriteBatch.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );

			TextContext titleText = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = MiGMadnessGame.FontManager.Title1 };
			TextContext regularText = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = ScreenManager.Font };
			TextContext aircraftNameText = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = MiGMadnessGame.FontManager.SmallFont };
			TextContext hintText = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = ScreenManager.HintFont };
			TextContext buttonsText = new TextContext { SpriteBatch = ScreenManager.SpriteBatch, Font = ScreenManager.ButtonFont };

			double seconds = gameTime.TotalGameTime.TotalSeconds;
			// cos here holds sin(6t) + 1, a range of 0 to 2. Halving it gives 0 to 1 for the
			// blinking alpha; the full range also drives the arrow pulse below.
			float cos = (float)Math.Sin(seconds * 6) + 1;
			byte alpha = PositionToAlpha(cos * 0.5f);
			float pressStartOffsetX = 0f;
			float pressStartOffsetY = 0f;
			float buyNowScale = 1f; 
			if( _buyNowAnimate <= 1 )
			{
				// A sine with a decaying envelope. At _buyNowAnimate 0, sin is 0, so osc is 0. At
				// 0.1, sin(0.5 pi) is 1 and 1 - ln(0.19) - 1 is about 1.66, so osc is about 2.26.
				// At 1, ln(1) is 0, so osc is 0 again.
				float osc = (float)Math.Abs( Math.Sin( _buyNowAnimate * Math.PI * 5 ) * ( 1.0 - Math.Log( 0.9 * _buyNowAnimate + 0.1 ) - 1.0 ) ) * 1.36f;
				pressStartOffsetX = -osc;
				pressStartOffsetY = osc;
				// osc can exceed 1, so Lerp extrapolates past 1.2. For example, osc 2.26 gives a
				// padlock scale of about 1.45.
				buyNowScale = MathHelper.Lerp(1f, 1.2f, osc);
			}

			Color optionTextColor = Color.White;
			// Hint and ready text take the screen's TransitionAlpha so they fade with the screen's
			// transition.
			optionTextColor = new Color( optionTextColor.R, Color.White.G, Color.White.B, TransitionAlpha );
			Color optionReadyTextColor = Color.LightGreen;
			optionReadyTextColor = new Color(optionReadyTextColor.R, Color.LightGreen.G, Color.LightGreen.B, TransitionAlpha );

			String title;
			float titleScale = 0.8f;
			float aircraftNameScale = 0.8f;
			titleText.Color = optionTextColor;
			titleText.Scale = titleScale;
			title = "Form your squadron";
			LayoutManager.DrawText( titleText, 0, this._titleRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, title );

			for(PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
			{
				Player p = MiGMadnessGame.PlayerManager[player];
				Rectangle aircraftNameRegion = this._playerAircraftNameRegion[(int)player];
				Rectangle aircraftBodyRegion = this._playerAircraftBodyRegion[(int)player];
				Rectangle aircraftOptionsRegion = this._playerAircraftOptionsRegion[(int)player];
				Rectangle playerRegion = this._playerRegion[(int)player];
				bool isFreelook = this._playersFreelook[(int)player];

				this.ScreenManager.SpriteBatch.Draw( _frameTexture, playerRegion, optionTextColor );

				LobbyPlayerState state = this._playersLobbyState[(int)player];
				string aircraftName;
				Color aircraftNameColor;
				bool drawPadLock = false;
				// The padlock shows only while a trial player is still choosing a full-game-only
				// aircraft. After that slot leaves Customize, it is hidden.
				if( state == LobbyPlayerState.Customize && MiGMadnessGame.IsNotFullGame && Constants.IsAircraftFullGameOnly( p.Vehicle ) )
				{
					drawPadLock = true;
				}
				// Empty slots show their slot number (P1 to P4). Joined slots show the player's
				// name in quotes, in the HUD colour.
				if( state == LobbyPlayerState.Inactive )
				{
					aircraftName = "P" + ( (int)player + 1 ).ToString();
					aircraftNameColor = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
				}
				else
				{
					aircraftName = "\"" + p.Name + "\"";
					aircraftNameColor = p.HUDColor;
				}
				// Hints depend on whether the slot's gamepad is connected. Without a pad, only the
				// two-line connect prompt is drawn.
				if(p.Controls.IsGamePadConnected)
				{
					switch (state)
					{
						case LobbyPlayerState.Inactive:
						{
							Color type1TextColor = new Color(Color.White.R,Color.White.G,Color.White.B, alpha);
							hintText.Color = type1TextColor;
							buttonsText.Color = type1TextColor;
							hintText.Scale = Constants.ControlsFontScale;
							buttonsText.Scale = Constants.ControlsFontScale * Constants.ButtonsToControlsScaleRatio;
							// The first string is drawn as hint text and the second in the button
							// font, as with every DrawControlsTextOptimised call here.
							LayoutManager.DrawControlsTextOptimised( hintText, buttonsText, aircraftBodyRegion, PointAlignment.BottomCenter, PointAlignment.BottomCenter, " join-in", "'" );
							break;
						}
						case LobbyPlayerState.Customize:
						{
							// Arrow scale pulses between 1 and 1.14 as cos runs from 0 to 2. The
							// up arrow sits 40% of the body height above centre and the down arrow
							// sits 32% below.
							float arrowScale = 1f + ( cos * 0.07f );
							Color arrowColor = new Color(Color.White.R,Color.White.G,Color.White.B);
							Vector2 arrowPosition = aircraftBodyRegion.Center.ToVector2();
							arrowPosition.Y = arrowPosition.Y - aircraftBodyRegion.Height * 0.4f;
							Vector2 arrowOrigin = _arrowUpTexture.Bounds.Center.ToVector2();
							this.ScreenManager.SpriteBatch.Draw( this._arrowUpTexture, arrowPosition, null, arrowColor, 0f, arrowOrigin, arrowScale, SpriteEffects.None, 0f );
							arrowPosition = aircraftBodyRegion.Center.ToVector2();
							arrowPosition.Y = arrowPosition.Y + aircraftBodyRegion.Height * 0.32f;
							arrowOrigin = _arrowDownTexture.Bounds.Center.ToVector2();
							this.ScreenManager.SpriteBatch.Draw( this._arrowDownTexture, arrowPosition, null, arrowColor, 0f, arrowOrigin, arrowScale, SpriteEffects.None, 0f );

							hintText.Color = optionTextColor;
							buttonsText.Color = optionTextColor;
							hintText.Scale = Constants.ControlsFontScaleSmall;
							buttonsText.Scale = Constants.ControlsFontScaleSmall * Constants.ButtonsToControlsScaleRatio;
							arrowPosition = LayoutManager.GetPositionInRegion(aircraftOptionsRegion, PointAlignment.TopLeft);
							hintText.Color = optionTextColor;
							buttonsText.Color = optionTextColor;
							hintText.Scale = Constants.ControlsFontScaleSmall;
							buttonsText.Scale = Constants.ControlsFontScaleSmall * Constants.ButtonsToControlsScaleRatio;
							// The Ready and Leave lines are hidden during freelook, so only the
							// Aircraft line stays visible.
							if( isFreelook == false )
							{
								Vector2 textSize = LayoutManager.DrawControlsTextOptimised( hintText, buttonsText, arrowPosition, PointAlignment.TopLeft, " Ready", "'" );
								arrowPosition.Y += textSize.Y * HintLineSpacingModifier;
								textSize = LayoutManager.DrawControlsTextOptimised( hintText, buttonsText, arrowPosition, PointAlignment.TopLeft, " Leave", ")" );
								arrowPosition.Y += textSize.Y * HintLineSpacingModifier;
							}
							// With the padlock showing, the Aircraft line shakes sideways by five
							// times the vertical shake offset, along with the padlock scale.
							Vector2 arrowPosition2 = arrowPosition;
							if( drawPadLock )
							{
								arrowPosition2 += new Vector2( pressStartOffsetY * 5f, 0 );
							}
							Vector2 textSize1 = LayoutManager.DrawControlsTextOptimised( hintText, buttonsText, arrowPosition2, PointAlignment.TopLeft, " Aircraft", " " );
							arrowPosition.Y += textSize1.Y * HintLineSpacingModifier;
							// The View line is drawn only when not in freelook.
							if(isFreelook)
							{
								break;
							}
							Vector2 textSize2 = LayoutManager.DrawControlsTextOptimised( hintText, buttonsText, arrowPosition, PointAlignment.TopLeft, " View", "\"" );
							arrowPosition.Y += textSize2.Y * HintLineSpacingModifier;
							break;
						}
						case LobbyPlayerState.Ready:
						{
							regularText.Color = optionReadyTextColor;
							regularText.Scale = titleScale;
							title = "Ready";
							LayoutManager.DrawText( regularText, 0, aircraftBodyRegion, PointAlignment.BottomCenter, PointAlignment.BottomCenter, title );
							// During freelook, a ready slot shows only "Ready" and hides its Back
							// and View hints.
							if(isFreelook)
							{
								break;
							}
							hintText.Color = optionTextColor;
							buttonsText.Color = optionTextColor;
							hintText.Scale = Constants.ControlsFontScaleSmall;
							buttonsText.Scale = Constants.ControlsFontScaleSmall * Constants.ButtonsToControlsScaleRatio;
							Vector2 arrowPosition2 = LayoutManager.GetPositionInRegion(aircraftOptionsRegion, PointAlignment.TopLeft);
							Vector2 textSize2 = LayoutManager.DrawControlsTextOptimised( hintText, buttonsText, arrowPosition2, PointAlignment.TopLeft, " Back", ")" );
							arrowPosition2.Y += textSize2.Y * HintLineSpacingModifier;
							textSize2 = LayoutManager.DrawControlsTextOptimised( hintText, buttonsText, arrowPosition2, PointAlignment.TopLeft, " View", "\"" );
							arrowPosition2.Y += textSize2.Y * HintLineSpacingModifier;
							break;
						}
					}
				}
				else
				{
					Color type1TextColor = new Color(Color.White.R,Color.White.G,Color.White.B, alpha);
					hintText.Color = type1TextColor;
					buttonsText.Color = type1TextColor;
					hintText.Scale = Constants.ControlsFontScale;
					buttonsText.Scale = Constants.ControlsFontScale * Constants.ButtonsToControlsScaleRatio;
					Vector2 arrowPosition2 = LayoutManager.GetPositionInRegion( aircraftBodyRegion, PointAlignment.BottomCenter );
					Vector2 textSize = LayoutManager.DrawText( hintText, 0, arrowPosition2, PointAlignment.BottomCenter, "connect" );
					// The second word is placed one full text height lower than the first.
					arrowPosition2.Y += textSize.Y;
					LayoutManager.DrawText( hintText, 0, arrowPosition2, PointAlignment.BottomCenter, "controller" );
				}

				aircraftNameText.Color = aircraftNameColor;
				aircraftNameText.Scale = aircraftNameScale;
				LayoutManager.DrawText( aircraftNameText, 0, aircraftNameRegion, PointAlignment.MiddleCenter, PointAlignment.TopCenter, aircraftName );

				if( drawPadLock )
				{
					Color padlockColor = new Color( Color.White.R, Color.White.G, Color.White.B);
					// The padlock offsets 13 and 49 are in frame-texture pixels and are mapped to
					// the player region by its size ratio. For example, a region twice the
					// texture's width moves it 27 pixels right.
					float padLockXScale = playerRegion.Width / (float)_frameTexture.Width;
					float padLockYScale = playerRegion.Height / (float)_frameTexture.Height;
					Vector2 padlockPosition = LayoutManager.GetPositionInRegion( playerRegion, PointAlignment.TopLeft );
					padlockPosition.X += 13f * padLockXScale + 1f;
					padlockPosition.Y += 49f * padLockYScale + 1f;
					this.ScreenManager.SpriteBatch.Draw( this._padlockTexture, padlockPosition, null, padlockColor, 0, Vector2.Zero, buyNowScale, SpriteEffects.None, 0 );
				}
			}

			hintText.Color = new Color( Color.White.R, Color.White.G, Color.White.B, TransitionAlpha );
			hintText.Scale = Constants.ControlsFontScale;
			buttonsText.Color = new Color( Color.White.R, Color.White.G, Color.White.B, TransitionAlpha );
			buttonsText.Scale = Constants.ControlsFontScale * Constants.ButtonsToControlsScaleRatio;
			if( MiGMadnessGame.IsNotFullGame )
			{
				Vector2 unlockPosition = LayoutManager.GetPositionInRegion( _footerCenterRegion, PointAlignment.MiddleCenter );
				// The unlock footer shakes vertically by ten times the negative shake offset, so
				// it moves up while the shake runs.
				unlockPosition += new Vector2(0, pressStartOffsetX * 10);
				Color type1TextColor = new Color(Color.White.R,Color.White.G,Color.White.B, TransitionAlpha);
				hintText.Color = type1TextColor;
				buttonsText.Color = type1TextColor;
				hintText.Scale = Constants.ControlsFontScale;
				buttonsText.Scale = Constants.ControlsFontScale * Constants.ButtonsToControlsScaleRatio;
				LayoutManager.DrawControlsTextOptimised( hintText, buttonsText, unlockPosition, PointAlignment.BottomCenter, " Unlock the full game", "(" );
			}

			// The 2D batch is ended before any 3D render, so the sprites are flushed first and the
			// aircraft are drawn after them.
			ScreenManager.SpriteBatch.End();

			for(PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
			{
				Player p = MiGMadnessGame.PlayerManager[player];
				AircraftInMenu aircraft = this._lobbyAircraft[(int)player];
				// Active slots render and update their whole subtree. Inactive slots are not
				// rendered and only update themselves, so their models stay hidden but stay
				// current.
				if(p.Active)
				{
					aircraft.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;
					aircraft.Render();
				}
				else
				{
					aircraft.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.UpdateSelf;
				}
			}
		}
		/// <summary>
		/// Returns the item's top offset at 128 units per index; for example, index 2 gives 256.
		/// </summary>
		private float CalcMenuItemTopOffsetUnscaled(int itemIndex)
		{
			return (float)itemIndex * 128f;
		}
		#endregion
		#region Handle content loading
		/// <summary>
		/// Loads the frame, padlock and arrow textures that Draw uses, then the scene's content.
		/// The scene already holds the skybox and the four aircraft from the constructor.
		/// </summary>
		public override void LoadContent()
		{
			this._padlockTexture = ScreenManager.Content.Load<Texture2D>( "Content/Textures/padlock-corner" );
			this._frameTexture = ScreenManager.Content.Load<Texture2D>( "Content/Textures/lobbyframe" );
			this._arrowUpTexture = ScreenManager.Content.Load<Texture2D>( "Content/Textures/Arrow-Up" );
			this._arrowDownTexture = ScreenManager.Content.Load<Texture2D>( "Content/Textures/Arrow-Down" );

			this.Scene.LoadContent();

			// Forces a full garbage collection right after loading.
			GC.Collect();
		}

		public override void UnloadContent()
		{
		}
		#endregion
	}
}
