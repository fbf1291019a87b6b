/*
 * Runs one match: the constructor builds a scene graph holding the skybox, two cloud layers, one
 * aircraft per active or bot-filled player slot, pooled pickups and hype messages, shared
 * particles and the wave Director, then calls Restart to place everything. Each Update, while the
 * screen is active and no resume countdown runs, ticks timers and the time-bonus payout, sets the
 * co-op leash limits, updates the scene, steers the player who strays furthest back, runs
 * HandleCollisions, then updates messages, camera and threat arrow and tests for game over.
 * Director and aircraft events feed back in: wave events drive bonuses, rescues and extra lives,
 * and dying aircraft scatter pickups and respawn. Pause, reconnect and game-over screens are
 * pushed on top and call back into Resume or Restart.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MiGMadness.GameStateManagement;
using MiGMadness.ParticleSystems;
using MiGMadness.Common.Extensions;
using MiGMadness.Messages;
using MiGMadness.Common;
using MiGMadness.SceneGraph;


#endregion

namespace MiGMadness.Screens {
public class PlayScreen : GameScreen {

    #region Fields

    const float               FONT_SCALE_SCORE_SUBHEADING               = 1.0f;
    const float               FONT_SCALE_SCORE_SUBTEXT                  = 1.0f;

    /// <summary>
    /// Used as the lowest time-bonus payout rate, in points per second, when
    /// PlayDirector_OnWaveDefeated works out _timeBonusScoreIncrementPerSecond.
    /// </summary>
    const float               POINTER_FADE_FULL                         = 200f;
    const float               POINTER_FADE_START                        = 50f;

    /// <summary>
    /// Highest per-frame collisionCounter seen by HandleCollisions. Being static, it is shared by
    /// every PlayScreen instance and is not cleared by Restart.
    /// </summary>
    static int                _topCollisionIterationsCount;                                                
                                    
    /// <summary>
    /// Opacity change rate for the off-screen threat arrow: at 4 per second a full fade from 0 to
    /// 1, or back, takes 0.25 seconds.
    /// </summary>
    const float               ThreatFadePerSecond                       = 4f;

    const int                 StreakMessageHints                        = 3;

                                    
    /// <summary>
    /// Colour the back buffer is cleared to at the start of Draw, before the scene renders.
    /// </summary>
    Color                     _clearColor                               = Color.Black;

    /// <summary>
    /// Written by UpdateThreatIndicator and read by RenderHUD. The angle, in degrees, stays set
    /// while the opacity fades out and becomes null once the opacity reaches 0, and a null angle is
    /// what hides the arrow.
    /// </summary>
    float                     _threatOpacity;
    float?                    _threatAngle                              = null;

    /// <summary>
    /// Screen cell in which the wave-defeated, level and time-bonus banners are centred; taken from
    /// the layout grid in the constructor.
    /// </summary>
    Rectangle                 _messageRegion;
    /// <summary>
    /// Both counts go to GameOverScreen: possible grows on every defeated wave, achieved only when
    /// that wave earned a time bonus. Restart sets both back to 0.
    /// </summary>
    int                       _timeBonusAwardsAchieved;
    int                       _timeBonusAwardsPossible;
    /// <summary>
    /// Total bonus still to pay out across all players. Update drains it at
    /// _timeBonusScoreIncrementPerSecond once _timeBonusDisplayDelayStart has counted down, and
    /// plays a tap each time _timeToNextBonusScoreClick runs out.
    /// </summary>
    int                       _timeBonusScore;
    float                     _timeBonusScoreIncrementPerSecond;
    float                     _timeBonusDisplayDelayStart;
    float                     _timeToNextBonusScoreClick;
    /// <summary>
    /// Seconds until a random powerup may spawn from a dying enemy; Update counts it down to 0 and
    /// only SpawnPowerupPickup refills it.
    /// </summary>
    float                     _timeToNextPowerup;
    /// <summary>
    /// Seconds left to show the per-player wave stats under each aircraft; set when the wave
    /// cooldown begins and counted down in Update.
    /// </summary>
    float                     _timeToShowIntermissionStats;
    /// <summary>
    /// Selects the "Squad rescued" banner instead of "Wave defeated"; set when a co-op player is
    /// revived and cleared on the next wave.
    /// </summary>
    bool                      _showRescuedMessage;

    MessageSystem             _gameMessageSystem;

    /// <summary>
    /// The four HUD panel cells. The per-panel arrays below are cut from each panel in the
    /// constructor and are indexed by HUD panel, which is not always the player slot.
    /// </summary>
    Rectangle[,]              _playerHUDRegions;
    Rectangle[]               _playerHUDScoreRegions                    = new Rectangle[4];
    Rectangle[]               _playerHUDNameRegions                     = new Rectangle[4];
    Rectangle[]               _playerHUDAvatarRegions                   = new Rectangle[4];
    Rectangle[]               _playerHUDLivesRegions                    = new Rectangle[4];
    Rectangle[]               _playerHUDAmmoRegions                     = new Rectangle[4];
    Rectangle[]               _playerHUDInfoRegions                     = new Rectangle[4];
    /// <summary>
    /// Shared text context that RenderAircraftHUD reuses for every aircraft overlay; that method
    /// puts its colour and scale back at the end.
    /// </summary>
    TextContext               _textContext                              = new TextContext();
    string                    lastDebugString                           = string.Empty;

    CloudManager              _cloudManagerBackground;
    CloudManager              _cloudManagerForeground;

    Texture2D                 _scoreBoxTexture;
    Texture2D                 _blankTexture;
    Texture2D                 _overheatedTexture;
    Texture2D                 _powerupBlankTexture;
    Texture2D                 _threatDirection;

    protected Skybox          _skybox;

    ParticleSystemsShared     _particleSystemsShared;

    World                     _world;
    /// <summary>
    /// Hands out powerup types in shuffled order for randomly spawned powerups; ExtraLife is left
    /// out of its list.
    /// </summary>
    ShuffledItemDispenser<PowerupType>
                              _powerupTypeDispenser;
    Director                  _playDirector;
    /// <summary>
    /// Fixed-size pools whose Add returns null when every item is in use; each spawning method
    /// checks for that and skips the item.
    /// </summary>
    PooledSceneItem<PowerupPickup>
                              _powerupPickups;
    PooledSceneItem<RocketPickup>
                              _ammoPickups;
    PooledSceneItem<HealthPickup>
                              _healthPickups;
    PooledSceneItem<HypeMessage>
                              _hypeMessages;

    int                       _scoreLimit;
    /// <summary>
    /// Last countdown second that was announced, so a number is enqueued only when the second
    /// changes; null means nothing has been announced yet.
    /// </summary>
    int?                      _lastTimeMessage                          = null;

    /// <summary>
    /// Wait, in seconds, before the leash steering in Update may turn another aircraft around.
    /// </summary>
    float                     _secondsToNextLeashTurnAround             = 0f;
    int                       _rocketAwardTarget                        = 50;

    /// <summary>
    /// Aircraft for each player slot, indexed by (int)PlayerIndex; a slot with neither a player nor
    /// a bot stays null.
    /// </summary>
    protected AircraftInGame[]
                              _playerAircraft                           = new AircraftInGame[4];
    /// <summary>
    /// Bonus still owed to each player slot from the last defeated wave; Update drains it and the
    /// intermission stats display it.
    /// </summary>
    int[]                     _playerBonusScore                         = new int[4];
    

    #endregion

    #region Properties


    /// <summary>
    /// A random number generator
    /// </summary>
    Random random = new Random();

    public int ScoreLimit
    {
      get
      {
        return _scoreLimit;
      }

      set
      {
        _scoreLimit = value;
      }

    }

    /// <summary>
    /// Root scene node. Every visual object and the Director hang off it, and Update, Draw,
    /// LoadContent and Shutdown reach them all through it.
    /// </summary>
    public SceneItem Scene;

    /// <summary>
    /// Resets the end-of-game fields; both the constructor and Restart call it.
    /// </summary>
    private void InitEndGame()
    {
      _scoreLimit = 0;
      _lastTimeMessage = null;
      _secondsToNextLeashTurnAround = 0f;
    }




  #endregion

    #region Initialization

    /// <summary>
    /// Constructor.
    /// </summary>
    public PlayScreen()
    {
      

      // InitEndGame touches only fields, so it can run before _world and the Director exist.
      InitEndGame();

      _powerupTypeDispenser = new ShuffledItemDispenser<PowerupType>();
      // The settings list is copied into a new List, so removing ExtraLife leaves
      // MiGMadnessGame.Settings alone. ExtraLife pickups then reach the field only through
      // SpawnExtraLifePickup, which PlayDirector_OnBeginWaveCooldown calls in single player.
      var allowedPowerupTypes = new List<PowerupType>(MiGMadnessGame.Settings.AllowedPowerupTypes);
      // no point in applying "extra life" power-up unless in Coop or Single player, so...
      allowedPowerupTypes.Remove(PowerupType.ExtraLife);
      // init with allowed powerup types
      _powerupTypeDispenser.Init(allowedPowerupTypes);

      _world = new World();
      // The World is reset before any aircraft is built with it or registered in it.
      _world.Reset();

      MiGMadnessGame.PlayerManager.ResetAllPlayers();
      _rocketAwardTarget = (int)(Constants.RocketAwardTarget / _world.ModifierRocketAwardTarget);

      // setup objects and attach to outer world scene
      Scene = new SceneItem();

      // The skybox starts at the depth of the aircraft plane; Draw moves it onto the camera
      // position every frame.
      _skybox = new Skybox(new Vector3(0, 0, Constants.AircraftPositionCentreZ));
      Scene.Add(_skybox);

      // Starts the day-night cycle from 0.5. Pause and PromptReconnectController stop it, and
      // ResumeGameplay and Restart start it again.
      MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleRestart(0.5f);

      // The background layer gets half of MaxClouds; the foreground layer added later gets the
      // other half.
      _cloudManagerBackground = new CloudManager(CloudManagerType.Background, Convert.ToInt32(Constants.MaxClouds / 2));
      Scene.Add(_cloudManagerBackground);
      // Messages are laid out over the entire viewport.
      _gameMessageSystem = new MessageSystem("Heading2", "Title2");
      _gameMessageSystem.Viewport = MiGMadnessGame.EntireViewport;

      // add user's in-game aircraft to scene
      for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
      {
        // Each slot gets an aircraft piloted by HumanPilot when its player is active, or, when
        // bots are enabled, one piloted by HumanPilotFake; both kinds are wired to the same dies,
        // dying and powerup-eject handlers and registered with _world.
        Player player = MiGMadnessGame.PlayerManager[playerIndex];
        if (player.Active)
        {
          AircraftInGame aircraft = new AircraftInGame(
                  _world,
                  player.Vehicle,
                  new Vector3(0, 0, Constants.AircraftPositionCentreZ),
                  player.PlayerIndex,
                  MiGMadnessGame.Settings.BulletsPerAircraftPlayer,
                  1f,
                  Constants.RocketCap);
          aircraft.RenderStyle = RenderStyle.DayNightCycle;
          aircraft.ShootSystem.ProjectileDamageScale = 1f;
          aircraft.ShootSecondarySystem.ProjectileDamageScale = 1f;

          _playerAircraft[(int)playerIndex] = aircraft;
          Scene.Add(aircraft);
          // Names take the form vehicle plus "-P" and the 1-based slot number, for example "-P1"
          // for PlayerIndex.One; bots use "-F" instead.
          aircraft.Name = player.Vehicle.ToString() + "-P" + ((int)player.PlayerIndex + 1).ToString();
          aircraft.Pilot = new HumanPilot(player.PlayerIndex);
          aircraft.Desaturation = 0f;
          aircraft.OnSceneItemDies += new SceneItemDiesEventDelegate(PlayerAircraft_SceneItemDies);
          aircraft.OnSceneItemDying += new SceneItemDyingEventDelegate(PlayerAircraft_OnSceneItemDying);
          aircraft.OnAircraftEjectsPowerup += new AircraftEjectsPowerupEventDelegate(PlayerAircraft_EjectsPowerup);
          aircraft.IsAffectedByGravity = false;
          _world.RegisterEntity(aircraft);
        }
        else
        {
          // create fake player
          if (MiGMadnessGame.Settings.BotsPlayersEnabled)
          {
            // The bot's slot is marked active, so from here on it is drawn in the HUD and counted
            // in the game-over test like a human player.
            player.Active = true;
            AircraftInGame aircraft = new AircraftInGame(
                    _world,
                    player.Vehicle,
                    new Vector3(0, 0, Constants.AircraftPositionCentreZ),
                    player.PlayerIndex,
                    MiGMadnessGame.Settings.BulletsPerAircraftPlayer,
                    1f,
                    Constants.RocketCap);
            aircraft.RenderStyle = RenderStyle.DayNightCycle;
            aircraft.ShootSystem.ProjectileDamageScale = 1f;
            aircraft.ShootSecondarySystem.ProjectileDamageScale = 1f;

            _playerAircraft[(int)playerIndex] = aircraft;
            Scene.Add(aircraft);
            aircraft.Name = player.Vehicle.ToString() + "-F" + ((int)player.PlayerIndex + 1).ToString();
            aircraft.Pilot = new HumanPilotFake(player.PlayerIndex);
            aircraft.Desaturation = 0f;
            aircraft.OnSceneItemDies += new SceneItemDiesEventDelegate(PlayerAircraft_SceneItemDies);
            aircraft.OnSceneItemDying += new SceneItemDyingEventDelegate(PlayerAircraft_OnSceneItemDying);
            aircraft.OnAircraftEjectsPowerup += new AircraftEjectsPowerupEventDelegate(PlayerAircraft_EjectsPowerup);
            aircraft.IsAffectedByGravity = false;
            _world.RegisterEntity(aircraft);
          }
        }
      }



      // create pickups
      _ammoPickups = new PooledSceneItem<RocketPickup>();
      // Ammo and health pools each hold half of EnemyAircraftMax (integer division, so 21 gives
      // 10); the powerup pool holds 5.
      _ammoPickups.Init(MiGMadnessGame.Settings.EnemyAircraftMax / 2);
      Scene.Add(_ammoPickups);

      _healthPickups = new PooledSceneItem<HealthPickup>();
      _healthPickups.Init(MiGMadnessGame.Settings.EnemyAircraftMax / 2);
      Scene.Add(_healthPickups);

      _powerupPickups = new PooledSceneItem<PowerupPickup>();
      _powerupPickups.Init(5);
      Scene.Add(_powerupPickups);

      // create shared particle systems
      _particleSystemsShared = new ParticleSystemsShared();
      Scene.Add(_particleSystemsShared);

      // create ai director
      _playDirector = new Director(
        _world,
        MiGMadnessGame.PlayerManager.EnemyTeam
        );
      // Director events drive the wave flow: dying enemies scatter pickups, a defeated wave starts
      // the time bonus, the cooldown handles rescues and extra lives, and the next-wave events
      // clear the rescue flag, HUD messages and wave scores.
      _playDirector.OnSceneItemDying += new SceneItemDyingEventDelegate(PlayDirector_EnemyAircraftDying);
      _playDirector.OnNextWave += new DirectorNextWaveEventDelegate(PlayDirector_OnNextWave);
      _playDirector.OnNextWaveStart += new DirectorNextWaveEventDelegate(PlayDirector_OnNextWaveStart);
      _playDirector.OnBeginWaveCooldown += new DirectorBeginWaveCooldownEventDelegate(PlayDirector_OnBeginWaveCooldown);
      _playDirector.OnWaveDefeated += new DirectorWaveDefeatedEventDelegate(PlayDirector_OnWaveDefeated);
      // OnResumeComplete leads to ResumeGameplay, which restarts the day-night cycle and aircraft
      // sounds.
      this.OnResumeComplete += new EventHandler<EventArgs>(PlayScreen_OnResumeComplete);
      Scene.Add(_playDirector);
      _playDirector.Reset();

      // create cloud manager
      _cloudManagerForeground = new CloudManager(CloudManagerType.Foreground, Convert.ToInt32(Constants.MaxClouds / 2));
      Scene.Add(_cloudManagerForeground);
      
      // create messages
      _hypeMessages = new PooledSceneItem<HypeMessage>();
      _hypeMessages.Init(4);
      Scene.Add(_hypeMessages);


      _skybox.Radius = 15f;
      _skybox.Name = "Skybox";

      // Background clouds sit between depth 30 and 40 and foreground clouds between 1 and 10. Both
      // layers centre on _world.HumanAircraft, so this runs after the aircraft loop above.
      InitCloudManager(_cloudManagerBackground, 30, 40);
      InitCloudManager(_cloudManagerForeground, 1, 10);

      LayoutManager layoutManager = LayoutManager.Instance;
      
      // Splits the viewport into cells sized by the two lists: cell [0, 0] becomes the strip for
      // the four HUD panels and cell [0, 1] the banner region.
      Rectangle[,] regionsAreaSet = layoutManager.GetCellRectangles(new string[] { "*" },
                                                                    new string[] { "0.125", "*", "0.1", "*", "0.1" },
                                                                    true);

      _messageRegion = regionsAreaSet[0, 1];

      // The HUD strip is split into four equal panels, and _playerHUDRegions[i, 0] is panel i.
      _playerHUDRegions = LayoutManager.Instance.GetCellRectangles(new string[] { "*", "*", "*", "*" }, new string[] { "*" }, regionsAreaSet[0, 0]);
      // setup the regions of each HUD playing panel
      for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
      {
        int playerIndexInt = (int)playerIndex;
        Rectangle hudPanelRegion = _playerHUDRegions[playerIndexInt, 0];

        // Each panel becomes a 2 by 3 grid: [0,0] name, [0,1] score, [1,1] avatar (the powerup
        // icon), [0,2] lives and [1,2] ammo. The info region is the union of the lives and ammo
        // cells and holds the co-op rescue notice.
        Rectangle[,] hudAreaSubSet = LayoutManager.Instance.GetCellRectangles(new string[] { "*", "0.33" },
                                                                              new string[] { "0.1", "*", "0.33" },
                                                                              hudPanelRegion);
        _playerHUDNameRegions[playerIndexInt] = hudAreaSubSet[0, 0];
        _playerHUDScoreRegions[playerIndexInt] = hudAreaSubSet[0, 1];
        _playerHUDAvatarRegions[playerIndexInt] = hudAreaSubSet[1, 1];
        _playerHUDLivesRegions[playerIndexInt] = hudAreaSubSet[0, 2];
        _playerHUDAmmoRegions[playerIndexInt] = hudAreaSubSet[1, 2];
        _playerHUDInfoRegions[playerIndexInt] = Rectangle.Union(_playerHUDLivesRegions[playerIndexInt],
                                                                _playerHUDAmmoRegions[playerIndexInt]);
      }


      // Restart comes last because it resets and positions everything built above: world,
      // Director, pools, message system and the registered aircraft.
      Restart();
    }

    private void PlayScreen_OnResumeComplete(object sender, EventArgs e)
    {
      ResumeGameplay();
    }

    /// <summary>
    /// Stores the Director's current countdown second so the warmup countdown in Update does not
    /// announce it again, ends any resume countdown, and restarts the day-night cycle and aircraft
    /// sounds that Pause or PromptReconnectController stopped.
    /// </summary>
    private void ResumeGameplay()
    {
      _lastTimeMessage = _playDirector.CountdownSecond;
      TimeToResumeCountdown = TimeSpan.Zero;
      MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleStart();
      ResumeSounds();
    }

    /// <summary>
    /// Every defeated wave counts as a possible award. When WaveTime is positive there is no time
    /// bonus, and the pending payout and each active player's owed bonus are zeroed.
    /// </summary>
    private void PlayDirector_OnWaveDefeated(object sender, DirectorEventArgs e)
    {
      _timeBonusAwardsPossible++;
      MiGMadnessGame.AudioManager.PlayCue(SoundCues.Message);
      if (e.WaveTime > 0)
      {
        _timeBonusScore = 0;
        _timeToNextBonusScoreClick = 0;
        _timeBonusDisplayDelayStart = 0;
        for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
        {
          int playerIndexInt = (int)playerIndex;
          Player player = MiGMadnessGame.PlayerManager[playerIndex];
          if (player != null)
            if (player.Active)
              _playerBonusScore[playerIndexInt] = 0;
        }
      }
      else
      {
        // Otherwise each active player is owed the larger of 100 and their wave score: wave scores
        // of 40 and 350 give 100 + 350 = 450 in _timeBonusScore, paid out after a 0.5 second
        // delay.
        _timeBonusScore = 0;
        int waveAircraftCount = e.WaveAircraftCount;
        for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
        {
          int playerIndexInt = (int)playerIndex;
          Player player = MiGMadnessGame.PlayerManager[playerIndex];
          if (player.Active)
          {
            int waveScore = Math.Max(100, player.Stats.WaveScore);
            _playerBonusScore[playerIndexInt] = waveScore;
            _timeBonusScore += waveScore;
          }
        }
        _timeBonusAwardsAchieved++;
        _timeBonusDisplayDelayStart = 0.5f;
        // The rate spreads the total over the cooldown minus the delay but never falls below 200
        // per second. With 450 and a 5.5 second cooldown, 450 / 5 = 90, so 200 is used and the
        // payout ends in about 2.25 seconds.
        _timeBonusScoreIncrementPerSecond = Math.Max(POINTER_FADE_FULL, _timeBonusScore / (MiGMadnessGame.Settings.WaveCooldownSeconds - _timeBonusDisplayDelayStart));
        _timeToNextBonusScoreClick = 0;
      }
    }

    /// <summary>
    /// Starts the intermission stats timer, then in co-op revives players who ran out of lives, or
    /// in single player may drop an extra-life pickup.
    /// </summary>
    private void PlayDirector_OnBeginWaveCooldown(object sender, DirectorEventArgs e)
    {
      _timeToShowIntermissionStats = MiGMadnessGame.Settings.WaveIntermissionStatsSeconds;
      if (MiGMadnessGame.PlayerManager.IsCoop)
      {
        Vector3 restockSpot;
        // The revival point falls back from the living players' centre to all players' centre,
        // then the living enemies' centre, then (-200, 0) at the aircraft plane depth.
        if (_world.CenterOfPlayersAlive != null) restockSpot = _world.CenterOfPlayersAlive.Value;
        else if (_world.CenterOfPlayers != null) restockSpot = _world.CenterOfPlayers.Value;
        else if (_world.CenterOfEnemyAlive != null) restockSpot = _world.CenterOfEnemyAlive.Value;
        else restockSpot = new Vector3(-200, 0, Constants.AircraftPositionCentreZ);
        float respawnHeading = 0f;
        for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
        {
          int playerIndexInt = (int)playerIndex;
          Player player = MiGMadnessGame.PlayerManager[playerIndex];
          AircraftInGame aircraft = GetAircraftForPlayer(player, true);
          // player.Active is tested first, so the null returned for an inactive slot is never
          // dereferenced. Only dead players with no lives are revived, each with exactly one life.
          if (player.Active && !aircraft.IsAlive && player.OutOfLives)
          {
            _showRescuedMessage = true;
            player.Lives = 1;
            player.HUDMessage = "Rescued!";
            float x = 0;
            float y = 0;
            float z = 0;
            // Offsets per slot keep revived aircraft apart: slot 0 gets (30, -30), slot 1 (20,
            // -20), slot 2 (10, -10) and slot 3 (0, 0), all added to the revival point.
            x = (float)Math.Abs(playerIndexInt - 3) * 10;
            y = (playerIndexInt-3) * 10;
            z = 0;
            Vector3 respawnPosition = new Vector3( x, y, z );
            respawnPosition += restockSpot;
            RespawnPlayerAircraft(aircraft, respawnPosition, respawnHeading, false, true, true);
          }
        }
      }
      else
      {
        // In single player, when the Director allows an extra life for this wave and the World
        // suggests a position, an ExtraLife pickup is dropped near it.
        if (MiGMadnessGame.PlayerManager.IsSinglePlayer && _playDirector.CanAwardExtraLife(e.Wave))
        {
          var spawnPosition = _world.SuggestedPowerupPosition;
          if (spawnPosition != null)
          {
            Vector2 randVector = RandomHelper.GetRandomVector2();
            if (randVector != Vector2.Zero)
            {
              randVector *= 30f;
              // The jitter is the random vector times 30. The Z part of the sum does not matter,
              // because DeployPowerupPickup places every pickup at the aircraft plane depth.
              spawnPosition = spawnPosition.Value + new Vector3(randVector, spawnPosition.Value.Z);
            }

            SpawnExtraLifePickup(spawnPosition.Value);
          }
        }
      }
    }

    private void PlayDirector_OnNextWave(object sender, DirectorEventArgs e)
    {
      _showRescuedMessage = false;
    }

    /// <summary>
    /// Clears every player's HUD message and wave score as the new wave starts; the intermission
    /// stats read those wave scores until then.
    /// </summary>
    private void PlayDirector_OnNextWaveStart(object sender, DirectorEventArgs e)
    {
      MiGMadnessGame.PlayerManager.ResetAllPlayersHUDMessages();
      MiGMadnessGame.PlayerManager.ResetAllPlayersWaveScores();
    }

    /// <summary>
    /// The shorter overloads leave the hint and hint control null.
    /// </summary>
    private void AddHypeMessage(Vector3 position, AircraftInGame target, string message)
    {
      AddHypeMessage(position, target, message, null, null);
    }

    private void AddHypeMessage(Vector3 position, AircraftInGame target, string message, string hint)
    {
      AddHypeMessage(position, target, message, hint, null);
    }

    private void AddHypeMessage(Vector3 position, AircraftInGame target, string message, string hint, string hintControl)
    {
      // Takes a message from the pool of 4. When all are in use the message is dropped; otherwise
      // it is placed, rotated -90 degrees about Y like the pickups, scaled 3x and given full life.
      HypeMessage hypeMessage = _hypeMessages.Add();
      if (hypeMessage != null)
      {
        hypeMessage.Message = message;
        hypeMessage.Hint = hint;
        hypeMessage.HintControl = hintControl;
        hypeMessage.Target = target;
        hypeMessage.Velocity = Vector3.Zero;
        hypeMessage.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;
        hypeMessage.Position = new Vector3(position.X, position.Y, position.Z);
        hypeMessage.InitialCenter = new Vector3(0, 0, 0);
        hypeMessage.InitialRotation = new Vector3(0, -MathHelperExtended.RadiansFor90Degrees, 0);
        hypeMessage.RotationalCenter = new Vector3(0, 0, 0);
        hypeMessage.Rotation = new Vector3(0, 0, 0);
        hypeMessage.Life = 1f;
        Vector3 scale = Vector3.One * 3;
        hypeMessage.Scale = scale;
        hypeMessage.OrientationMatrix = hypeMessage.CalcOrientationMatrix();
        hypeMessage.UpdateMatricesAndBoundingParts();
      }
    }

    /// <summary>
    /// Scatters what a dying aircraft carried: its active powerup, a random few health pickups and
    /// one rocket pickup per secondary ammo round. Each pickup is thrown in a random direction in
    /// the XY plane at a random speed and spins either way at a random rate.
    /// </summary>
    private void SpawnAircraftPickups(AircraftInGame aircraft)
    {
      if (aircraft.ActivePowerup != null)
      {
        float powerUpMoveVector = RandomHelper.GetRandomFloat(14, 25);
        Vector3 powerupRandomMoveBase = RandomHelper.GetRandomVector3(-Vector3.One, Vector3.One, true);
        // Z is zeroed before normalising so the throw stays in the aircraft plane.
        powerupRandomMoveBase.Z = 0;
        powerupRandomMoveBase.Normalize();
        Vector3 powerupMovement = powerupRandomMoveBase * powerUpMoveVector;

        // The dropped powerup keeps the unused share of its life: with PowerupPosition at 0.3, the
        // pickup activates with 0.7.
        DeployPowerupPickup(aircraft.Position, aircraft.ActivePowerup.Value, powerupMovement, 1f - aircraft.PowerupPosition);
      }

      // The count of health pickups comes from GetRandomInt(0, 3); each one is worth 1/16 of a
      // full life.
      int count = RandomHelper.GetRandomInt(0, 3);
      for (int pickupIndex = 1; pickupIndex <= count; pickupIndex++)
      {
        float angle = RandomHelper.GetRandomFloat(0, 359);
        float rotationVelocity = RandomHelper.GetNegate() * RandomHelper.GetRandomFloat(Constants.PickupMinStartRotationSpeedPerSecond, Constants.PickupMaxStartRotationSpeedPerSecond);
        float moveVector = RandomHelper.GetRandomFloat(14, 25);
        // random move throw
        Vector3 randomMoveBase = RandomHelper.GetRandomVector3(-Vector3.One, Vector3.One, true);
        randomMoveBase.Z = 0;
        randomMoveBase.Normalize();
        Vector3 movement = randomMoveBase * moveVector;

        HealthPickup healthPickup = _healthPickups.Add();
        if (healthPickup == null)
        {
          // A full pool ends the loop, so the rest of the health pickups are not created.
          break;
        }
        healthPickup.Angle = angle;
        healthPickup.RotationVelocity = rotationVelocity;
        healthPickup.Velocity = movement;
        healthPickup.Value = (1f/16f);
        healthPickup.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;
        healthPickup.Position = new Vector3(aircraft.Position.X, aircraft.Position.Y, Constants.AircraftPositionCentreZ);
        healthPickup.InitialCenter = new Vector3(0, 0, 0);
        healthPickup.InitialRotation = new Vector3(0, -MathHelperExtended.RadiansFor90Degrees, 0);
        healthPickup.RotationalCenter = new Vector3(0, 0, 0);
        healthPickup.Rotation = new Vector3(0, 0, 0);
        // Pooled items keep their bounding parts between uses, so they are built only the first
        // time an item comes out of the pool.
        if (healthPickup.BoundingParts == null)
        {
          healthPickup.InitSimpleBoundingParts();
        }
        healthPickup.Life = 1f;
        Vector3 scale = Vector3.One * 3;
        healthPickup.Scale = scale;
        healthPickup.OrientationMatrix = healthPickup.CalcOrientationMatrix();
        healthPickup.UpdateMatricesAndBoundingParts();
      }
      if (aircraft.SecondaryAmmo > 0)
      {
        // One pickup of value 1 per round of secondary ammo, so whoever collects them regains the
        // rounds one at a time; a full pool ends the loop early.
        for (int ammoIndex = 0; ammoIndex < aircraft.SecondaryAmmo; ammoIndex++)
        {
          float angle = RandomHelper.GetRandomFloat(0, 359);
          float rotationVelocity = RandomHelper.GetNegate() * RandomHelper.GetRandomFloat(Constants.PickupMinStartRotationSpeedPerSecond, Constants.PickupMaxStartRotationSpeedPerSecond);
          float moveVector = RandomHelper.GetRandomFloat(Constants.PickupMinStartSpeedPerSecond, Constants.PickupMaxStartSpeedPerSecond);
          // random move throw
          Vector3 randomMoveBase = RandomHelper.GetRandomVector3(-Vector3.One, Vector3.One, true);
          randomMoveBase.Z = 0;
          randomMoveBase.Normalize();
          Vector3 movement = randomMoveBase * moveVector;

          RocketPickup secondaryAmmoPickup = _ammoPickups.Add();
          if (secondaryAmmoPickup == null)
          {
            break;
          }
          secondaryAmmoPickup.Angle = angle;
          secondaryAmmoPickup.RotationVelocity = rotationVelocity;
          secondaryAmmoPickup.Velocity = movement;
          secondaryAmmoPickup.Value = 1;
          secondaryAmmoPickup.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;
          secondaryAmmoPickup.Position = new Vector3(aircraft.Position.X, aircraft.Position.Y, Constants.AircraftPositionCentreZ);
          secondaryAmmoPickup.InitialCenter = new Vector3(0, 0, 0);
          secondaryAmmoPickup.InitialRotation = new Vector3(0, -MathHelperExtended.RadiansFor90Degrees, 0);
          secondaryAmmoPickup.RotationalCenter = new Vector3(0, 0, 0);
          secondaryAmmoPickup.Rotation = new Vector3(0, 0, 0);
          if (secondaryAmmoPickup.BoundingParts == null)
          {
            secondaryAmmoPickup.InitSimpleBoundingParts();
          }
          secondaryAmmoPickup.Life = 1f;
          Vector3 scale = Vector3.One * 3;
          secondaryAmmoPickup.Scale = scale;
          secondaryAmmoPickup.OrientationMatrix = secondaryAmmoPickup.CalcOrientationMatrix();
          secondaryAmmoPickup.UpdateMatricesAndBoundingParts();
        }
      }
    }

    private void SpawnEjectedPowerupPickup(AircraftInGame aircraft, PowerupType powerupType, float lifeOnActivation)
    {
      // Launches the powerup backwards along the reverse of the aircraft's velocity: it appears 9
      // units (12 × 0.75) behind the aircraft at the aircraft plane depth, with a velocity of
      // length 100 (20 × 5).
      Vector3 powerupRandomMoveBase = - aircraft.Velocity;
      powerupRandomMoveBase.Normalize();
      Vector3 launchPosition = aircraft.Position;
      launchPosition.Z = Constants.AircraftPositionCentreZ;
      launchPosition += powerupRandomMoveBase * 12f * 0.75f;
      Vector3 launchVelocity = powerupRandomMoveBase * 20f * 5f;

      DeployPowerupPickup(launchPosition, powerupType, launchVelocity, lifeOnActivation);
    }
    
    /// <summary>
    /// Spawns the powerup
    /// </summary>
    /// <param name="position"></param>
    private void SpawnPowerupPickup(Vector3 position)
    {
      // The type comes from the shuffled dispenser.
      PowerupType powerupType = _powerupTypeDispenser.Next();

      DeployPowerupPickup(position, powerupType);

      // The wait is divided by the number of active players: a 20 second setting with 2 players
      // gives 10 seconds. It is set even when the pool was full and nothing spawned.
      _timeToNextPowerup = MiGMadnessGame.Settings.TimeBetweenPowerups / MiGMadnessGame.PlayerManager.PlayersActiveCount;
    }

    /// <summary>
    /// Spawns the extra life powerup
    /// </summary>
    /// <param name="position"></param>
    private void SpawnExtraLifePickup(Vector3 position)
    {
      // ExtraLife bypasses the dispenser, which never hands it out.
      DeployPowerupPickup(position, PowerupType.ExtraLife);
    }

    /// <summary>
    /// Deploys the powerup pickup
    /// </summary>
    /// <param name="position"></param>
    private void DeployPowerupPickup(Vector3 position, PowerupType powerupType)
    {
      DeployPowerupPickup(position, powerupType, Vector3.Zero, 1f);
    }

    /// <summary>
    /// Z velocity is dropped so pickups drift only in the plane, and the pickup is placed at the
    /// aircraft plane depth whatever Z the caller passed. A random angle from 0 to 359 and a spin
    /// of random sign are applied.
    /// </summary>
    private void DeployPowerupPickup(Vector3 position, PowerupType powerupType, Vector3 velocity, float lifeOnActivation)
    {
      velocity.Z = 0;
      float angle = RandomHelper.GetRandomFloat(0, 359);
      float rotationVelocity = RandomHelper.GetNegate() * RandomHelper.GetRandomFloat(Constants.PickupMinStartRotationSpeedPerSecond, Constants.PickupMaxStartRotationSpeedPerSecond);

      // When the pool is full nothing is placed and no spawn sound plays.
      PowerupPickup pickup = _powerupPickups.Add();
      // didn't add successfully, too many.
      if (pickup != null)
      {
        pickup.Value = powerupType;
        pickup.Angle = angle;
        pickup.RotationVelocity = rotationVelocity;
        pickup.Velocity = velocity;
        pickup.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;
        pickup.Position = new Vector3(position.X, position.Y, Constants.AircraftPositionCentreZ);
        pickup.InitialCenter = new Vector3(0, 0, 0);
        pickup.InitialRotation = new Vector3(0, -MathHelperExtended.RadiansFor90Degrees, 0);
        pickup.RotationalCenter = new Vector3(0, 0, 0);
        pickup.Rotation = new Vector3(0, 0, 0);
        pickup.LifeOnActivation = lifeOnActivation;
        if (pickup.BoundingParts == null)
        {
          pickup.InitSimpleBoundingParts();
        }
        pickup.Life = 1f;
        Vector3 scale = Vector3.One * 3;
        pickup.Scale = scale;
        pickup.OrientationMatrix = pickup.CalcOrientationMatrix();
        pickup.UpdateMatricesAndBoundingParts();
        MiGMadnessGame.AudioManager.PlayCue(SoundCues.PowerupSpawn);
      }
    }

    private void PlayDirector_EnemyAircraftDying(object sender, SceneItemEventArgs e)
    {
      // Every dying enemy scatters its own pickups. A random powerup is added only once
      // _timeToNextPowerup has run out and the World suggests a position, jittered by a random
      // vector times 30.
      AircraftInGame aircraft = e.SceneItem as AircraftInGame;

      SpawnAircraftPickups(aircraft);

      if (_timeToNextPowerup <= 0)
      {
        var spawnPosition = _world.SuggestedPowerupPosition;
        if (spawnPosition != null)
        {
          Vector2 randVector = RandomHelper.GetRandomVector2();
          if (randVector != Vector2.Zero)
          {
            randVector *= 30f;
            spawnPosition = spawnPosition.Value + new Vector3(randVector, spawnPosition.Value.Z);
          }

          SpawnPowerupPickup(spawnPosition.Value);
        }
      }
    }

    /// <summary>
    /// Sets the depth band the clouds use, centres them on every human aircraft in _world, and
    /// restocks the clouds.
    /// </summary>
    private void InitCloudManager(CloudManager cloudManager, float zPositionMin, float zPositionMax)
    {
      cloudManager.ZPositionMin = zPositionMin;
      cloudManager.ZPositionMax = zPositionMax;

      for (int aircraftIndex = 0; aircraftIndex < _world.HumanAircraft.Count; aircraftIndex++)
      {
        SceneItem aircraft = _world.HumanAircraft[aircraftIndex] as SceneItem;
        cloudManager.CentreAround.Add(aircraft);
      }
      cloudManager.RestockClouds(true);
    }

    #endregion

    #region External Events

    /// <summary>
    /// Event fires whenever the game is paused
    /// </summary>
    /// <param name="pausePlayer"></param>
    private void Pause(PlayerIndex? pausePlayer)
    {
      // Stops the day-night cycle and aircraft sounds before pushing the pause menu; resuming goes
      // through Resume, and quitting shuts the Director down.
      PauseMenuScreen pauseMenuScreen = new PauseMenuScreen(pausePlayer, true);
      pauseMenuScreen.OnResume += new EventHandler<EventArgs>(PauseScreen_Resume);
      pauseMenuScreen.OnQuitting += new EventHandler<EventArgs>(PauseScreen_OnQuitting);
      MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleStop();
      PauseSounds();
      ScreenManager.AddScreen(pauseMenuScreen);
    }

    private void Resume()
    {
      _gameMessageSystem.Clear();
      // When the next wave is more than a second away and the last announced countdown second is
      // unset or above 1, play resumes at once. Otherwise a 3 second resume countdown runs, shown
      // by Update, and play resumes through OnResumeComplete.
      if (_playDirector.SecondsToNextWave > 1 && (_lastTimeMessage == null || _lastTimeMessage > 1))
      {
        ResumeGameplay();
      }
      else
      {
        // Clearing the last announced second lets the first number of the resume countdown be
        // enqueued.
        _lastTimeMessage = null;
        TimeToResumeCountdown = TimeSpan.FromSeconds(3);
      }
    }

    /// <summary>
    /// Event fires whenever the game is restarted keyboard/joystick button is pressed
    /// </summary>
    private void Restart()
    {
      // Puts the match back to its start: world and Director reset, all pickups recycled, every
      // bonus, intermission and powerup timer zeroed, players reset and messages cleared. It then
      // restarts the action music, reinitialises the camera, places the human aircraft and
      // restarts the day-night cycle.
      InitEndGame();
      _lastTimeMessage = null;
      TimeToResumeCountdown = TimeSpan.Zero;
      _secondsToNextLeashTurnAround = 0;
      _world.Reset();
      _playDirector.Reset();
      _ammoPickups.RecycleAll();
      _healthPickups.RecycleAll();
      _powerupPickups.RecycleAll();
      _timeBonusScore = 0;
      _timeBonusAwardsAchieved = 0;
      _timeBonusAwardsPossible = 0;
      _timeBonusDisplayDelayStart = 0;
      _timeBonusScoreIncrementPerSecond = 0;
      _timeToNextBonusScoreClick = 0;
      _timeToShowIntermissionStats = 0f;
      _showRescuedMessage = false;
      _timeToNextPowerup = 0;
      MiGMadnessGame.PlayerManager.ResetAllPlayers();
      _gameMessageSystem.Clear();

      // Start game music
      MiGMadnessGame.MusicManager.PlayFromBeginning(MusicThemeCues.Action, AudioStopOptions.AsAuthored);

      InitCamera();

      List<AircraftInGame> playerAircraft = new List<AircraftInGame>();
      for (int aircraftIndex = 0; aircraftIndex < _world.HumanAircraft.Count; aircraftIndex++)
      {
        // Entries of HumanAircraft that are not AircraftInGame are skipped.
        AircraftInGame aircraft = _world.HumanAircraft[aircraftIndex] as AircraftInGame;
        if (aircraft != null)
        {
          playerAircraft.Add(aircraft);
        }
      }

      // Aircraft line up on a diagonal around (-200, 0) at the aircraft plane depth: list entry 0
      // gets offset (30, -30), entry 1 (20, -20), entry 2 (10, -10) and entry 3 (0, 0), each
      // facing heading 0.
      Vector3 restockSpot = new Vector3(-200, 0, Constants.AircraftPositionCentreZ);
      for (int i = 0; i < playerAircraft.Count; i++)
      {
        AircraftInGame aircraft = playerAircraft[i];
        float x = 0;
        float y = 0;
        float z = 0;
        x = (float)Math.Abs(i - 3) * 10;
        y = (i - 3) * 10;
        z = 0;
        Vector3 respawnPosition = new Vector3(x, y, z);
        respawnPosition += restockSpot;
        aircraft.Respawn(respawnPosition, 0, true, true, true);
      }

      MiGMadnessGame.PlayerManager.Camera.SetView(new Vector3(0, 0, Constants.AircraftPositionCentreZ));
      MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleStart();
    }

    private void RespawnPlayerAircraft(AircraftInGame aircraft, bool clearParticles, bool resetSecondaryAmmo, bool enableInvulnerability)
    {
      // Moves the aircraft 70 to 150 units straight away from the living enemies' centre, or in a
      // random planar direction when no enemy is alive, and sets its heading from the direction
      // toward that centre. With enemies 100 units along +X and a distance of 100, the aircraft
      // reappears 100 units along -X from where it died.
      Vector3 respawnOriginalPosition = aircraft.WorldPosition;
      Vector3 respawnDirectionBase;
      if (_world.CenterOfEnemyAlive != null)
      {
        respawnDirectionBase = _world.CenterOfEnemyAlive.Value - respawnOriginalPosition;
      }
      else
      {
        respawnDirectionBase = RandomHelper.GetRandomVector3(-Vector3.One, Vector3.One, true);
      }
      respawnDirectionBase.Z = 0;
      respawnDirectionBase.Normalize();
      float respawnDistance = RandomHelper.GetRandomFloat(70, 150);
      Vector3 respawnNewPosition = respawnOriginalPosition - respawnDirectionBase * respawnDistance;
      float respawnHeading = MathHelperExtended.DegreesFromVector(respawnDirectionBase);
      aircraft.Respawn(respawnNewPosition, respawnHeading, clearParticles, resetSecondaryAmmo, enableInvulnerability);
    }

    private void RespawnPlayerAircraft(AircraftInGame aircraft, Vector3 respawnPosition, float respawnHeading, bool clearParticles, bool resetSecondaryAmmo, bool enableInvulnerability)
    {
      aircraft.Respawn(respawnPosition, respawnHeading, clearParticles, resetSecondaryAmmo, enableInvulnerability);
    }

    private void PlayScreen_Restart(object sender, EventArgs e)
    {
      Restart();
    }

    #endregion External Events
    #region Property methods

    public World World
    {
      get
      {
        return _world;
      }
    }

    #endregion

    #region Virtual methods

    /// <summary>
    /// Initialise the game's camera
    /// </summary>
    public void InitCamera()
    {
      // 45 degree field of view, aspect ratio of the whole viewport, near plane 1 and far plane
      // 1000; the camera spring stiffness, damping and mass come from the World.
      float angle = MathHelper.PiOver4;
      float aspect = MiGMadnessGame.EntireViewport.AspectRatio;
      float near = 1.0f;
      float far = 1000.0f;
      MiGMadnessGame.PlayerManager.SetCameraPositionPhysics(_world.CameraPositionStiffness, _world.CameraPositionDamping, _world.CameraPositionMass);
      MiGMadnessGame.PlayerManager.SetProjections(angle, aspect, near, far);
      MiGMadnessGame.PlayerManager.Camera.SetView(new Vector3(0, 0, Constants.AircraftPositionCentreZ));
      MiGMadnessGame.PlayerManager.Camera.RenderCameraMode = CameraManagerRenderMode.EntireViewport;
      MiGMadnessGame.PlayerManager.Camera.ZoomComponentEnabled = true;
    }

    #endregion Virtual methods

    #region Handle Input

    /// <summary>
    /// Responds to user input, pausing the game or prompting for a controller reconnect.
    /// </summary>
    public override void HandleInput(GameControls input)
    {
      // Decides whether to show the reconnect prompt or the pause menu this frame.
      bool pauseTriggered = false;
      bool controllerDisconnected = false;
      PlayerIndex? hostPlayerIndex = null;

      for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
      {
        Player player = MiGMadnessGame.PlayerManager[playerIndex];
        if (player.Active)
        {
          // Any active player with a disconnected gamepad raises the reconnect flag; among
          // connected pads, the last slot pressing pause becomes the owner of the pause menu.
          if (!player.Controls.IsGamePadConnected)
          {
            controllerDisconnected = true;
          }
          else
          {
            if (player.Controls.PauseGame)
            {
              pauseTriggered = true;
              hostPlayerIndex = player.PlayerIndex;
            }
          }
        }
      }
      if (controllerDisconnected)
      {
        // During wave warmup the reconnect prompt is skipped and input falls through to the pause
        // check; otherwise the prompt ends the method.
        if (!_playDirector.IsInWaveWarmup)
        {
          PromptReconnectController();

          return;
        }
      }

      if (!pauseTriggered)
      {
        // Escape counts as a pause by the primary player, but only when no gamepad asked for one.
        if (GameControls.Instance.EscapePressed)
        {
          pauseTriggered = true;
          hostPlayerIndex = MiGMadnessGame.PlayerManager.PrimaryPlayerIndex;
        }
      }
      if (pauseTriggered)
      {
        Pause(hostPlayerIndex);
      }
    }

    private void PauseScreen_OnQuitting(object sender, EventArgs e)
    {
      _playDirector.Shutdown();
    }

    private void PauseScreen_Resume(object sender, EventArgs e)
    {
      Resume();
    }

    private void SilenceSounds()
    {
      // Silence is used at game over; the pause and resume helpers below wrap the pause and
      // reconnect screens. All three walk _world.Aircraft and skip entries that are not
      // AircraftInGame.
      for (int aircraftIndex = 0; aircraftIndex < _world.Aircraft.Count; aircraftIndex++)
      {
        AircraftInGame aircraft = _world.Aircraft[aircraftIndex] as AircraftInGame;
        if (aircraft != null)
        {
          aircraft.Silence();
        }
      }
    }

    private void PauseSounds()
    {
      for (int aircraftIndex = 0; aircraftIndex < _world.Aircraft.Count; aircraftIndex++)
      {
        AircraftInGame aircraft = _world.Aircraft[aircraftIndex] as AircraftInGame;
        if (aircraft != null)
        {
          aircraft.PauseSounds();
        }
      }
    }

    private void ResumeSounds()
    {
      for (int aircraftIndex = 0; aircraftIndex < _world.Aircraft.Count; aircraftIndex++)
      {
        AircraftInGame aircraft = _world.Aircraft[aircraftIndex] as AircraftInGame;
        if (aircraft != null)
        {
          aircraft.ResumeSounds();
        }
      }
    }

    #endregion Handle Input

    #region Update and Draw

    /// <summary>
    /// Updates the state of the game.  This method checks the GameScreen.IsActive
    /// property, so the game will stop updating when the pause menu is active,
    /// or if you tab away to a different application.
    /// </summary>
    public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                   bool coveredByOtherScreen)
    {
      // The base update runs first so IsActive and the resume countdown state are current for the
      // tests below.
      base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

      // AI skill for every team is set to 1 each frame.
      _world.SetTeamsAISkill(1f);

      // Gameplay advances only when the screen is active and no resume countdown runs; during the
      // countdown only the countdown messages update.
      if (IsActive && !IsInTimeToResumeCountdown)
      {
        // Both timers are clamped at 0 so later checks for "ran out" stay simple.
        _timeToShowIntermissionStats -= (float)gameTime.ElapsedGameTime.TotalSeconds;
        if (_timeToShowIntermissionStats < 0)
          _timeToShowIntermissionStats = 0;
        _timeToNextPowerup -= (float)gameTime.ElapsedGameTime.TotalSeconds;
        if (_timeToNextPowerup < 0) 
          _timeToNextPowerup = 0;
        int bonusScoreBite = 0;
        if (_timeBonusScore > 0)
        {
          if (_timeBonusDisplayDelayStart > 0)
          {
            _timeBonusDisplayDelayStart -= (float)gameTime.ElapsedGameTime.TotalSeconds;
          }
          else
          {
            _timeBonusDisplayDelayStart = 0;
            // The bite is the payout rate times frame time, rounded and capped by what remains:
            // 200 per second at 1/60 second gives 3.33, so 3 points this frame.
            bonusScoreBite = Math.Min(_timeBonusScore, (int)Math.Round(_timeBonusScoreIncrementPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds, 0));
            _timeToNextBonusScoreClick -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (_timeToNextBonusScoreClick <= 0)
            {
              MiGMadnessGame.AudioManager.PlayCue(SoundCues.MenuTap);
              _timeToNextBonusScoreClick = 0.25f;
            }
          }
        }
          

        for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
        {
          int playerIndexInt = (int)playerIndex;
          AircraftInGame aircraft = _playerAircraft[playerIndexInt];
          if (aircraft != null)
          {
            Player player = MiGMadnessGame.PlayerManager[playerIndex];
            int bonusScore = _playerBonusScore[playerIndexInt];
            // Each player takes up to the whole bite, capped by what that player is still owed,
            // and the total drops by every share. A bite of 3 with players owed 2 and 10 pays 2
            // and 3, so the total falls by 5.
            if ((bonusScoreBite > 0) && (bonusScore > 0) && (player != null) && player.Active)
            {
              int bonusScoreBiteShare = Math.Min(bonusScoreBite, bonusScore);
              _playerBonusScore[playerIndexInt] -= bonusScoreBiteShare;
              _timeBonusScore -= bonusScoreBiteShare;
              player.Stats.AddBonusScore(bonusScoreBiteShare);
              player.ScoreHighlight = 1f;
            }
            else
            {
              // When a player gets nothing this frame, the score highlight decays at 8 per second,
              // from 1 to 0 in 0.125 seconds.
              if (player.ScoreHighlight > 0)
              {
                player.ScoreHighlight -= (float)gameTime.ElapsedGameTime.TotalSeconds * 8f;
                if (player.ScoreHighlight < 0)
                  player.ScoreHighlight = 0;
              }
            }
          }
        }
        
        if (_secondsToNextLeashTurnAround > 0)
        {
          _secondsToNextLeashTurnAround -= (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
        // Between waves the co-op separation leash uses the between-waves constants; during a wave
        // it uses the normal ones.
        if (_playDirector.IsBetweenWaves)
        {
          _world.CoopSeperationLeashBegin = Constants.CoopSeperationLeashBeginBetweenWaves;
          _world.CoopSeperationLeashEnd = Constants.CoopSeperationLeashEndBetweenWaves;

          // The countdown is announced only in the last part of the warmup, when WaveWarmup is
          // below 5, and each second is enqueued once. A null last value reads as 0, so a
          // countdown second of 0 is not enqueued straight after a reset.
          if (_playDirector.IsInWaveWarmup && _playDirector.WaveWarmup < 5)
          {
            int waveCountdownSecond = _playDirector.CountdownSecond;
            if (waveCountdownSecond != _lastTimeMessage.GetValueOrDefault())
            {
              _gameMessageSystem.EnqueueMessage(
                  new GenericTextMessage(_gameMessageSystem, MessageAnimationStyle.Countdown, 1f, waveCountdownSecond.ToString(), 1f, null, true)
                  );
              _lastTimeMessage = waveCountdownSecond;
              MiGMadnessGame.AudioManager.PlayCue(SoundCues.Countdown);
            }
          }

        }
        else
        {
          _world.CoopSeperationLeashBegin = Constants.CoopSeperationLeashBegin;
          _world.CoopSeperationLeashEnd = Constants.CoopSeperationLeashEnd;
        }
        // update entire scene
        Scene.Update(gameTime);
        // handle the case when the player that initiated the away without leave action runs away a long way
        if (_secondsToNextLeashTurnAround <= 0)
        {
          // * find the aircraft that has travelled furthest from the team that is fighting
          AircraftInGame mostAWOLAircraft = null;
          // Picks the aircraft in normal flight with the largest LeashToAWOLToEnemyDistance; the
          // first one found is taken whatever its distance, and later ones replace it only when
          // strictly further.
          float mostAWOLAircraftDistance = 0f;
          for (int aircraftIndex = 0; aircraftIndex < _world.HumanAircraft.Count; aircraftIndex++)
          {
            AircraftInGame aircraft = _world.HumanAircraft[aircraftIndex] as AircraftInGame;

            if (aircraft.AircraftState == AircraftState.NormalFlight)
            {
              if (mostAWOLAircraft == null)
              {
                mostAWOLAircraft = aircraft;
                mostAWOLAircraftDistance = aircraft.LeashToAWOLToEnemyDistance;
              }
              else if (aircraft.LeashToAWOLToEnemyDistance > mostAWOLAircraftDistance)
              {
                mostAWOLAircraft = aircraft;
                mostAWOLAircraftDistance = aircraft.LeashToAWOLToEnemyDistance;
              }
            }
          }
          // The turn is forced only when that aircraft is not already manoeuvring and its leash
          // strength has reached 0.9.
          if (mostAWOLAircraft != null)
          {
            // * if the aircraft has travelled past the threshold, do an evasive move on it
            if (mostAWOLAircraft.AircraftManeuver == AircraftManeuver.None &&
                mostAWOLAircraft.LeashToStrength >= 0.9f)
            {
              Vector3 playersCenter = Vector3.Zero;
              if (_world.CenterOfPlayersAlive != null)
              {
                playersCenter = _world.CenterOfPlayersAlive.Value;
              }
              else if (_world.CenterOfPlayers != null)
              {
                playersCenter = _world.CenterOfPlayers.Value;
              }
              else
              {
                playersCenter = mostAWOLAircraft.Position;
              }
              Vector3 threatCenter = Vector3.Zero;
              if (_world.CenterOfEnemyThreats != null)
              {
                threatCenter = _world.CenterOfEnemyThreats.Value;
              }
              else if (_world.CenterOfEnemyAlive != null)
              {
                threatCenter = _world.CenterOfEnemyAlive.Value;
              }
              float flyToAngle = 0;
              // The target is the midpoint between the threat centre and the players' centre; with
              // no enemies the threat centre stays at the origin. A zero direction leaves the
              // angle at 0.
              Vector3 flyToBase = ((threatCenter + playersCenter) / 2f) - mostAWOLAircraft.WorldPosition;
              if (flyToBase != Vector3.Zero)
              {
                flyToBase.Normalize();
                flyToAngle = MathHelperExtended.DegreesFromVector(flyToBase);
              }
              mostAWOLAircraft.BeginManeuverFlyToAngle(flyToAngle, 0);
              // After a forced turn, the wait before the next one is
              // CoopSeperationLeashTurnAroundTime.
              _secondsToNextLeashTurnAround = Constants.CoopSeperationLeashTurnAroundTime;
            }
          }
        }

        // Order matters: player stats update after the scene moves, collisions run before messages
        // so kill messages enqueued during them show this frame, and game over is tested last so
        // deaths from this frame count.
        MiGMadnessGame.PlayerManager.UpdateAllPlayerStats(gameTime);

        // HANDLE COLLISIONS
        
        HandleCollisions(gameTime);

        // this needs to go into Update so it gets called during HandleCollisions when a target is destroyed
        _gameMessageSystem.Update(gameTime);

        UpdateCamera(gameTime);

        UpdateThreatIndicator(gameTime);

        // The match ends only when every active player is out of lives and every human aircraft is
        // dead.
        bool gameOver = MiGMadnessGame.PlayerManager.AllActivePlayersOutOfLives &&
                        _world.AreAllHumanAircraftDead;
        if (gameOver)
        {
          GameOver();
        }
        
      }
      else if (IsInTimeToResumeCountdown)
      {
        // The resume countdown enqueues each second once, like the wave countdown, and keeps the
        // message system updating while gameplay is frozen.
        int countdownSecond = TimeToResumeCountdownSecond;
        if (countdownSecond != _lastTimeMessage.GetValueOrDefault())
        {
          _gameMessageSystem.EnqueueMessage(
              new GenericTextMessage(_gameMessageSystem, MessageAnimationStyle.ResumeCountdown, 1f, countdownSecond.ToString(), 1f, null, true)
              );
          _lastTimeMessage = countdownSecond;
          MiGMadnessGame.AudioManager.PlayCue(SoundCues.Countdown);
        }
        _gameMessageSystem.Update(gameTime);
      }
    }

    private void GameOver()
    {
      // Sounds are silenced and scores recorded with Wave - 1 before the Director shuts down; the
      // same Wave - 1 and the bonus counts go to GameOverScreen, whose restart event calls
      // Restart.
      SilenceSounds();
      MiGMadnessGame.PlayerManager.RecordScores(_playDirector.Wave - 1);

      _playDirector.Shutdown();

      GameOverScreen gameOverScreen = new GameOverScreen(_world, _playDirector.Wave - 1, _timeBonusAwardsAchieved, _timeBonusAwardsPossible);
      gameOverScreen.FadeColor = new Color((int)Color.Gray.R, (int)Color.Gray.G, (int)Color.Gray.B, 0);
      gameOverScreen.OnRestart += new EventHandler(PlayScreen_Restart);
      ScreenManager.AddScreen(gameOverScreen);
    }

    private void PromptReconnectController()
    {
      // Stops the day-night cycle and aircraft sounds before pushing the reconnect screen; its
      // resume event runs Resume.
      ReconnectScreen reconnectScreen = new ReconnectScreen();
      reconnectScreen.FadeColor = new Color((int)Color.White.R, (int)Color.White.G, (int)Color.White.B, 0);
      reconnectScreen.OnResume += new EventHandler(ReconnectScreen_OnResume);
      MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCycleStop();
      PauseSounds();
      ScreenManager.AddScreen(reconnectScreen);
    }

    private void ReconnectScreen_OnResume(object sender, EventArgs e)
    {
      Resume();
    }

    private void UpdateThreatIndicator(GameTime gameTime)
    {
      // Projects the living enemies' centre to the screen and points the arrow from the screen
      // centre toward it; the arrow fades in only while that point lies outside the viewport.
      bool showThreatOpacity = false;
      if (_world.CenterOfEnemyAlive != null)
      {
        Vector3 enemyPositionScreenSpace = MiGMadnessGame.EntireViewport.Project(
                                              _world.CenterOfEnemyAlive.Value, // position in 3d world
                                              MiGMadnessGame.PlayerManager.Camera.Projection,
                                              MiGMadnessGame.PlayerManager.Camera.View, // our camera matrix
                                              Matrix.Identity); // world in this case is inertial

        Vector2 enemyPositionOverlay = new Vector2(enemyPositionScreenSpace.X, enemyPositionScreenSpace.Y);

        Vector2 screenSpaceCenter = new Vector2((MiGMadnessGame.EntireViewport.X + MiGMadnessGame.EntireViewport.Width) / 2f, (MiGMadnessGame.EntireViewport.Y + MiGMadnessGame.EntireViewport.Height) / 2f);
        // The angle is negated so the rotation given to SpriteBatch.Draw in RenderHUD points the
        // arrow toward the enemies.
        float enemyAngle = -MathHelperExtended.DegreesFromVector(enemyPositionOverlay - screenSpaceCenter);

        _threatAngle = enemyAngle;
        if (enemyPositionOverlay.X < 0 ||
            enemyPositionOverlay.X > MiGMadnessGame.EntireViewport.X + MiGMadnessGame.EntireViewport.Width ||
            enemyPositionOverlay.Y < 0 ||
            enemyPositionOverlay.Y > MiGMadnessGame.EntireViewport.Y + MiGMadnessGame.EntireViewport.Height)
        {
          showThreatOpacity = true;
        }
      }
      // Opacity moves toward 1 when the enemies are off screen and toward 0 otherwise, clamped at
      // both ends.
      if (showThreatOpacity)
      {
        if (_threatOpacity < 1f)
        {
          _threatOpacity += ThreatFadePerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
          if (_threatOpacity >= 1f)
          {
            _threatOpacity = 1f;
          }
        }
      }
      else
      {
        if (_threatOpacity > 0f)
        {
          _threatOpacity -= ThreatFadePerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
          if (_threatOpacity <= 0f)
          {
            _threatOpacity = 0f;
            _threatAngle = null;
          }
        }
        else
        {
          _threatAngle = null;
          _threatOpacity = 0f;
        }
      }
    }

    private void UpdateCamera(GameTime gameTime)
    {
      // The camera looks from the players toward the enemies during a wave; between waves both
      // points are the players' centre.
      Camera camera = MiGMadnessGame.PlayerManager.Camera;
      if (camera != null)
      {
        Vector3 centerOfEnemyPosition;
        // The players' centre prefers living players and falls back to all players.
        Vector3? centerOfPlayersPosition =_world.CenterOfPlayersAlive;
        if (centerOfPlayersPosition != null)
        {
          centerOfPlayersPosition = _world.CenterOfPlayersAlive;
        }
        else
        {
          centerOfPlayersPosition = _world.CenterOfPlayers;
        }
        if (_playDirector.IsBetweenWaves)
        {
          // if we're between waves, focus on the mass of players even if some are dead
          centerOfEnemyPosition = centerOfPlayersPosition.Value;
        }
        else
        {
          if (_world.CenterOfEnemyAlive != null)
          {
            centerOfEnemyPosition = _world.CenterOfEnemyAlive.Value;
          }
          else
          {
            centerOfEnemyPosition = centerOfPlayersPosition.Value;
          }
        }
        camera.CameraStyle = CameraStyle.Default;
        // Between waves the radius passed to SetView is only 15% of the living players' bounding
        // radius.
        if (_playDirector.IsBetweenWaves)
          camera.SetView(centerOfPlayersPosition.Value, _world.BoundingRadiusOfPlayersAlive * 0.15f, centerOfEnemyPosition);
        else
          camera.SetView(centerOfPlayersPosition.Value, _world.BoundingRadiusOfPlayersAlive, centerOfEnemyPosition);
        camera.Update(gameTime);

        Vector3 sfxCameraPosition = camera.Position;
        // The audio listener follows the camera's position, orientation and velocity, but sits at
        // half the camera's Z.
        sfxCameraPosition.Z /= 2f;
        MiGMadnessGame.AudioManager.Listener.Position = sfxCameraPosition;
        MiGMadnessGame.AudioManager.Listener.Forward = camera.Forward;
        MiGMadnessGame.AudioManager.Listener.Up = camera.Up;
        MiGMadnessGame.AudioManager.Listener.Velocity = camera.PositionVelocity;
      }
    }

    /// <summary>
    /// Draws the HUD in one sprite batch: threat arrow, per-aircraft overlays, player panels,
    /// queued messages, then either the cooldown, warmup or time-bonus banner.
    /// </summary>
    private void RenderHUD(GameTime gameTime)
    {
      SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
      // NonPremultiplied blending lets the colours below carry straight alpha values such as
      // TransitionAlpha.
      spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

      // reset the viewport so that the device doesn't clip messages
      ScreenManager.Game.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;

      // render small threat indicator
      if (_threatAngle != null)
      {
        // The arrow's alpha comes from CalcOpacityAlpha applied to 1 - _threatOpacity; it is drawn
        // at the screen centre, rotated about its own centre.
        byte secondaryAlpha = CalcOpacityAlpha(1 - _threatOpacity);
        Vector2 screenSpaceCenter = new Vector2((MiGMadnessGame.EntireViewport.X + MiGMadnessGame.EntireViewport.Width) / 2f,
                                                    (MiGMadnessGame.EntireViewport.Y + MiGMadnessGame.EntireViewport.Height) / 2f);
        float rotation = MathHelper.ToRadians(_threatAngle.Value);
        Vector2 origin = new Vector2(_threatDirection.Width / 2f, _threatDirection.Height / 2f);

        var colour = Color.White;
        Color myColour = new Color((int)colour.R, Color.White.G, Color.White.B, (int)secondaryAlpha);
        spriteBatch.Draw(_threatDirection, screenSpaceCenter, null, myColour,
                         rotation, origin, 1, SpriteEffects.None, 0);
      }





      SpriteFont bonusFont;
      SpriteFont subTextFont;

      
      _textContext.SpriteBatch = spriteBatch;

      // Panels are filled in slot order. With exactly two active players the second uses panel 3,
      // so they sit at opposite ends; otherwise panels go 0, 1, 2, 3.
      int hudPanelIndex = 0;
      int playerHUDsCount = MiGMadnessGame.PlayerManager.PlayersActiveCount;
      for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
      {
        int playerIndexInt = (int)playerIndex;
        Player player = MiGMadnessGame.PlayerManager[playerIndex];
        if (player.Active)
        {
          AircraftInGame aircraft = _playerAircraft[playerIndexInt];
          // The overlay above an aircraft is drawn only while it is alive, but the player's panel
          // is always drawn.
          if (aircraft != null && aircraft.IsAlive)
          {
            RenderAircraftHUD(gameTime, spriteBatch, player, aircraft);
          }
          RenderPlayerHUD(spriteBatch, gameTime, player, aircraft, hudPanelIndex, playerIndexInt);
          if (playerHUDsCount == 2) hudPanelIndex = 3; else hudPanelIndex++;
        }
      }

      _gameMessageSystem.Draw(gameTime);

      if (_playDirector.IsInWaveCooldown)
      {
        // The banner grows with SmoothStep from 0 to full size over the first fifth of the
        // cooldown, reaching it once WaveCooldownPos reaches 0.2.
        float pos = MathHelper.Clamp(_playDirector.WaveCooldownPos * 5, 0, 1);
        float waveSequenceScale = MathHelper.SmoothStep(0, 1, pos);

        TextContext textContext = new TextContext();
        textContext.SpriteBatch = spriteBatch;
        textContext.Font = MiGMadnessGame.FontManager.Heading1;
        var colour = Color.White;
        textContext.Color = new Color((int)colour.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
        textContext.Scale = waveSequenceScale;

        TextContext textContextButtons = new TextContext();
        textContextButtons.SpriteBatch = spriteBatch;
        textContextButtons.Font = ScreenManager.ButtonFont;
        colour = Color.White;
        textContextButtons.Color = new Color((int)colour.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
        textContextButtons.Scale = Constants.ButtonsFontScale;
        Vector2 dotSize = textContextButtons.Font.MeasureString(".") * textContextButtons.Scale;

        float sineStride = .1f;
        // The two dots either side of the banner rock by up to π/8 radians at 8 radians per
        // second, the second 0.1 seconds ahead in phase.
        float sintAngle = (float)((Math.Sin(gameTime.TotalGameTime.TotalSeconds * 8)) * (float)Math.PI / 8);    // a degree of movement

        float sintAngleNext = (float)((Math.Sin((gameTime.TotalGameTime.TotalSeconds + sineStride * 1) * 8)) * (float)Math.PI / 8);    // a degree of movement

        Vector2 wavePosition = LayoutManager.GetPositionInRegion(_messageRegion, PointAlignment.MiddleCenter);
        wavePosition.Y -= 24;

        Vector2 stringSize;
        if (_showRescuedMessage)
          stringSize = LayoutManager.DrawText(textContext, 0, wavePosition, PointAlignment.BottomCenter, "Squad rescued");
        else
          stringSize = LayoutManager.DrawText(textContext, 0, wavePosition, PointAlignment.BottomCenter, "Wave defeated");

        RectangleFloat stringBounds = LayoutManager.GetBounds(stringSize, wavePosition, PointAlignment.BottomCenter);

        LayoutManager.DrawText(textContextButtons, sintAngle, new Vector2(stringBounds.Left - (dotSize.X / 2f), stringBounds.Center.Y), PointAlignment.MiddleCenter, ".");
        LayoutManager.DrawText(textContextButtons, sintAngleNext, new Vector2(stringBounds.Right + (dotSize.X / 2f), stringBounds.Center.Y), PointAlignment.MiddleCenter, ".");

      }
      if (_playDirector.IsInWaveWarmup)
      {
        // The level banner grows the same way but up to 1.5 times size; the number is drawn first
        // and "Level" is placed from its measured size.
        float pos = MathHelper.Clamp(_playDirector.WaveWarmupPos * 5, 0, 1);
        float waveSequenceScale = MathHelper.SmoothStep(0, 1.5f, pos);

        TextContext textContext = new TextContext();
        textContext.SpriteBatch = spriteBatch;
        textContext.Font = MiGMadnessGame.FontManager.Heading3;
        var colour = Color.White;
        textContext.Color = new Color((int)colour.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
        textContext.Scale = waveSequenceScale;

        TextContext textContextNumber = new TextContext();
        textContextNumber.SpriteBatch = spriteBatch;
        textContextNumber.Font = MiGMadnessGame.FontManager.Title2;
        colour = Color.White;
        textContextNumber.Color = new Color((int)colour.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
        textContextNumber.Scale = waveSequenceScale;

        Vector2 wavePosition = LayoutManager.GetPositionInRegion(_messageRegion, PointAlignment.MiddleCenter);

        Vector2 xSize = LayoutManager.DrawText(textContextNumber, 0, wavePosition, PointAlignment.TopLeft, _playDirector.Wave.ToString());
        wavePosition.X -= xSize.X;
        wavePosition.Y += xSize.Y / 2;
        LayoutManager.DrawText(textContext, 0, wavePosition, PointAlignment.BottomCenter, "Level");
      }
      else
      {
        // Outside warmup, the time-bonus banner shows while any bonus is still being paid out.
        if (_timeBonusScore > 0)
        {
          subTextFont = MiGMadnessGame.FontManager.Heading3;
          TextContext textContextWave = new TextContext();
          textContextWave.SpriteBatch = spriteBatch;
          textContextWave.Font = subTextFont;
          var colour = Color.White;
          textContextWave.Color = new Color((int)colour.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
          textContextWave.Scale = 1;

          bonusFont = MiGMadnessGame.FontManager.Title2;
          TextContext textContextBonus = new TextContext();
          textContextBonus.SpriteBatch = spriteBatch;
          textContextBonus.Font = bonusFont;
          colour = Color.White;
          textContextBonus.Color = new Color((int)colour.R, Color.White.G, Color.White.B, (int)TransitionAlpha);
          textContextBonus.Scale = 0.6f;

          Vector2 wavePosition = LayoutManager.GetPositionInRegion(_messageRegion, PointAlignment.MiddleCenter);

          LayoutManager.DrawText(textContextWave, 0, wavePosition, PointAlignment.BottomCenter, "Time BONUS");
          LayoutManager.DrawText(textContextBonus, 0, wavePosition, PointAlignment.TopCenter, "+" + _timeBonusScore.ToString());

        }

      }
      spriteBatch.End();
    }

    private void RenderPlayerHUD(SpriteBatch spriteBatch, GameTime gameTime, Player player, AircraftInGame playerAircraft, int hudPanelIndex, int playerIndexInt)
    {
      _ = _playerHUDRegions[hudPanelIndex, 0];
      string printOut;
      Vector2 printLocation;


      // draw scoreboard with pilot image
      Color colour = Color.White;
      // The score, name, lives, ammo and powerup icon are drawn into the cells of the given HUD
      // panel.
      Color scoreBoxTextColour = new Color((int)colour.R, Color.White.G, Color.White.B,
                                                      Convert.ToByte(1f * TransitionAlpha));
      double elapsed = gameTime.TotalGameTime.TotalSeconds;
      float triggerSine = ((float)Math.Sin(elapsed * 12)) + 1;
      scoreBoxTextColour = Color.White;

      // draw the score
      TextContext textContext = new TextContext();
      textContext.SpriteBatch = spriteBatch;
      textContext.Font = MiGMadnessGame.FontManager.Title2;
      textContext.Color = scoreBoxTextColour;
      // The score swells with the highlight: 0.5 at rest and 0.6 when the highlight is 1.
      textContext.Scale = 0.5f * (1+player.ScoreHighlight*0.2f);

      printOut = player.Stats.Score.ToString();
      LayoutManager.DrawText(textContext, 0, _playerHUDScoreRegions[hudPanelIndex], PointAlignment.MiddleRight, PointAlignment.MiddleRight, printOut);

      TextContext textContextSmall = new TextContext();
      textContextSmall.Font = MiGMadnessGame.FontManager.SmallFont;
      textContextSmall.Scale = 0.7f;

      textContextSmall.SpriteBatch = spriteBatch;
      colour = player.HUDColor;
      textContextSmall.Color = new Color((int)colour.R, colour.G, colour.B, (int)TransitionAlpha);
      LayoutManager.DrawText(textContextSmall, 0, _playerHUDNameRegions[hudPanelIndex], PointAlignment.BottomRight, PointAlignment.BottomRight, player.Name);

      Vector2 pilotPosition;

      TextContext textContextMultiplayer = new TextContext();
      textContextMultiplayer.SpriteBatch = spriteBatch;
      textContextMultiplayer.Font = MiGMadnessGame.FontManager.Heading3;
      textContextMultiplayer.Color = scoreBoxTextColour;
      textContextMultiplayer.Scale = 1f;

      float geeEffect = 0.003f * MathHelper.Pi;
      // triggerSine runs from 0 to 2, so the Lerp parameter runs from -1 to 3 and the rotation
      // swings between -3 and 5 times 0.003π radians.
      float iconHeadingAdjustment = MathHelper.Lerp(-geeEffect, geeEffect, triggerSine * 2 - 1);

      TextContext textContextDots = new TextContext();
      textContextDots.SpriteBatch = spriteBatch;
      textContextDots.Font = ScreenManager.ButtonFont;
      textContextDots.Color = scoreBoxTextColour;
      textContextDots.Scale = 0.33f;
      // draws the lives left
      if (player.Lives > 0)
      {
        if (player.Lives > 1)
        {
          // One glyph per life beyond the current one, capped at 4: 3 lives draw two, 1 life draws
          // none.
          printOut = new String('9', Math.Min(4, player.Lives - 1));
          LayoutManager.DrawText(textContextDots, 0, _playerHUDLivesRegions[hudPanelIndex], PointAlignment.MiddleRight, PointAlignment.MiddleRight, printOut);
        }
      }
      else // is in co-op mode
      {
        // A player with no lives whose aircraft is dead in co-op sees the rescue notice across the
        // info region.
        if (MiGMadnessGame.PlayerManager.IsCoop && (!playerAircraft.IsAlive))
        {
          printOut = "* wait for rescue *";
          LayoutManager.DrawText(textContextMultiplayer, iconHeadingAdjustment, _playerHUDInfoRegions[hudPanelIndex], PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, printOut);
        }
      }

      if (playerAircraft.IsAlive)
      {
        if (playerAircraft.SecondaryAmmo > 0)
        {
          // draw rocket ammo icons
          printLocation = LayoutManager.GetPositionInRegion(_playerHUDAmmoRegions[hudPanelIndex], PointAlignment.MiddleLeft);

          // The ammo glyph follows the active powerup: ";" for Missile, "<" for Mortar and ":" for
          // anything else.
          if (playerAircraft.ActivePowerup != null)
          {
            switch (playerAircraft.ActivePowerup.Value)
            {
              case PowerupType.Missile: printOut = ";"; break;
              case PowerupType.Mortar: printOut = "<"; break;
              default: printOut = ":"; break;
            }
          }
          else
          {
            printOut = ":";
          }

          textContextDots.Scale = 0.33f;

          float rocketTop = printLocation.Y;

          // draw rockets remaining
          for (int rocketIndex = 1; rocketIndex <= playerAircraft.SecondaryAmmo; rocketIndex++)
          {
            // Each icon starts from the same top, so the ripple offset of one icon does not carry
            // into the next.
            printLocation.Y = rocketTop;

            if (playerAircraft.IsSecondaryAmmoFull)
            {
              // draw with an anim
              float ripplePhase = (float)((gameTime.TotalGameTime.TotalSeconds + (0.1f * rocketIndex)) * 16);
              // When ammo is full, each icon bobs by up to 2 pixels and pulses its scale at 16
              // radians per second, shifted 0.1 seconds per icon so the row ripples.
              float rippleOffset = (float)Math.Sin(ripplePhase) * 2;
              printLocation.Y = rocketTop - rippleOffset;
              textContextDots.Scale = 0.33f + (float)Math.Sin((gameTime.TotalGameTime.TotalSeconds + (0.1f * rocketIndex)) * 16) * 0.01f;
            }
            Vector2 size = LayoutManager.DrawText(textContextDots, 0, printLocation, PointAlignment.MiddleLeft, printOut);
            // Icons advance by only 20% of their width, so they overlap into a compact row.
            printLocation.X += size.X * 0.2f;
          }
        }
      }

      colour = Color.White;
      // With no active powerup, the blank texture is drawn at alpha 32. With one, its texture is
      // drawn faint at alpha 110, then the remaining part is drawn opaque over it.
      Texture2D powerupTexture = _powerupBlankTexture;
      Texture2D powerupTextureFill = null;
      float aircraftPowerupScale = 37f / 100f;
      // only draw the powerup information if aircraft exists
      byte powerupAlpha = 32;
      if (playerAircraft.IsAlive)
      {
        if (playerAircraft.ActivePowerup != null)
        {
          powerupTextureFill = PowerupTextureFactory.GetTexture(playerAircraft.ActivePowerup.Value);
          powerupTexture = powerupTextureFill;
          aircraftPowerupScale = 37f / 100f;
          powerupAlpha = 110;
        }
      }

      pilotPosition = LayoutManager.GetPositionInRegion(_playerHUDAvatarRegions[hudPanelIndex], PointAlignment.BottomCenter);
      colour.A = (byte)powerupAlpha;
      pilotPosition.Y -= (3f);
      Vector2 originPoint = LayoutManager.GetOriginForTextSize(new Vector2(powerupTexture.Width, powerupTexture.Height), PointAlignment.BottomCenter);
      spriteBatch.Draw(powerupTexture, pilotPosition, null, colour,
               0f, originPoint, aircraftPowerupScale, SpriteEffects.None, 0f);

      if (powerupTextureFill!=null)
      {
        colour.A = (byte)255;
        // The opaque part skips the top PowerupPosition share of rows: a 100 pixel texture with
        // PowerupPosition 0.25 draws rows 25 to 99, so the fill drains from the top as the powerup
        // is used.
        int cutHeight = (int)(powerupTextureFill.Height * (playerAircraft.PowerupPosition));// height of the cut region
        Rectangle cutRegion = new Rectangle(0, cutHeight, //x, y
                                            powerupTextureFill.Width, powerupTextureFill.Height - cutHeight); // w, h
        originPoint = LayoutManager.GetOriginForTextSize(new Vector2(cutRegion.Width, cutRegion.Height), PointAlignment.BottomCenter);
        spriteBatch.Draw(powerupTextureFill, pilotPosition, cutRegion, colour,
               0f, originPoint, aircraftPowerupScale, SpriteEffects.None, 0f);
      }
    }

    public void RenderAircraftHUD(GameTime gameTime, SpriteBatch spriteBatch, Player renderPlayer, AircraftInGame renderAircraft)
    {
      // reset the viewport so that the device doesn't clip messages
      ScreenManager.Game.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;

      // draw identifiers over active aircraft
      if (renderAircraft.AircraftState != AircraftState.Exploding &&
          renderAircraft.AircraftState != AircraftState.Dead)
      {
        // Only aircraft that are not exploding or dead and whose first bounding part's proximity
        // sphere is inside the camera frustum get an overlay.
        bool intersects = MiGMadnessGame.PlayerManager.Camera.BoundingFrustrum.Intersects(renderAircraft.BoundingParts[0].ProximitySphereTransformed);
        if (intersects)
        {
          Vector3 aircraftPositionScreenSpace = MiGMadnessGame.EntireViewport.Project(
              renderAircraft.WorldPosition, // position in 3d world
              MiGMadnessGame.PlayerManager.Camera.Projection,
              MiGMadnessGame.PlayerManager.Camera.View,
              Matrix.Identity);
          Vector2 aircraftPositionOverlay = new Vector2(aircraftPositionScreenSpace.X, aircraftPositionScreenSpace.Y);
          
          Color colour = Color.Black;
          _textContext.Color = new Color((int)colour.R, Color.Black.G, Color.Black.B, (int)TransitionAlpha);
          _textContext.Font = MiGMadnessGame.FontManager.SmallFont;
          _textContext.Scale = 0.7f;

          _textContext.SpriteBatch = spriteBatch;
          const float heightOffset = 80;

          string playerName = renderPlayer.Name;
          colour = renderPlayer.HUDColor;


          // Text starts 80 pixels below the projected aircraft position and each element moves the
          // position down by its measured height.
          Vector2 playerHighlightTextPosition = aircraftPositionOverlay + new Vector2(0, heightOffset);
          if (renderAircraft.IsSpawning)
          {
            // While spawning, the name grows from 0.7 to 1.05 with SmoothStep over the Spawning
            // value.
            _textContext.Scale = MathHelper.SmoothStep(0.7f, 0.7f * 1.5f, renderAircraft.Spawning);
          }
          else
          {
            _textContext.Scale = 0.7f;
          }
          _textContext.Color = new Color((int)colour.R, colour.G, colour.B, (int)TransitionAlpha);


          Vector2 offsetWriteToMeasure = LayoutManager.DrawText(_textContext, 0, playerHighlightTextPosition, PointAlignment.BottomCenter, playerName);
          playerHighlightTextPosition.Y += offsetWriteToMeasure.Y;

          if (renderAircraft.GunTemperature > 0.9f)
          {
            // Above 0.9 gun temperature, the overheat icon appears 3.25 text heights above the
            // name: 0.95 maps to temp 0.5, and its size goes from 0.75 to 1 while its alpha input
            // goes from 1 to 0.
            float temp = (renderAircraft.GunTemperature - 0.9f) / 0.1f;
            Vector2 gunOverTemp = playerHighlightTextPosition;
            gunOverTemp.Y -= offsetWriteToMeasure.Y * 3.25f;
            float tempSize = MathHelper.SmoothStep(0.75f, 1f, temp);
            byte tempAlpha = CalcOpacityAlpha(MathHelper.Lerp(1f, 0f, temp));
            colour = Color.White;
            Color colour2 = new Color((int)colour.R, Color.White.G, Color.White.B,
                                             (int)tempAlpha);
            spriteBatch.Draw(_overheatedTexture, gunOverTemp, null, colour2, 0,
                     _overheatedTexture.Bounds.Center.ToVector2(), tempSize, SpriteEffects.None, 0);
          }

          if (_playDirector.IsInWaveCooldown)
          {
            // During the wave cooldown the health bar highlight is forced to 1 every frame.
            renderAircraft.HealthBarHighlight = 1f;
          }
          float healthBarHighlight = renderAircraft.HealthBarHighlight;
          if (healthBarHighlight > 0)
          {
            float pilotLife = renderAircraft.LifeOfPilot;
            byte secondaryAlpha = (CalcOpacityAlpha(MathHelper.Lerp(1f, 0.25f, healthBarHighlight)));
            byte itemsAlpha = (CalcOpacityAlpha(MathHelper.Lerp(1f, 0.25f, healthBarHighlight)));
            Color colourHealthBarBackground = new Color(64, 64, 64, (int)itemsAlpha);
            // Bar colour by pilot life: red below 0.33, yellow below 0.66, green otherwise; alpha
            // comes from CalcOpacityAlpha of a Lerp from 1 to 0.25 over the highlight.
            Color healthBarColour;
            if (pilotLife < 0.33f)
            {
              healthBarColour = new Color(200, 0, 0, (int)secondaryAlpha);
            }
            else
            {
              if (pilotLife < 0.66f)
              {
                Color colourEscapeYellow = Color.Yellow;
                healthBarColour = new Color((int)colourEscapeYellow.R, Color.Yellow.G, Color.Yellow.B, secondaryAlpha);
              }
              else
              {
                Color colourEscapeGreen = Color.Green;
                healthBarColour = new Color((int)colourEscapeGreen.R, Color.Green.G, Color.Green.B, secondaryAlpha);
              }
            }
            int width = 75;
            // The 75 pixel, 4 pixel high bar splits at lifeValue: pilot life 0.5 gives 38, so the
            // fill covers 38 pixels and the grey background the other 37.
            int lifeValue = (int)MathHelper.Lerp(1, width, pilotLife);
            int healthBarX = (int)playerHighlightTextPosition.X - width / 2;
            Rectangle healthLine = new Rectangle(healthBarX, (int)playerHighlightTextPosition.Y, width, 4);

            if (lifeValue < width)
            {
              healthLine.X = healthBarX + lifeValue;
              healthLine.Width = width - lifeValue;
              spriteBatch.Draw(_blankTexture, healthLine, colourHealthBarBackground);
            } 
            if (lifeValue > 0)
            {
              healthLine.X = healthBarX;
              healthLine.Width = lifeValue;
              spriteBatch.Draw(_blankTexture, healthLine, healthBarColour);
            }
          }
          playerHighlightTextPosition.Y += 8f; // padding between the healthbar and the wave stats

          // A HUD message, such as "Rescued!", replaces the stats and score popups.
          if (string.IsNullOrEmpty(renderPlayer.HUDMessage))
          {
            if (_timeToShowIntermissionStats > 0f)
            {
              // The stats fade with SmoothStep over the share of intermission time left.
              byte itemsAlpha = PositionToAlpha(MathHelper.SmoothStep(1f, 0f, _timeToShowIntermissionStats / MiGMadnessGame.Settings.WaveIntermissionStatsSeconds));

              TextContext statisticContext = new TextContext();
              statisticContext.SpriteBatch = spriteBatch;
              statisticContext.Font = MiGMadnessGame.FontManager.Heading3;
              Color colourSubHeading = Color.White;
              statisticContext.Color = new Color((int)colourSubHeading.R, Color.White.G, Color.White.B, itemsAlpha);
              statisticContext.Scale = FONT_SCALE_SCORE_SUBHEADING * 0.8f;

              TextContext statisticNumberContext = new TextContext();
              statisticNumberContext.SpriteBatch = spriteBatch;
              statisticNumberContext.Font = MiGMadnessGame.FontManager.Title2;
              colour = Color.White;
              statisticNumberContext.Color = new Color((int)colour.R, Color.White.G, Color.White.B, itemsAlpha);
              statisticNumberContext.Scale = FONT_SCALE_SCORE_SUBTEXT * 0.4f;

              // In co-op, a rocking dot marks the players whose wave kills or wave score equal the
              // top value; ties all get it, and zero never does.
              bool didKill = MiGMadnessGame.PlayerManager.IsCoop && ((renderPlayer.Stats.WaveKills > 0) && (renderPlayer.Stats.WaveKills == renderPlayer.Stats.TopWaveKills));
              bool didScore = MiGMadnessGame.PlayerManager.IsCoop && ((renderPlayer.Stats.WaveScore > 0) && (renderPlayer.Stats.WaveScore == renderPlayer.Stats.TopWaveScore));

              TextContext textContextDots = new TextContext();
              textContextDots.SpriteBatch = spriteBatch;
              textContextDots.Font = ScreenManager.ButtonFont;
              colour = Color.White;
              textContextDots.Color = new Color((int)colour.R, Color.White.G, Color.White.B, (int)(itemsAlpha));
              textContextDots.Scale = Constants.ButtonsFontScale;
              Vector2 dotSize = textContextDots.Font.MeasureString(".") * (textContextDots.Scale * 0.5f);

              float sintAngleXY = (float)((Math.Sin(gameTime.TotalGameTime.TotalSeconds * 8)) * (float)Math.PI / 8);    // a degree of movement

              offsetWriteToMeasure = LayoutManager.DrawComboTextOptimised(statisticContext, playerHighlightTextPosition, PointAlignment.TopCenter, "Kills: ", statisticNumberContext, "+" + renderPlayer.Stats.WaveKills.ToString());
              if (didKill)
                LayoutManager.DrawText(textContextDots, sintAngleXY, new Vector2(playerHighlightTextPosition.X + (offsetWriteToMeasure.X / 2f) + dotSize.X, playerHighlightTextPosition.Y + (offsetWriteToMeasure.Y / 2f)), PointAlignment.MiddleCenter, ".");
              playerHighlightTextPosition.Y += (offsetWriteToMeasure.Y);

              // Negative wave scores are shown with "-" and the absolute value instead of "+".
              if (renderPlayer.Stats.WaveScore >= 0)
                offsetWriteToMeasure = LayoutManager.DrawComboTextOptimised(statisticContext, playerHighlightTextPosition, PointAlignment.TopCenter, "Scored: ", statisticNumberContext, "+" + renderPlayer.Stats.WaveScore.ToString());
              else
                offsetWriteToMeasure = LayoutManager.DrawComboTextOptimised(statisticContext, playerHighlightTextPosition, PointAlignment.TopCenter, "Scored: ", statisticNumberContext, "-" + Math.Abs(renderPlayer.Stats.WaveScore).ToString());
              if (didScore)
                LayoutManager.DrawText(textContextDots, sintAngleXY, new Vector2(playerHighlightTextPosition.X + (offsetWriteToMeasure.X / 2f) + dotSize.X, playerHighlightTextPosition.Y + (offsetWriteToMeasure.Y / 2f)), PointAlignment.MiddleCenter, ".");
              playerHighlightTextPosition.Y += (offsetWriteToMeasure.Y);

              // The owed bonus line shows only while the player still has bonus left to receive.
              int playerBonusScore = _playerBonusScore[(int)renderPlayer.PlayerIndex];
              if (playerBonusScore > 0)
                offsetWriteToMeasure = LayoutManager.DrawComboTextOptimised(statisticContext, playerHighlightTextPosition, PointAlignment.TopCenter, "BONUS: ", statisticNumberContext, "+" + playerBonusScore.ToString());

            }
            else
            {
              int lastScore = renderPlayer.Stats.LastScore;
              float lastScoreRelevance = renderPlayer.Stats.LastScoreRelevance;
              // Between intermissions, the last score pops up while it is still relevant and
              // shrinks from 0.64 to 0.16 as LastScoreRelevance goes from 0 to 1; negative scores
              // are red.
              if (lastScore != 0 && lastScoreRelevance > 0)
              {
                byte itemsAlpha = PositionToAlpha(MathHelper.Lerp(0f, 1f, (1f - lastScoreRelevance) * (1f - TransitionPosition)));
                TextContext statisticNumberContext = new TextContext();
                statisticNumberContext.SpriteBatch = spriteBatch;
                statisticNumberContext.Font = MiGMadnessGame.FontManager.Title2;

                if (lastScore < 0)
                  statisticNumberContext.Color = new Color((int)Color.Red.R, Color.Red.G, Color.Red.B, itemsAlpha);
                else
                  statisticNumberContext.Color = new Color((int)Color.White.R, Color.White.G, Color.White.B, itemsAlpha);

                statisticNumberContext.Scale = MathHelper.Lerp(0.8f * 0.8f, 0.2f * 0.8f, lastScoreRelevance);

                if (lastScore >= 0)
                  LayoutManager.DrawText(statisticNumberContext, 0, playerHighlightTextPosition, PointAlignment.TopCenter, "+" + lastScore.ToString());
                else
                  LayoutManager.DrawText(statisticNumberContext, 0, playerHighlightTextPosition, PointAlignment.TopCenter, "-" + Math.Abs(lastScore).ToString());
              }
            }
          }
          else
          { 
            // The HUD message pulses in scale between 0.8 and 0.96, because triggerSine runs from
            // 0 to 2.
            float triggerSine = (((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 20)) + 1);
            TextContext multiplayerMessageContext = new TextContext();
            multiplayerMessageContext.SpriteBatch = spriteBatch;

            multiplayerMessageContext.Font = MiGMadnessGame.FontManager.Heading3;
            multiplayerMessageContext.Color = new Color((int)Color.White.R, Color.White.G, Color.White.B, (int)TransitionAlpha);

            multiplayerMessageContext.Scale = MathHelper.Lerp(0.8f, 0.88f, triggerSine);
            LayoutManager.DrawText(multiplayerMessageContext, 0, playerHighlightTextPosition, PointAlignment.TopCenter, renderPlayer.HUDMessage);
          }

          // restore the shared text context
          _textContext.Color = new Color((int)Color.Black.R, Color.Black.G, Color.Black.B, (int)TransitionAlpha);
          _textContext.Scale = 0.7f;
        }
      }
    }

    private AircraftInGame GetAircraftForPlayer(Player player)
    {
      return GetAircraftForPlayer(player, false);
    }

    /// <summary>
    /// Returns the aircraft in the player's slot; with activeOnly set, an inactive player gives
    /// null.
    /// </summary>
    private AircraftInGame GetAircraftForPlayer(Player player, bool activeOnly)
    {
      AircraftInGame result = null;
      PlayerIndex playerIndex = player.PlayerIndex;
      if (!activeOnly || player.Active)
      {
        result = _playerAircraft[(int)player.PlayerIndex];
      }
      return result;
    }

    /// <summary>
    /// Draws the gameplay screen.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
      // Clears the whole viewport, places the skybox on the camera, renders the scene, then the
      // HUD and any transition fade.
      Viewport vp = MiGMadnessGame.EntireViewport;
      ScreenManager.Game.GraphicsDevice.Viewport = vp;
      ScreenManager.Game.GraphicsDevice.Clear(_clearColor);

      
      // The skybox turns with the camera's X position: camera X of 100 gives -50 degrees about Y.
      float skyFactor = -MiGMadnessGame.PlayerManager.Camera.Position.X / 2;
      
      _skybox.Position = MiGMadnessGame.PlayerManager.Camera.Position;
      _skybox.Rotation.Y = MathHelper.ToRadians(skyFactor);
      _skybox.CalcWorldMatrix();

      
      Scene.Render();

      // The HUD is skipped whenever the screen is not active, for example under the pause menu.
      if (IsActive)
        RenderHUD(gameTime);

      // If the game is transitioning on or off, fade it out to black.
      if (TransitionPosition > 0)
      {
        // The fade strength is 255 - TransitionAlpha, so an opaque screen gets no fade.
        ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
      }
    }

    protected virtual void HandleCollisions(GameTime gameTime)
    {
      // For every aircraft that is not exploding and renders itself, gathers neighbours from the
      // geo grid. Human aircraft in normal flight then collect nearby pickups and, with Pyro, ram
      // enemies; every aircraft then checks projectiles among its neighbours.
      int collisionCounter = 0;

      for (int aircraftIndex = 0; aircraftIndex < _world.Aircraft.Count; aircraftIndex++)
      {
        // Counts one step per aircraft and one per neighbour checked; the peak goes into
        // _topCollisionIterationsCount.
        collisionCounter++;
        AircraftInGame aircraft = _world.Aircraft[aircraftIndex] as AircraftInGame;
        if (aircraft.AircraftState != AircraftState.Exploding &&
            (aircraft.RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf)
        {
          GeoGridItems geoGridItems = aircraft.GeoGridItems;
          // Neighbours are taken within two grid cells; the aircraft removes itself from its own
          // list before storing it.
          _world.GeoGridManager.GetItemsRadius(aircraft.GeoGridReference, _world.GeoGridManager.GridSize * 2, ref geoGridItems);
          geoGridItems.Remove(aircraft);
          aircraft.GeoGridItems = geoGridItems;

          if (aircraft.HasHumanPilot)
          {

            // calc player plane class collisions with rocket and health pickups
            HumanPilot aircraftPilot = aircraft.Pilot as HumanPilot;

            if (aircraft.AircraftState == AircraftState.NormalFlight &&
                (aircraft.RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf)
            {
              // rocket pickup collisions
              for (int pickupIndex = 0; pickupIndex < _ammoPickups.Count; pickupIndex++)
              {
                // check collision with player aircraft
                RocketPickup secondaryAmmoPickup = _ammoPickups[pickupIndex] as RocketPickup;
                Vector3 posDiff = aircraft.WorldPosition - secondaryAmmoPickup.WorldPosition;
                float posDist = posDiff.Length();
                // An aircraft tests ammo pickups only while it has room below RocketCap.
                int remainingPickupClaim = Constants.RocketCap - aircraft.SecondaryAmmo;
                if ((posDist < 12) && (remainingPickupClaim > 0))
                {
                  if (aircraft.Collide(secondaryAmmoPickup, true))
                  {
                    // The aircraft takes as much as it can hold and the pickup keeps the rest; it
                    // is recycled only when emptied.
                    int biteSize = Math.Min(secondaryAmmoPickup.Value, Constants.RocketCap - aircraft.SecondaryAmmo);
                    secondaryAmmoPickup.Value -= biteSize;
                    aircraft.TakeAmmo(biteSize);
                    secondaryAmmoPickup.Recycled = (secondaryAmmoPickup.Value <= 0);
                  }
                  else
                  {
                    // posDiff points from the pickup to the aircraft, so a near miss pulls the
                    // pickup toward the aircraft, capped with Constrain(20f).
                    if (posDiff != Vector3.Zero)
                    {
                      posDiff.Normalize();
                      Vector3 posMove = posDiff * 20f;
                      secondaryAmmoPickup.Velocity += posMove;
                      secondaryAmmoPickup.Velocity = secondaryAmmoPickup.Velocity.Constrain(20f);
                    }
                  }
                }
              }

              // health pickup collisions
              for (int pickupIndex = 0; pickupIndex < _healthPickups.Count; pickupIndex++)
              {
                // check collision with player aircraft
                HealthPickup healthPickup = _healthPickups[pickupIndex] as HealthPickup;
                Vector3 posDiff = aircraft.WorldPosition - healthPickup.WorldPosition;
                float posDist = posDiff.Length();
                float remainingPickupClaim = 1 - aircraft.Life;
                if ((posDist < 12) && (remainingPickupClaim > 0))
                {
                  if (aircraft.Collide(healthPickup, true))
                  {
                    // Health pickups work the same way: pickup value 1/16 (0.0625) and life 0.97
                    // give a bite of 0.03, leaving 0.0325 on the pickup, which stays out.
                    float biteSize = Math.Min(healthPickup.Value, remainingPickupClaim);
                    healthPickup.Value -= biteSize;
                    aircraft.TakeHealth(biteSize);
                    healthPickup.Recycled = (healthPickup.Value <= 0);
                  }
                  else
                  {
                    if (posDiff != Vector3.Zero)
                    {
                      posDiff.Normalize();
                      Vector3 posMove = posDiff * 20f;
                      healthPickup.Velocity += posMove;
                      healthPickup.Velocity = healthPickup.Velocity.Constrain(20f);
                    }
                  }
                }
              }

              // powerup pickup collisions
              for (int pickupIndex = 0; pickupIndex < _powerupPickups.Count; pickupIndex++)
              {
                // check collision with player aircraft
                PowerupPickup powerupPickup = _powerupPickups[pickupIndex] as PowerupPickup;
                Vector3 posDiff = aircraft.WorldPosition - powerupPickup.WorldPosition;
                float posDist = posDiff.Length();
                // Powerup pickups are claimed whole on contact, with no capacity test, and replace
                // whatever the aircraft holds via TakePowerup.
                if (posDist < 12)
                {
                  if (aircraft.Collide(powerupPickup, true))
                  {
                    aircraft.TakePowerup(powerupPickup.Value, powerupPickup.LifeOnActivation);
                    powerupPickup.Recycled = true;
                    switch (powerupPickup.Value)
                    {
                      case PowerupType.Ammo:
                        string ammo;
                        // The Ammo message names the weapon of the powerup active after
                        // TakePowerup: Missiles, Mortar or Rockets.
                        if (aircraft.ActivePowerup != null) switch (aircraft.ActivePowerup.Value)
                          {
                            case PowerupType.Missile: ammo = "Missiles"; break;
                            case PowerupType.Mortar: ammo = "Mortar"; break;
                            default: ammo = "Rockets"; break;
                          }
                        else
                        {
                          ammo = "Rockets";
                        }
                        AddHypeMessage(powerupPickup.WorldPosition, aircraft, ammo + " full & Gun cooldown");
                        break;
                      case PowerupType.ExtraLife: AddHypeMessage(powerupPickup.WorldPosition, aircraft, "Extra Life"); break;
                      case PowerupType.Pyro: AddHypeMessage(powerupPickup.WorldPosition, aircraft, "Pyro", "You're invulnerable, and DEADLY."); break;
                      case PowerupType.CannonX1: AddHypeMessage(powerupPickup.WorldPosition, aircraft, "Gatling Cannon", "Fire with ", "+"); break;
                      case PowerupType.GunsX3: AddHypeMessage(powerupPickup.WorldPosition, aircraft, "Triple shot", "Fire with ", "+"); break;
                      case PowerupType.GunsX4: AddHypeMessage(powerupPickup.WorldPosition, aircraft, "Quad shot", "Fire with ", "+"); break;
                      case PowerupType.CannonX5: AddHypeMessage(powerupPickup.WorldPosition, aircraft, "Shotty", "Fire with ", "+"); break;
                      case PowerupType.Missile: AddHypeMessage(powerupPickup.WorldPosition, aircraft, "Homing Missiles", "Launch with ", "*"); break;
                      case PowerupType.Mortar: AddHypeMessage(powerupPickup.WorldPosition, aircraft, "Mortar", "Deploy with ", "*"); break;
                    }
                  }
                  else
                  {
                    if (posDiff != Vector3.Zero)
                    {
                      posDiff.Normalize();
                      Vector3 posMove = posDiff * 20f;
                      powerupPickup.Velocity += posMove;
                      powerupPickup.Velocity = powerupPickup.Velocity.Constrain(20f);
                    }
                  }

                }
              }

              // pyromaniac collisions
              if (aircraft.ActivePowerup != null)
              {
                // With Pyro, ramming any AI aircraft in normal flight that renders itself deals
                // AircraftPyromaniacDamage; the score goes to the player only when the pilot is a
                // HumanPilot, and always to the team.
                if (aircraft.ActivePowerup.Value == PowerupType.Pyro)
                {
                  for (int targetIndex = 0; targetIndex < aircraft.GeoGridItems.Count; targetIndex++)
                  {
                    IEntity collisionEntity = aircraft.GeoGridItems[targetIndex];
                    AircraftInGame aircraft1 = collisionEntity as AircraftInGame;
                    if (aircraft1 != null && !aircraft1.HasHumanPilot && aircraft1.AircraftState == AircraftState.NormalFlight &&
                        (aircraft1.RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf)
                    {
                      bool collided = aircraft.Collide(aircraft1, true);
                      if (collided)
                      {
                        // destroy target
                        aircraft1.TakeDamage(Constants.AircraftPyromaniacDamage, aircraft, false);
                        
                        MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Crunch, aircraft);

                        if (aircraftPilot != null)
                        {
                          Player player = MiGMadnessGame.PlayerManager[aircraftPilot.PlayerIndex];
                          player.Stats.AddScore(Constants.PyromaniacHitScore);
                          player.ScoreHighlight = 1f;
                        }
                        _world.TeamsList[aircraft.TeamAsIndex].Stats.AddScore(Constants.PyromaniacHitScore);
                      }
                    }
                  }
                }
              }
            }
          }

          // calc aircraft collisions with projectiles
          for (int targetIndex = 0; targetIndex < aircraft.GeoGridItems.Count; targetIndex++)
          {
            collisionCounter++;
            IEntity collisionEntity = aircraft.GeoGridItems[targetIndex];

            // Only neighbours that are projectiles and not aircraft are checked, and only when
            // flagged Used and not fired by this aircraft.
            IProjectile projectile = collisionEntity as IProjectile;
            AircraftInGame aircraft2 = collisionEntity as AircraftInGame;
            if (aircraft2 == null)
            {
              if (projectile != null)
              {
                if (projectile.Used)
                {
                  AircraftInGame projectileOwner = projectile.Owner as AircraftInGame;
                  if (projectileOwner != aircraft)
                  {
                    bool projectileHasCollided = projectile.Collide(aircraft, true);
                      
                    if (projectileHasCollided)
                    {
                      // Invulnerable projectiles keep going after a hit; others detonate.
                      if (!projectile.IsInvulnerable) projectile.Detonate();
                      int scoreHit = 0;
                      bool isExplosionDamage = false;
                      // An exploding or invulnerable aircraft takes no damage and produces no
                      // score or hit counts, though the projectile still detonates.
                      if (aircraft.AircraftState != AircraftState.Exploding && !aircraft.IsInvulnerable)
                      {
                        // Score per hit depends on projectile type; HiddenProjectile counts as
                        // area damage, and any other type scores 0.
                        if (projectile is Rocket)
                          scoreHit = Constants.RocketHitScore;
                        else if (projectile is Bullet)
                          scoreHit = Constants.BulletHitScore;
                        else if (projectile is HiddenProjectile)
                        {
                          isExplosionDamage = true;
                          scoreHit = Constants.AreaDamageHitScore;
                        }
                          

                        // Allied hits deal damage only when the FriendlyFire setting is on; damage
                        // is projectile damage times _world.ModifierDamage.
                        bool isFriendlyFire = projectileOwner.Team == aircraft.Team;
                        if (!isFriendlyFire || MiGMadnessGame.Settings.FriendlyFire)
                        {
                          if (isExplosionDamage)
                          {
                            aircraft.TakeDamage(projectile.Damage * _world.ModifierDamage, projectile.Owner, false);
                            MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Crunch, aircraft);
                          }
                          else
                            aircraft.TakeDamage(projectile.Damage * _world.ModifierDamage, projectile.Owner, true);
                        }

                        HumanPilot projectileOwnerPilot = null;
                        Player projectileOwnerPlayer = null;
                        if (projectileOwner.HasHumanPilot)
                        {
                          projectileOwnerPilot = projectileOwner.Pilot as HumanPilot;
                          projectileOwnerPlayer = MiGMadnessGame.PlayerManager[projectileOwnerPilot.PlayerIndex];
                        }
                       

                        // Allied hits with FriendlyFire on cost the shooter and the shooter's team
                        // the hit score and add a team-damage count; enemy hits credit the score
                        // and a hit count, except area damage, which adds no player hit count.
                        if (isFriendlyFire)
                        {
                          if (MiGMadnessGame.Settings.FriendlyFire)
                          {
                            if (projectileOwnerPlayer != null)
                            {
                              projectileOwnerPlayer.Stats.AddTeamDamage();
                              projectileOwnerPlayer.Stats.AddScore(-scoreHit);
                            }
                            _world.TeamsList[projectileOwner.TeamAsIndex].Stats.AddScore(-scoreHit);
                          }
                        }
                        else
                        {
                          if (projectileOwnerPilot != null)
                          {
                            if (!isExplosionDamage)
                              projectileOwnerPlayer.Stats.AddBulletHitsFor();
                            projectileOwnerPlayer.Stats.AddScore(scoreHit);
                            projectileOwnerPlayer.ScoreHighlight = 1f;
                          }
                          _world.TeamsList[projectileOwner.TeamAsIndex].Stats.AddBulletHitsFor();
                          _world.TeamsList[projectileOwner.TeamAsIndex].Stats.AddScore(scoreHit);
                        }
                        // Hits against are counted for the struck aircraft and its team on every
                        // hit that passed the invulnerability test, even allied hits with
                        // FriendlyFire off.
                        if (aircraft.HasHumanPilot)
                        {
                          HumanPilot aircraftPilot = aircraft.Pilot as HumanPilot;
                          Player player = MiGMadnessGame.PlayerManager[aircraftPilot.PlayerIndex];
                          player.Stats.AddBulletHitsAgainst();
                        }
                        _world.TeamsList[aircraft.TeamAsIndex].Stats.AddBulletHitsAgainst();
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      if (collisionCounter > _topCollisionIterationsCount)
      {
        _topCollisionIterationsCount = collisionCounter;
      }
    }

    /// <summary>
    /// Used to generate damage to an aircraft that is colliding with another aircraft
    /// </summary>
    /// <param name="gameTime"></param>
    /// <param name="aircraft"></param>
    private void DoAircraftCollision(GameTime gameTime, AircraftInGame aircraft)
    {
      aircraft.TakeDamage(Constants.AircraftCollisionDamagePerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds, null, true);
    }

    #endregion

    #region Media/Data Load & Unload

    public override void Shutdown()
    {
      // Drops references to world, aircraft, skybox, clouds, Director and pools, silences and
      // disposes the scene, then forces a garbage collection.
      base.Shutdown();
      _world = null;

      _playerAircraft = new AircraftInGame[4];
      _skybox = null;
      _cloudManagerBackground = null;
      _cloudManagerForeground = null;
      _playDirector = null;
      _powerupPickups = null;
      _healthPickups = null;
      _ammoPickups = null;
      _hypeMessages = null;

      if (Scene != null)
      {
        Scene.Silence();
        Scene.Dispose();
        Scene = null;
      }

      
      GC.Collect();
    }

    /// <summary>
    /// Loads graphics content for this screen. This uses the shared ContentManager
    /// provided by the Game class.
    /// </summary>
    public override void LoadContent()
    {
      // Scene content loads first, then the HUD textures and the message system's content.
      Scene.LoadContent();
      _scoreBoxTexture = MiGMadnessGame.ContentManager.Load<Texture2D>(@"Content/Textures/Panel");
      _threatDirection = MiGMadnessGame.ContentManager.Load<Texture2D>(@"Content/Textures/ThreatDirection");
      _blankTexture = MiGMadnessGame.ContentManager.Load<Texture2D>(@"Content/Textures/Blank");
      _overheatedTexture = MiGMadnessGame.ContentManager.Load<Texture2D>(@"Content/Textures/Overheated");
      _powerupBlankTexture = MiGMadnessGame.ContentManager.Load<Texture2D>(@"Content/Textures/PowerUp-blank");

      _gameMessageSystem.DoLoadContent();
      GC.Collect();
    }
    #endregion Media/Data Load & Unload

    public void PlayerAircraft_EjectsPowerup(object sender, PowerupEventArgs e)
    {
      // Turns a powerup ejected by a player aircraft into a pickup launched behind it, keeping the
      // life the event reports.
      AircraftInGame aircraft = (AircraftInGame)sender;
      PowerupType powerupType = e.PowerupType;
      float lifeOnActivation = e.Life;
      SpawnEjectedPowerupPickup(aircraft, powerupType, lifeOnActivation);
    }

    /// <summary>
    /// Dispatched when the player aircraft dies
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="e">Event arguments</param>
    public void PlayerAircraft_SceneItemDies(object sender, SceneItemEventArgs e)
    {
      // Handles a finished death: updates stats, lives and kills, then respawns the aircraft if
      // lives remain.
      AircraftInGame aircraft = e.SceneItem as AircraftInGame;
      if (aircraft != null)
      {
        AircraftInGame killerAircraft = null;
        Player player = null;
        if (aircraft.HasHumanPilot)
        {
          HumanPilot pilot = (HumanPilot)aircraft.Pilot;
          player = MiGMadnessGame.PlayerManager[pilot.PlayerIndex];
          player.Stats.AddDeath(false);
          // Lives never drop below 0; a player with 2 lives goes to 1 and respawns, one with 1
          // goes to 0 and does not.
          if (player.Lives > 0)
          {
            player.Lives -= 1;
          }
          if (Constants.ResetRocketAwardProgressOnDeath) player.Stats.ResetRocketProgress();

          // In co-op a player left with no lives gets a 5 second message saying that defeating the
          // enemy brings the rescue.
          if (MiGMadnessGame.PlayerManager.IsCoop && player.Lives == 0)
          {
            _gameMessageSystem.EnqueueMessage(
              new GenericTextMessage(_gameMessageSystem, MessageAnimationStyle.PlayerInGame, 5f, string.Format("Defeat the enemy to rescue \"{0}\"", player.Name), 1f, SoundCues.Message)
              );
          }
        }

        _world.TeamsList[aircraft.TeamAsIndex].Stats.AddDeath(false);
        if (e.Killer != null)
        {
          killerAircraft = e.Killer as AircraftInGame;
          if (killerAircraft != null)
          {
            _world.TeamsList[killerAircraft.TeamAsIndex].Stats.AddKill();
          }
        }

        if (player != null)
        {
          if ((player.Lives > 0))
          {
            // In co-op with living teammates, the aircraft reappears
            // CoopSeperationLeashAWOLDistance behind the living players' centre, away from the
            // threat or enemy centre; otherwise it uses the 70 to 150 unit respawn away from
            // enemies.
            if (MiGMadnessGame.PlayerManager.IsCoop && _world.CenterOfPlayersAlive != null)
            {
              Vector3 restockSpot;
              restockSpot = _world.CenterOfPlayersAlive.Value;

              Vector3 respawnDirection;

              if (_world.CenterOfEnemyThreats != null)
                respawnDirection = _world.CenterOfEnemyThreats.Value;
              else if (_world.CenterOfEnemyAlive != null)
                respawnDirection = _world.CenterOfEnemyAlive.Value;
              else
                respawnDirection = restockSpot;
              float moveDirection = 0f;
              Vector3 moveVector = (respawnDirection - restockSpot);
              if (moveVector != Vector3.Zero)
              {
                moveVector.Normalize();
                restockSpot -= moveVector * Constants.CoopSeperationLeashAWOLDistance;
                moveDirection = MathHelperExtended.DegreesFromVector(-moveVector);
              }
              RespawnPlayerAircraft(aircraft, restockSpot, moveDirection, false, true, true);
            }
            else
              RespawnPlayerAircraft(aircraft, false, true, true);
            
            
          }
        }
      }
    }

    private void PlayerAircraft_OnSceneItemDying(object sender, SceneItemEventArgs e)
    {
      // While a player aircraft is dying it scatters its pickups, leaves the geo grid, drops its
      // neighbour list so collisions stop finding it, and resets the player's HUD tip.
      AircraftInGame aircraft = e.SceneItem as AircraftInGame;
      SpawnAircraftPickups(aircraft);
      _world.GeoGridManager.UnregisterFromGrid(aircraft);
      aircraft.GeoGridItems.Clear();
      aircraft.Player.ResetHUDTip();
    }
  }
}
