/*
 * Runs the enemy side of the game for one team: it pools AI aircraft, spawns them in waves, and
 * uses timers to decide when each wave begins and ends. Update drives the cycle. A warmup
 * countdown leads into StartWave, which queues the wave's aircraft from the WaveScript, and
 * StartFormation then releases them in batches. Each death reported to Aircraft_SceneItemDying
 * lowers the remaining count; at zero a cooldown runs before InitNextWave starts the next warmup.
 * Events announce each stage, and the wave timers feed the countdown and transition properties
 * read by callers.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using MiGMadness.Common;

using MiGMadness.SceneGraph;
using MiGMadness.Screens.Formations;
#endregion

namespace MiGMadness.Screens
{
    public class Director : PooledSceneItem<AircraftInGame>
    {
        #region Fields
        /// <summary>
        /// Applied to each AI aircraft's bullet and rocket ProjectileDamageScale when it is
        /// preloaded.
        /// </summary>
        private const float AIBulletDamageScale = 0.08f;
        private const float AIRocketDamageScale = 0.09f;
        private World _world;
        private Int32 _wave;
        /// <summary>
        /// Aircraft of the current wave not yet killed. It starts at the script's total when the
        /// wave starts, so it includes those still queued, and reaching zero is what ends the wave.
        /// </summary>
        private Int32 _remainingAircraftCount = 0;
        private float _averageRocketsPerPlaneCount;
        /// <summary>
        /// Aircraft of the current wave not yet spawned; each StartFormation result is subtracted
        /// from it.
        /// </summary>
        private Int32 _queuedAircraftCount = 0;
        /// <summary>
        /// Seconds until the next formation may spawn; it is only set while aircraft remain queued.
        /// </summary>
        private float _timeToNextFormation = 0;
        private float _waveTimeTaken = 0;
        /// <summary>
        /// Both wave timers count down in seconds. InitNextWave, HandleBeginWaveCooldownEvent and
        /// StartWave each clear the timer they do not set, so at most one of them is nonzero.
        /// </summary>
        private float _waveWarmup = 0;
        private float _waveCooldown = 0;
        private float _waveBonusTime = 0;
        /// <summary>
        /// Supplies the per-wave totals, formation size and delay, ace share, rocket average and
        /// bonus time once its Wave is set; every read here comes after Wave has been set to _wave.
        /// </summary>
        private WaveScript _waveScript;

        WedgeDownFormation _wedgeDownFormation;
        WedgeUpFormation _wedgeUpFormation;
        WedgeRightFormation _wedgeRightFormation;
        WedgeLeftFormation _wedgeLeftFormation;
        LineDownFormation _lineDownFormation;
        LineUpFormation _lineUpFormation;
        LineRightFormation _lineRightFormation;
        LineLeftFormation _lineLeftFormation;
        CircleFormation _circleFormation;

        private Teams _team;

        /// <summary>
        /// Scratch list that StartFormation reuses for the aircraft placed by one formation; it is
        /// cleared before and after each use.
        /// </summary>
        private List<AircraftInGame> _newFormationAircraft = new List<AircraftInGame>(MiGMadnessGame.Settings.EnemyAircraftMax);
        #endregion

        #region Properties

        // This is the time remaining in the warmup or countdown
        public float WaveWarmup { get { return _waveWarmup; } }

        // This is the percent time remaining in the warmup or countdown
        public float WaveWarmupPos 
        { 
            get 
            {
                // Fraction of the warmup already elapsed. Example: with WaveWarmupSeconds of 4 and
                // 1 second left, (4 - 1) / 4 = 0.75; once _waveWarmup is 0 this gives 1.
                return (MiGMadnessGame.Settings.WaveWarmupSeconds - _waveWarmup) / MiGMadnessGame.Settings.WaveWarmupSeconds;
            } 
        }

        // This is the transition value while in warmup or countdown
        // 0.0f is starting state, 1.0f is transitioned state
        public float WaveWarmupTransition
        {
            get
            {
                float value = 1.0f;

                // Returns exactly 1 whenever no warmup is running; otherwise it matches
                // WaveWarmupPos.
                if (_waveWarmup > 0.0f)
                {
                    value = 1.0f - (_waveWarmup / (float)MiGMadnessGame.Settings.WaveWarmupSeconds);
                }

                return value;
            }
        }
        // This is the time remaining in the cooldown
        public float WaveCooldown { get { return _waveCooldown; } }
        
        // This is the percent time remaining in the cooldown
        public float WaveCooldownPos
        {
            get
            {
                // Fraction of the cooldown already elapsed, computed the same way as
                // WaveWarmupPos.
                return (MiGMadnessGame.Settings.WaveCooldownSeconds - _waveCooldown) / MiGMadnessGame.Settings.WaveCooldownSeconds;
            }
        }

        // This is the transition value while in cooldown
        // 0.0f is starting state, 1.0f is transitioned state
        public float WaveCooldownTransition
        {
            get
            {
                float value = 1.0f;

                if (_waveCooldown > 0.0f)
                {
                    value = 1.0f - (_waveCooldown / (float)MiGMadnessGame.Settings.WaveCooldownSeconds);
                }

                return value;
            }
        }

        // This is the time bonus for the player(s) if they defeat the wave
        public float WaveBonusTime { get { return _waveBonusTime; } private set { _waveBonusTime = value; } }
        public Int32 Wave { get { return _wave; } }

        public bool IsInWaveWarmup
        {
            get { return _waveWarmup > 0.0f; }
        }

        public bool IsInWaveCooldown
        {
            get { return _waveCooldown > 0.0f; }
        }

        public bool IsBetweenWaves
        {
            // True during either countdown. StartWave zeroes both timers, and nothing here sets
            // them again while a wave is in progress.
            get { return SecondsToNextWave > 0.0f; }
        }

        public float SecondsToNextWave { get { return _waveCooldown + _waveWarmup; } }

        public Int32 CountdownSecond
        {
            get
            {
                Int32 count = 0;

                if (SecondsToNextWave > 0.0f)
                {
                    // Rounded up so any fraction of a second still counts as a whole one. Example:
                    // 2.1 seconds left gives 3, and 0.4 gives 1.
                    count = (Int32)Math.Ceiling(SecondsToNextWave);
                }

                return count;
            }
        }

        #endregion

        #region Events

        public event DirectorWaveDefeatedEventDelegate OnWaveDefeated;
        public event DirectorBeginWaveCooldownEventDelegate OnBeginWaveCooldown;
        /// <summary>
        /// OnNextWave fires when a warmup begins, and OnNextWaveStart fires when the wave's
        /// aircraft begin to be released.
        /// </summary>
        public event DirectorNextWaveEventDelegate OnNextWave;
        public event DirectorNextWaveEventDelegate OnNextWaveStart;

        #endregion

        #region Methods

        public override void LoadContent()
        {
            base.LoadContent();

            _waveScript.OnCreateDevice();
        }

        public Director(World world, Teams team)
            : base()
        {
            _world = world;
            _team = team;

            _waveScript = new WaveScript();

            _wedgeDownFormation = new WedgeDownFormation(this);
            _wedgeUpFormation = new WedgeUpFormation(this);
            _wedgeRightFormation = new WedgeRightFormation(this);
            _wedgeLeftFormation = new WedgeLeftFormation(this);
            _lineDownFormation = new LineDownFormation(this);
            _lineUpFormation = new LineUpFormation(this);
            _lineRightFormation = new LineRightFormation(this);
            _lineLeftFormation = new LineLeftFormation(this);
            _circleFormation = new CircleFormation(this);

            // The team, world and wave script are set before Init because Init preloads the pool,
            // which calls CreateItem and ConfigurePreloadedItem, and both read _team and _world.
            Init(MiGMadnessGame.Settings.EnemyAircraftMax, true);

            // Reset runs last so that _wave starts one below StartWave, which Update treats as no
            // wave having started yet.
            Reset();
        }

        /// <summary>
        /// Fired when a wave is defeated.
        /// <para>Inheritors may override this method to deal with the event.
        /// If doing so, calling the base class HandleWaveDefeatedEvent is optional.</para>
        /// </summary>
        protected virtual void HandleWaveDefeatedEvent()
        {
            // Positive when the wave took longer than its bonus time, negative when it was beaten
            // with time to spare. The aircraft count slot of the event args is passed as 0.
            var timeOverBonus = _waveTimeTaken - WaveBonusTime;
            if (OnWaveDefeated != null)
            {
                OnWaveDefeated.Invoke(this, new DirectorEventArgs(_wave, 0, timeOverBonus));
            }
        }

        /// <summary>
        /// Fired when a wave cooldown begins.
        /// <para>Inheritors may override this method to deal with the event.
        /// If doing so, calling the base class HandleBeginWaveCooldownEvent is optional.</para>
        /// </summary>
        protected virtual void HandleBeginWaveCooldownEvent()
        {
            if (OnBeginWaveCooldown != null)
            {
                OnBeginWaveCooldown.Invoke(this, new DirectorEventArgs(_wave, 0, _waveTimeTaken));
            }

            // The cooldown is set after the event fires; clearing the warmup keeps only one timer
            // running.
            _waveCooldown = MiGMadnessGame.Settings.WaveCooldownSeconds;
            _waveWarmup = 0.0f;
        }

        /// <summary>
        /// Fired when a next wave is ready.
        /// <para>Inheritors may override this method to deal with the event.
        /// If doing so, calling the base class HandleNextWaveEvent is optional.</para>
        /// </summary>
        protected virtual void HandleNextWaveEvent()
        {
            if (OnNextWave != null)
            {
                // Fired from InitNextWave as the warmup begins. TotalAircraftCount already
                // reflects the new wave, but WaveBonusTime still holds the previous wave's value,
                // because only StartWave recomputes it.
                OnNextWave.Invoke(this, new DirectorEventArgs(_wave, _waveScript.TotalAircraftCount, WaveBonusTime));
            }
        }

        protected virtual void HandleNextWaveStartEvent()
        {
            if (OnNextWaveStart != null)
            {
                // Fired from StartWave after the new bonus time and counts are in place.
                OnNextWaveStart.Invoke(this, new DirectorEventArgs(_wave, _waveScript.TotalAircraftCount, WaveBonusTime));
            }
        }

        public void Reset()
        {
            // Back up before first wave... its called start wave for some reason
            _wave = MiGMadnessGame.Settings.StartWave - 1;
            _waveScript.Wave = _wave;
            _remainingAircraftCount = 0;
            _averageRocketsPerPlaneCount = 0;
            _queuedAircraftCount = 0;
            _timeToNextFormation = 0;
            _waveWarmup = 0;
            _waveCooldown = 0;
            _waveTimeTaken = 0;
            _waveBonusTime = 0;

            // Forces every live aircraft out of play: each one is zeroed, hidden, unregistered
            // from the world and grid, then recycled. The loop reads slot 0 each time and ends
            // only because Recycle removes the item from the child list.
            while (Count > 0)
            {
                var ai = this[0] as AircraftInGame;

                ai.Life = 0;
                ai.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderNoneAndUpdateNone;

                _world.UnregisterEntity(ai);
                _world.GeoGridManager.UnregisterFromGrid(ai);
                Recycle(ai);
            }
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Moves to the next wave number and starts its warmup. The aircraft counts stay zero until
        /// StartWave fills them when the warmup runs out.
        /// </summary>
        public void InitNextWave()
        {
            _wave++;

            _waveScript.Wave = _wave;

            // Reset vars for this wave
            _remainingAircraftCount = 0;
            _averageRocketsPerPlaneCount = 0;
            _queuedAircraftCount = 0;
            _timeToNextFormation = 0;
            _waveCooldown = 0;
            _waveWarmup = MiGMadnessGame.Settings.WaveWarmupSeconds;

            HandleNextWaveEvent();
        }

        /// <summary>
        /// Called from Update when the warmup expires. It resets the timers and the elapsed wave
        /// time, then loads this wave's totals.
        /// </summary>
        private void StartWave()
        {
            _waveWarmup = 0;
            _waveCooldown = 0;
            _waveTimeTaken = 0;
            _timeToNextFormation = 0;

            // Reset vars for this wave
            _waveScript.Wave = _wave;
            _remainingAircraftCount = _waveScript.TotalAircraftCount;
            // Scales the bonus down as more players are active. Example: 1 player gives Lerp(1,
            // 0.33, 0) = 1; 2 players give 1 - 0.67 / 3, about 0.777; 4 players give 0.33.
            float multiplierByPlayerCount = MathHelper.Lerp(1.0f, 0.33f, (float)(MiGMadnessGame.PlayerManager.PlayersActiveCount - 1) / 3.0f);
            _waveBonusTime = _waveScript.BonusTime * multiplierByPlayerCount;
            // At this point every aircraft of the wave is both remaining and queued. Formations
            // then drain the queue, while deaths drain the remaining count.
            _queuedAircraftCount = _remainingAircraftCount;
            _averageRocketsPerPlaneCount = _waveScript.AverageAIRocketCount;

            HandleNextWaveStartEvent();
        }

        /// <summary>
        /// Asks a randomly chosen formation object to place aircaftInFormation aircraft into
        /// _newFormationAircraft. It then shares rockets and ace settings among the aircraft that
        /// were placed, and returns how many were placed.
        /// </summary>
        private Int32 StartFormation(Int32 aircaftInFormation, Int32 aceAircraftInFormation)
        {
            _newFormationAircraft.Clear();

            Vector3 worldCenter;
            // Formations are centred on the living players' centre, or on the origin when no
            // centre is available, and always sit at the fixed aircraft Z.
            if (_world.CenterOfPlayersAlive.HasValue)
            {
                worldCenter = _world.CenterOfPlayersAlive.Value;
            }
            else
            {
                worldCenter = Vector3.Zero;
            }
            worldCenter.Z = Constants.AircraftPositionCentreZ;

            Int32 aircraftCreated = 0;

            // Choose formation
            Int32 randomFormationsUpper = 8;
            // Small formations draw only from the eight wedge and line cases. Larger formations in
            // waves under 15 aircraft add one more value, and bigger waves widen the range so that
            // every draw above 8 falls to the circle.
            if (aircaftInFormation <= 4)
            {
                randomFormationsUpper = 8;
            }
            else if (_waveScript.TotalAircraftCount < 15)
            {
                randomFormationsUpper = 9;
            }
            else
            {
                randomFormationsUpper = 15;
            }

            // The bound is passed as upper + 1, which matches the exclusive upper bound the list
            // indexing below relies on. With 15, the circle's default case takes 7 of the 15
            // values; with 9, it takes 1.
            int pickFormation =  RandomHelper.GetRandomInt(1, randomFormationsUpper + 1);

            switch (pickFormation)
            {
                case 1:
                    _wedgeLeftFormation.Setup(_newFormationAircraft,
                        worldCenter,
                        aircaftInFormation, 0);
                    break;

                case 2:
                    _wedgeRightFormation.Setup(_newFormationAircraft,
                        worldCenter,
                        aircaftInFormation, 0);
                    break;

                case 3:
                    _wedgeUpFormation.Setup(_newFormationAircraft,
                        worldCenter,
                        aircaftInFormation, 0);
                    break;

                case 4:
                    _wedgeDownFormation.Setup(_newFormationAircraft,
                        worldCenter,
                        aircaftInFormation, 0);
                    break;

                case 5:
                    _lineLeftFormation.Setup(_newFormationAircraft,
                        worldCenter,
                        aircaftInFormation, 0);
                    break;

                case 6:
                    _lineRightFormation.Setup(_newFormationAircraft,
                        worldCenter,
                        aircaftInFormation, 0);
                    break;

                case 7:
                    _lineUpFormation.Setup(_newFormationAircraft,
                        worldCenter,
                        aircaftInFormation, 0);
                    break;

                case 8:
                    _lineDownFormation.Setup(_newFormationAircraft,
                        worldCenter,
                        aircaftInFormation, 0);
                    break;

                default:
                    _circleFormation.Setup(_newFormationAircraft,
                        worldCenter,
                        aircaftInFormation, 0);
                    break;
            }

            // Counts what Setup actually put in the list rather than the number requested; this is
            // the figure the caller subtracts from the queue.
            aircraftCreated = _newFormationAircraft.Count();

            // Spread rockets
            var aircraftForRockets = _newFormationAircraft.ToList();
            // Rockets for the whole formation, rounded to a whole number. Example: 4 aircraft at
            // 0.6 rockets each gives 2.4, so 2 rockets.
            var rockets = (Int32)Math.Round(aircraftCreated * this._averageRocketsPerPlaneCount, 0);
            var planesRemaining = aircraftForRockets.Count;

            // Each rocket goes to a random plane. A plane that reaches RocketCapAI leaves the
            // candidate list, and any rockets left once every plane is capped are dropped.
            // ConfigureItem resets SecondaryAmmo to 0 each time Add hands out an aircraft.
            while (rockets > 0 && planesRemaining > 0)
            {
                var testPlaneRocket = RandomHelper.GetRandomInt(0, planesRemaining);
                var rocketPlane = aircraftForRockets[testPlaneRocket];

                rocketPlane.SecondaryAmmo += 1;

                rockets--;
                if (rocketPlane.SecondaryAmmo >= Constants.RocketCapAI)
                {
                    aircraftForRockets.Remove(rocketPlane);
                    planesRemaining--;
                }
            }

            // Spread Ace AI Pilots
            var aircraftForPilots = _newFormationAircraft.ToList();
            var aceAircraftRemaining = aceAircraftInFormation;
            var aircraftRemaining = aircraftForPilots.Count;

            // Every aircraft gets either ace or normal settings, so no pooled aircraft keeps an
            // earlier formation's ace setup. Aces are drawn at random until aceAircraftRemaining
            // reaches zero, and the rest are taken in list order from slot 0.
            while (aircraftRemaining > 0)
            {
                if (aceAircraftRemaining > 0)
                {
                    int testPlaneAce = RandomHelper.GetRandomInt(0, aircraftRemaining);
                    var aceAircraft = aircraftForPilots[testPlaneAce];
                    var pilotAce = aceAircraft.Pilot as AIPilot;

                    aceAircraft.PlayerVehicle = PlayerVehicle.MIG15b;
                    aceAircraft.AircraftCharacteristics.ControlModel.MaxMoveSpeedPerSecond = Constants.AIMaxMoveSpeedPerSecondAce;
                    aceAircraft.AircraftCharacteristics.ControlModel.TurnVelocityMaxPerSecond = Constants.AITurnVelocityMaxPerSecondAce;
                    aceAircraft.ArmorEffectiveness = 1.0f;
                    pilotAce.FullThrottleMaxRangeScaleThreatFront = Constants.AIFullThrottleMaxRangeScaleThreatFrontAce;
                    pilotAce.AvoidAircraftCollisionDontManeuverChance = Constants.AIAvoidAircraftCollisionDontManeuverChanceAce;
                    pilotAce.ShootMaxRangeScaleThreatFront = Constants.AIShootMaxRangeScaleThreatFrontAce;
                    pilotAce.CruiseThrottle = Constants.AICruiseThrottleAce;
                    pilotAce.DodgeThrottle = Constants.AIDodgeThrottleAce;

                    aircraftForPilots.Remove(aceAircraft);

                    aircraftRemaining--;
                    aceAircraftRemaining--;
                }
                else
                {
                    var nonAceAircraft = aircraftForPilots[0];
                    var nonAcePilot = nonAceAircraft.Pilot as AIPilot;

                    nonAceAircraft.PlayerVehicle = PlayerVehicle.MIG15;
                    nonAceAircraft.AircraftCharacteristics.ControlModel.MaxMoveSpeedPerSecond = Constants.AIMaxMoveSpeedPerSecondNormal;
                    nonAceAircraft.AircraftCharacteristics.ControlModel.TurnVelocityMaxPerSecond = Constants.AITurnVelocityMaxPerSecondNormal;
                    nonAceAircraft.ArmorEffectiveness = 0.0f;
                    nonAcePilot.FullThrottleMaxRangeScaleThreatFront = Constants.AIFullThrottleMaxRangeScaleThreatFrontNormal;
                    nonAcePilot.AvoidAircraftCollisionDontManeuverChance = Constants.AIAvoidAircraftCollisionDontManeuverChanceNormal;
                    nonAcePilot.ShootMaxRangeScaleThreatFront = Constants.AIShootMaxRangeScaleThreatFrontNormal;
                    nonAcePilot.CruiseThrottle = Constants.AICruiseThrottleNormal;
                    nonAcePilot.DodgeThrottle = Constants.AIDodgeThrottleNormal;

                    aircraftForPilots.Remove(nonAceAircraft);

                    aircraftRemaining--;
                }
            }

            _newFormationAircraft.Clear();

            return aircraftCreated;
        }

        #region Overrides

        public override void Update(GameTime gameTime)
        {
            // base.Update runs the aircraft and returns dead, Recycled ones to the pool before the
            // wave logic reads the counts.
            base.Update(gameTime);

            if (_remainingAircraftCount <= 0)
            {
                // Wave defeated, let's count down

                if (_waveWarmup <= 0.0f && _waveCooldown <= 0.0f)
                {
                    // Both timers at zero mean one of two things. Either nothing has started since
                    // Reset, so _wave is still one below StartWave and the first warmup begins at
                    // once, or a wave has just ended and the cooldown starts.
                    if (_wave == MiGMadnessGame.Settings.StartWave - 1)
                    {
                        InitNextWave();
                    }
                    else
                    {
                        HandleBeginWaveCooldownEvent();
                    }
                }
                else if (_waveWarmup > 0.0f)
                {
                    // When the warmup runs out, StartWave fills the counts, so the next Update
                    // takes the wave-in-progress branch.
                    _waveWarmup -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (_waveWarmup <= 0.0f)
                    {
                        StartWave();
                    }
                }
                else if (_waveCooldown > 0.0f)
                {
                    // An expired cooldown leads into the next warmup, not straight into a wave.
                    _waveCooldown -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (_waveCooldown <= 0.0f)
                    {
                        // Input begin new wave
                        InitNextWave();
                    }
                }
            }
            else
            {
                // Wave in progress

                _waveTimeTaken += (float)gameTime.ElapsedGameTime.TotalSeconds;

                // A frame either counts down the formation delay or spawns a formation, never
                // both. Example: with 10 queued and FormationSize 4, full formations spawn 4, then
                // 4, then 2, with FormationStartDelay seconds between them; no delay is set after
                // the last batch.
                if (_timeToNextFormation > 0.0f)
                {
                    _timeToNextFormation -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                else if (_queuedAircraftCount > 0)
                {
                    Int32 aircaftInFormation = Math.Min(_queuedAircraftCount, _waveScript.FormationSize);
                    // Convert.ToInt32 rounds to the nearest integer, with ties going to even.
                    // Example: 5 aircraft at 25% aces gives 1.25, so 1 ace.
                    Int32 aceAircraftInFormation = System.Convert.ToInt32(aircaftInFormation * _waveScript.AceAircraftPercent);

                    _queuedAircraftCount -= StartFormation(aircaftInFormation, aceAircraftInFormation);
                    
                    if (_queuedAircraftCount > 0)
                    {
                        _timeToNextFormation = _waveScript.FormationStartDelay;
                    }
                }
            }

            // Tactical info is rebuilt every frame, in every phase of the wave cycle.
            this._world.BuildTacticalInfo();
        }

        #endregion

        #region PooledSceneItem Overrides

        /// <summary>
        /// Runs each time Add hands an aircraft out, so rockets left from an earlier life are
        /// cleared before StartFormation spreads new ones.
        /// </summary>
        public override void ConfigureItem(AircraftInGame item)
        {
            item.SecondaryAmmo = 0;
        }

        /// <summary>
        /// Runs once per aircraft during preloading and sets what stays fixed for the pooled
        /// aircraft: pilot, name, team, damage scales, and the dying and dies handlers. Example:
        /// index 0 on the Axis team is named MIG15-CPU-1. Life 0 and RenderNoneAndUpdateNone leave
        /// the aircraft dormant while it waits in the pool.
        /// </summary>
        public override void ConfigurePreloadedItem(AircraftInGame item, Int32 index)
        {
            PlayerVehicle playerVehicle;
            switch (_team)
            {
                case Teams.Allies: 
                    playerVehicle = PlayerVehicle.F86Sabre;
                    break;
                    
                case Teams.Axis:
                default:
                    playerVehicle = PlayerVehicle.MIG15;
                    break;
            }

            item.Pilot = new AIPilot();
            item.Name = playerVehicle.ToString() + "-CPU-" + (index+1).ToString();
            item.Team = _team;
            item.ShootSystem.ProjectileDamageScale = Director.AIBulletDamageScale;
            item.ShootSecondarySystem.ProjectileDamageScale = Director.AIRocketDamageScale;
            item.IsAffectedByGravity = false;

            item.OnSceneItemDying += Aircraft_SceneItemDying;
            item.OnSceneItemDies += Aircraft_SceneItemDies;

            item.Life = 0.0f;
            item.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderNoneAndUpdateNone;
        }

        /// <summary>
        /// Creates aircraft through AddRecycled and gives each one the same setup as
        /// ConfigurePreloadedItem, numbering the names from 1 by loop index.
        /// </summary>
        public void PreloadSquadron()
        {
            Capacity = MiGMadnessGame.Settings.EnemyAircraftMax;

            for (Int32 i = 0; i < MiGMadnessGame.Settings.EnemyAircraftMax; i++)
            {
                PlayerVehicle playerVehicle;
                switch (_team)
                {
                    case Teams.Allies:
                        playerVehicle = PlayerVehicle.F86Sabre;
                        break;

                    case Teams.Axis:
                    default:
                        playerVehicle = PlayerVehicle.MIG15;
                        break;
                }

                var ai = AddRecycled();

                ai.Pilot = new AIPilot();
                ai.Name = playerVehicle.ToString() + "-CPU-" + (i + 1).ToString();
                ai.Team = _team;
                ai.ShootSystem.ProjectileDamageScale = Director.AIBulletDamageScale;
                ai.ShootSecondarySystem.ProjectileDamageScale = Director.AIRocketDamageScale;
                ai.IsAffectedByGravity = false;

                ai.OnSceneItemDying += Aircraft_SceneItemDying;
                ai.OnSceneItemDies += Aircraft_SceneItemDies;

                ai.Life = 0.0f;
                ai.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderNoneAndUpdateNone;
            }
        }

        public override AircraftInGame CreateItem()
        {
            PlayerVehicle playerVehicle;
            switch (_team)
            {
                case Teams.Allies:
                    playerVehicle = PlayerVehicle.F86Sabre;
                    break;

                case Teams.Axis:
                default:
                    playerVehicle = PlayerVehicle.MIG15;
                    break;
            }

            // The nested Shape initializer sets RenderStyle on the Shape object the constructor
            // created, rather than assigning a new Shape.
            return new AircraftInGame(this._world, playerVehicle, 
                Vector3.Zero, null,
                MiGMadnessGame.Settings.BulletsPerAircraftAI, 1.0f, Constants.RocketCapAI)
                {
                    Shape =
                        {
                            RenderStyle = RenderStyle.DayNightCycle
                        }
                };
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs when an aircraft starts dying. It is pulled from the world and grid at once, its
        /// team's death and the killer's kill are recorded, and the wave counts it as gone.
        /// </summary>
        public void Aircraft_SceneItemDying(Object sender, SceneItemEventArgs e)
        {
            var ai = e.SceneItem as AircraftInGame;

            if (ai != null)
            {
                HandleChildSceneItemDying(ai, e.Killer as AircraftInGame);

                // :NOTE: We use Dying here to get rid of the deleteable item asap
                _world.UnregisterEntity(ai);
                _world.GeoGridManager.UnregisterFromGrid(ai);
                ai.GeoGridItems.Clear();
            }

            // While a wave is running, this is the only place the remaining count drops, so every
            // aircraft of the wave must die for the wave to end.
            _remainingAircraftCount--;

            AircraftInGame killer = null;

            // The death is recorded on the dead aircraft's own team stats.
            var waveStats = _world.TeamsList[ai.TeamAsIndex].Stats;

            waveStats.AddDeath(false);

            if (e.Killer != null)
            {
                killer = e.Killer as AircraftInGame;

                if (killer != null)
                {
                    // A human killer also earns a kill on that player's own stats, in addition to
                    // the team kill recorded below.
                    if (killer.HasHumanPilot)
                    {
                        var humanPilot = (HumanPilot)killer.Pilot;
                        // Up kills
                        MiGMadnessGame.PlayerManager[humanPilot.PlayerIndex].Stats.AddKill();
                    }

                    _world.TeamsList[killer.TeamAsIndex].Stats.AddKill();
                }
            }

            // Fires on the death that takes the count to zero. The cooldown itself starts on the
            // following Update, when both timers are found at zero.
            if (_remainingAircraftCount <= 0)
            {
                // Initial event fired when wave defeed
                HandleWaveDefeatedEvent();
            }
        }

        /// <summary>
        /// Runs once the aircraft is dead: it stops all flying, firing and sound, and only its
        /// children keep rendering and updating. Alongside this, the pool's item_OnSceneItemDies
        /// handler flags it Recycled, so the next Update returns it to the pool.
        /// </summary>
        public void Aircraft_SceneItemDies(Object sender, SceneItemEventArgs e)
        {
            var ai = e.SceneItem as AircraftInGame;

            if (ai != null)
            {
                ai.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderOnlyChildrenAndUpdateOnlyChildren;

                ai.AircraftState = AircraftState.Dead;
                ai.AircraftManeuver = AircraftManeuver.None;
                ai.Shooting = false;
                ai.ShootingSecondary = false;
                ai.Throttle = 0;
                ai.ExtraRevs = 0.0f;
                ai.Silence();
            }
        }

        #endregion

        #endregion

        public bool CanAwardExtraLife(Int32 wave)
        {
            // True only for waves 32 and 99.
            return (wave == 32 || wave == 99);
        }

    }
}
