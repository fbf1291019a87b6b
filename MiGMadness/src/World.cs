using System;
using System.Collections.Generic;
using MiGMadness.Common;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    /// <summary>
    /// The context for the AI entities
    /// </summary>
    public class World
    {
        /// <summary>
        /// Starting points for the vehicle rotation. RegisterEntity and UnregisterEntity overwrite
        /// them with the vehicle of the last aircraft on each team to pass through either method.
        /// </summary>
        private PlayerVehicle _lastAlliedVehicle = PlayerVehicle.F86Sabre;
        private PlayerVehicle _lastAxisVehicle = PlayerVehicle.MIG15;

        /// <summary>
        /// Allows us to control the difficulty-ness of the game by changing this
        /// value– a value of 1 is normal, and anything greater than one is increasingly
        /// more difficult. A value of 2 is a bit extreme, but it would still be humanly
        /// possible to keep up. A value of 3 is probably too much.
        /// </summary>
        private float _modifierSpeed = 1.0f;

        /// <summary>
        /// Allows us to control the difficulty-ness of the game by changing this
        /// value– a value of 1 is normal, and anything greater than one is increasingly
        /// more difficult. A value of 2 is a bit extreme, but it would still be humanly
        /// possible to keep up. A value of 3 is probably too much.
        /// </summary>
        private float _modifierRotation = 1.0f;

        /// <summary>
        /// Allows us to increase the modifier value to result in engines revving higher to increase
        /// the speed and offensive capacity (damage you do to the other). The larger the
        /// number the higher your damage do will be; however, your overall rotation/speed
        /// will have to be also high for you to reap the benefits of this multipier.
        /// </summary>
        private float _modifierExtraRevs = 1.0f;

        /// <summary>
        /// Increasing this value will make the entities loop more sharper and faster as
        /// this value is added to their pitch maneuvering.
        /// </summary>
        private float _modifierTurnRate = 1.0f;

        
        private float _AISecondaryShotChanceNovice = 0.993f;
        
        private float _AISecondaryShotChanceSkilled = 0.973f;

        private float _AIThrottleEvadeNovice = 0.75f;

        private float _AIThrottleEvadeSkilled = 1.0f;

        private float _cameraPositionStiffness = 5;

        private float _cameraPositionDamping = 1;

        private float _cameraPositionMass = 1;

        private float _ceilingAltitudeY = 250;

        private float _floorAltitudeY = -250;

        private float _altitudeWarningDistanceY = 50;

        /// <summary>
        /// These tactical caches are rebuilt by BuildTacticalInfo. Null means no aircraft qualified
        /// on the last build, and readers must handle that.
        /// </summary>
        private float? _boundingRadiusOfPlayersAlive = null;

        private Vector3? _centerOfPlayers = null;

        private Vector3? _centerOfPlayersAlive = null;

        private Vector3? _centerOfEnemyAlive = null;

        private Vector3? _centerOfEnemyThreats = null;
        
        /// <summary>
        /// Both leash ends are loaded from Constants in the constructor and loaded again on Reset.
        /// </summary>
        private float _coopSeperationLeashBegin;
        
        private float _coopSeperationLeashEnd;

        private GeoGridManager _geoGridManager;

        private List<IProjectile> _projectiles;

        private List<IAircraftEntity> _aircraft;

        private List<IAircraftEntity> _humanAircraft;

        private List<IAircraftEntity> _enemyAircraft;

        // This array is the set of teams and all their attributes
        private Team[] _teamsList;

        /// <summary>
        /// Gets the geo grid manager.
        /// </summary>
        public GeoGridManager GeoGridManager
        {
            get { return _geoGridManager; }
        }
        
        /// <summary>
        /// Gets or sets the coop seperation leash begin.
        /// </summary>
        /// <value>
        /// The coop seperation leash begin.
        /// </value>
        public float CoopSeperationLeashBegin
        {
            get { return _coopSeperationLeashBegin; }
            set { _coopSeperationLeashBegin = value; }
        }

        /// <summary>
        /// Gets or sets the coop seperation leash end.
        /// </summary>
        /// <value>
        /// The coop seperation leash end.
        /// </value>
        public float CoopSeperationLeashEnd
        {
            get { return _coopSeperationLeashEnd; }
            set { _coopSeperationLeashEnd = value; }
        }

        /// <summary>
        /// Gets the CoopSeperationLeashSpread.
        /// </summary>
        /// <value>
        /// The coop seperation leash spread.
        /// </value>
        public float CoopSeperationLeashSpread
        {
            // For example, begin 100 and end 160 give a spread of 60. The spread goes negative if
            // end is set below begin.
            get { return _coopSeperationLeashEnd - _coopSeperationLeashBegin; }
        }

        /// <summary>
        /// Gets the bounding radius for all players still alive.
        /// </summary>
        public float? BoundingRadiusOfPlayersAlive
        {
            get { return _boundingRadiusOfPlayersAlive; }
        }

        /// <summary>
        /// Gets the center position of all the players (alive and dead).
        /// </summary>
        public Vector3? CenterOfPlayers
        {
            get { return _centerOfPlayers; }
        }

        /// <summary>
        /// Gets the center position of all the players alive.
        /// </summary>
        public Vector3? CenterOfPlayersAlive
        {
            get { return _centerOfPlayersAlive; }
        }

        /// <summary>
        /// Gets the center of enemy alive.
        /// </summary>
        public Vector3? CenterOfEnemyAlive
        {
            get { return _centerOfEnemyAlive; }
        }

        /// <summary>
        /// Gets the center position of all the enemies threatening all the alive player.
        /// </summary>
        public Vector3? CenterOfEnemyThreats
        {
            get { return _centerOfEnemyThreats; }
        }

        /// <summary>
        /// Gets or sets the ceiling altitude Y value for players. If a player altitude Y is above this value you get to do the zoom-up mini-game. If they are below 
        /// the value you get the zoom-down mini-game.
        /// </summary>
        /// <value>
        /// The ceiling altitude.
        /// </value>
        public float CeilingAltitudeY
        {
            get { return _ceilingAltitudeY; }
            set { _ceilingAltitudeY = value; }
        }

        /// <summary>
        /// Gets or sets the floor altitude Y value for players that have activated the zoom-up mini-game.
        /// </summary>
        /// <value>
        /// The floor altitude.
        /// </value>
        public float FloorAltitudeY
        {
            get { return _floorAltitudeY; }
            set { _floorAltitudeY = value; }
        }

        /// <summary>
        /// Gets or sets the altitude warning distance Y.
        /// </summary>
        /// <value>
        /// The altitude warning distance Y.
        /// </value>
        public float AltitudeWarningDistanceY
        {
            get { return _altitudeWarningDistanceY; }
            set { _altitudeWarningDistanceY = value; }
        }

        /// <summary>
        /// Gets the last allied vehicle.
        /// </summary>
        public PlayerVehicle LastAlliedVehicle
        {
            get { return _lastAlliedVehicle; }
        }

        /// <summary>
        /// Gets the last axis vehicle.
        /// </summary>
        public PlayerVehicle LastAxisVehicle
        {
            get { return _lastAxisVehicle; }
        }

        /// <summary>
        /// Gets or sets the modifier speed.
        /// </summary>
        public float ModifierSpeed
        {
            get { return _modifierSpeed; }
            set { _modifierSpeed = value; }
        }

        /// <summary>
        /// Gets or sets the modifier rotation.
        /// </summary>
        public float ModifierRotation
        {
            get { return _modifierRotation; }
            set { _modifierRotation = value; }
        }

        /// <summary>
        /// Gets or sets the modifier extra revs.
        /// </summary>
        public float ModifierExtraRevs
        {
            get { return _modifierExtraRevs; }
            set { _modifierExtraRevs = value; }
        }

        /// <summary>
        /// Gets or sets the modifier turn rate.
        /// </summary>
        public float ModifierTurnRate
        {
            get { return _modifierTurnRate; }
            set { _modifierTurnRate = value; }
        }

        /// <summary>
        /// Gets or sets the AI secondary shot chance novice.
        /// </summary>
        /// <value>
        /// The AI secondary shot chance novice.
        /// </value>
        public float AISecondaryShotChanceNovice
        {
            get { return _AISecondaryShotChanceNovice; }
            set { _AISecondaryShotChanceNovice = value; }
        }

        /// <summary>
        /// Gets or sets the AI secondary shot chance skilled.
        /// </summary>
        /// <value>
        /// The AI secondary shot chance skilled flying.
        /// </value>
        public float AISecondaryShotChanceSkilled
        {
            get { return _AISecondaryShotChanceSkilled; }
            set { _AISecondaryShotChanceSkilled = value; }
        }

        /// <summary>
        /// Gets or sets the AI throttle evade novice.
        /// </summary>
        /// <value>
        /// The AI throttle evade novice.
        /// </value>
        public float AIThrottleEvadeNovice
        {
            get { return _AIThrottleEvadeNovice; }
            set { _AIThrottleEvadeNovice = value; }
        }
        
        /// <summary>
        /// Gets or sets the AI throttle evade skilled.
        /// </summary>
        /// <value>
        /// The AI throttle evade skilled.
        /// </value>
        public float AIThrottleEvadeSkilled
        {
            get { return _AIThrottleEvadeSkilled; }
            set { _AIThrottleEvadeSkilled = value; }
        }

        /// <summary>
        /// Gets or sets the camera position stiffness.
        /// </summary>
        /// <value>
        /// The camera position stiffness.
        /// </value>
        public float CameraPositionStiffness
        {
            get { return _cameraPositionStiffness; }
            set { _cameraPositionStiffness = value; }
        }

        /// <summary>
        /// Gets or sets the camera position damping.
        /// </summary>
        /// <value>
        /// The camera position damping.
        /// </value>
        public float CameraPositionDamping
        {
            get { return _cameraPositionDamping; }
            set { _cameraPositionDamping = value; }
        }

        /// <summary>
        /// Gets or sets the camera position mass.
        /// </summary>
        /// <value>
        /// The camera position mass.
        /// </value>
        public float CameraPositionMass
        {
            get { return _cameraPositionMass; }
            set { _cameraPositionMass = value; }
        }

        /// <summary>
        /// Gets or sets the modifier damage. This value is read-only as it is calculated by the ModifierSpeed * ModifierRotation value.
        /// </summary>
        public float ModifierDamage
        {
            // This is the product of speed and rotation, so the constructor values 3.0 and 2.5
            // give 7.5. The setter discards whatever is assigned.
            get { return _modifierSpeed * _modifierRotation; }
            set { }
        }

        /// <summary>
        /// Gets or sets the modifier rocket award target. This value is read-only as it is calculated from ModifierSpeed, and then ModifierRotation vaue (smallest is used)
        /// </summary>
        public float ModifierRocketAwardTarget
        {
            // This is the smaller of speed and rotation, so the constructor values 3.0 and 2.5
            // give 2.5. The setter discards whatever is assigned.
            get { return Math.Min(_modifierSpeed, _modifierRotation); }
            set { }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="World"/> class.
        /// </summary>
        public World()
        {
            // These constructor values replace the field initialisers above for speed, rotation,
            // extra revs, shot chances and throttle evade. The camera values match their
            // initialisers.
            float cameraPositionStiffness = 5f;
            float cameraPositionDamping = 1f;
            float cameraPositionMass = 1f;
            _modifierSpeed = 3.0f;
            _modifierRotation = 2.5f;
            _modifierExtraRevs = 2.0f;
            _AISecondaryShotChanceNovice = 0.983f;
            _AISecondaryShotChanceSkilled = 0.963f;
            _AIThrottleEvadeNovice = 0.85f;
            _AIThrottleEvadeSkilled = 1.0f;
            _cameraPositionStiffness = cameraPositionStiffness;
            _cameraPositionDamping = cameraPositionDamping;
            _cameraPositionMass = cameraPositionMass;
            // These are static members on AIPilot, so constructing any World rewrites them for
            // every pilot.
            AIPilot.AvoidBulletHitDontManeuverChance = 0.1f;
            AIPilot.EvadeThrottleMaxRangeScaleThreatBehind = 1.35f;

            // This reads the global settings, so they must be loaded before a World is built.
            _geoGridManager = new GeoGridManager(MiGMadnessGame.Settings.GeoGridSize);

            // Register our list of projectiles active in the world
            _projectiles = new List<IProjectile>();

            // Register all of our aircraft in the world
            _aircraft = new List<IAircraftEntity>();

            // Register all our human pilots in the world
            _humanAircraft = new List<IAircraftEntity>();

            // Register our enemies in the world
            _enemyAircraft = new List<IAircraftEntity>();

            // Register our teams:
            _teamsList = new Team[2];

            // !!! Hardcoded team sizes!
            Team allies = new Team(Teams.Allies);
            // Team enum values map to array slots as value minus one. The array holds exactly two
            // entries, so only Allies and Axis fit.
            _teamsList[(int)Teams.Allies - 1] = allies;
            Team axis = new Team(Teams.Axis);
            _teamsList[(int)Teams.Axis - 1] = axis;

            // Set default leash values.
            _coopSeperationLeashBegin = Constants.CoopSeperationLeashBegin;
            _coopSeperationLeashEnd = Constants.CoopSeperationLeashEnd;
        }

        /// <summary>
        /// Reset data in the world that should clear out upon re-start of game via the main menu.
        /// </summary>
        public void Reset()
        {
            // Reset assumes both team slots are filled. It leaves the aircraft and projectile
            // lists untouched.
            _teamsList[0].Stats.Reset();
            _teamsList[1].Stats.Reset();
            _teamsList[0].AISkill = 0.0f;
            _teamsList[1].AISkill = 0.0f;
            _coopSeperationLeashBegin = Constants.CoopSeperationLeashBegin;
            _coopSeperationLeashEnd = Constants.CoopSeperationLeashEnd;
            _geoGridManager.Clear();
        }

        /// <summary>
        /// Registers an IEntity in the world
        /// </summary>
        public void RegisterEntity(IEntity entity)
        {
            // Special case: if it's a projectile, manage it. That's how we
            // do collision detection.
            if (entity is IProjectile)
            {
                var p = entity as IProjectile;
                // The Contains checks make repeated registration add nothing. Each check is a
                // linear scan of the list.
                if (!_projectiles.Contains(p))
                {
                    _projectiles.Add(p);
                }
            }
            // Here, we just manage them so that they can react to us,
            // but we don't manage them otherwise.
            else if (entity is IAircraftEntity)
            {
                var a = entity as IAircraftEntity;

                // A team other than Allies or Axis leaves both last vehicles unchanged.
                switch (a.Team)
                {
                    case Teams.Allies:
                        _lastAlliedVehicle = a.PlayerVehicle;
                        break;
                    case Teams.Axis:
                        _lastAxisVehicle = a.PlayerVehicle;
                        break;
                }

                if (!_aircraft.Contains(a))
                {
                    _aircraft.Add(a);
                }

                // This cast throws if the aircraft is not an AircraftInGame. HasHumanPilot picks
                // the list here, and UnregisterEntity uses the same test to pick the list it
                // removes from.
                if (((AircraftInGame)a).HasHumanPilot)
                {
                    if (!_humanAircraft.Contains(a))
                    {
                        _humanAircraft.Add(a);
                    }
                }
                else
                {
                    if (!_enemyAircraft.Contains(a))
                    {
                        _enemyAircraft.Add(a);
                    }
                }
            }
        }

        /// <summary>
        /// Unregisters an IEntity from the world
        /// </summary>
        public void UnregisterEntity(IEntity entity)
        {
            // Special case: if it's a projectile, manage it. That's how we
            // do collision detection.
            if (entity is IProjectile)
            {
                var p = entity as IProjectile;
                _projectiles.Remove(p);
            }
            // Here, we just manage them so that they can react to us,
            // but we don't manage them otherwise.
            else if (entity is IAircraftEntity)
            {
                var a = entity as IAircraftEntity;

                // Unregistering also records this aircraft's vehicle as the last one for its team.
                switch (a.Team)
                {
                    case Teams.Allies:
                        _lastAlliedVehicle = a.PlayerVehicle;
                        break;
                    case Teams.Axis:
                        _lastAxisVehicle = a.PlayerVehicle;
                        break;
                }

                _aircraft.Remove(a);

                if (((AircraftInGame)a).HasHumanPilot)
                {
                    _humanAircraft.Remove(a);
                }
                else
                {
                    _enemyAircraft.Remove(a);
                }
            }
        }

        /// <summary>
        /// Called to unregister all projectiles.
        /// </summary>
        public void UnregisterProjectiles()
        {
            // Each pass unregisters index 0, so the list shrinks until it is empty. A foreach over
            // the list would throw, because the list changes while it is being iterated.
            while (_projectiles.Count > 0)
            {
                IProjectile p = _projectiles[0];
                this.UnregisterEntity(p);
            }
        }

        /// <summary>
        /// Gets the next allied vehicle based on an enum value.
        /// </summary>
        public PlayerVehicle GetNextAlliedVehicle()
        {
            PlayerVehicle nextAlliedVehicle = _lastAlliedVehicle;
            // The next vehicle is the enum value one past the last. This relies on each side's
            // vehicles having contiguous enum values, ending at the last entry of
            // Constants.AlliedVehicles. Past that entry it wraps to the first.
            nextAlliedVehicle++;

            if (nextAlliedVehicle > Constants.AlliedVehicles[Constants.AlliedVehicles.GetUpperBound(0)])
            {
                nextAlliedVehicle = Constants.AlliedVehicles[Constants.AlliedVehicles.GetLowerBound(0)];
            }

            return nextAlliedVehicle;
        }

        /// <summary>
        /// Gets the next axis vehicle based on an enum value.
        /// </summary>
        public PlayerVehicle GetNextAxisVehicle()
        {
            PlayerVehicle nextAxisVehicle = _lastAxisVehicle;
            // This uses the same contiguous-enum rule as the allied rotation, bounded by
            // Constants.AxisVehicles.
            nextAxisVehicle++;

            if (nextAxisVehicle > Constants.AxisVehicles[Constants.AxisVehicles.GetUpperBound(0)])
            {
                nextAxisVehicle = Constants.AxisVehicles[Constants.AxisVehicles.GetLowerBound(0)];
            }

            return nextAxisVehicle;
        }

        /// <summary>
        /// Tactical information building for basic view angle AI and approximated melee ranges for Wingman.
        /// </summary>
        public void BuildTacticalInfo()
        {
            // _centerOfEnemyAlive is cleared separately, just before the enemy loop.
            _boundingRadiusOfPlayersAlive = null;
            _centerOfPlayers = null;
            _centerOfPlayersAlive = null;
            _centerOfEnemyThreats = null;

            float? minX = null;
            float? maxX = null;
            float? minY = null;
            float? maxY = null;

            int countPlayer = 0;
            int countPlayersAlive = 0;
            int countEnemyThreats = 0;

            for (int index = 0; index < _humanAircraft.Count; index++)
            {
                IAircraftEntity humanAircraft = _humanAircraft[index];
                countPlayer++;

                // Each nullable sum is seeded by the first position it sees and added to after
                // that.
                if (_centerOfPlayers != null)
                {
                    _centerOfPlayers = _centerOfPlayers + humanAircraft.WorldPosition;
                }
                else
                {
                    _centerOfPlayers = humanAircraft.WorldPosition;
                }

                // Player-based calculations.
                if (humanAircraft.IsAlive && humanAircraft.AircraftState == AircraftState.NormalFlight)
                {
                    // Only aircraft that are alive and in NormalFlight count toward the alive
                    // centre, the bounds and the threat centre.
                    countPlayersAlive++;

                    if (_centerOfPlayersAlive != null)
                    {
                        _centerOfPlayersAlive = _centerOfPlayersAlive + humanAircraft.WorldPosition;

                        // Bounding values for bounding circle calculation.
                        if (humanAircraft.WorldPosition.X < minX)
                        {
                            minX = humanAircraft.WorldPosition.X;
                        }
                        else if (humanAircraft.WorldPosition.X > maxX)
                        {
                            maxX = humanAircraft.WorldPosition.X;
                        }
                        if (humanAircraft.WorldPosition.Y < minY)
                        {
                            minY = humanAircraft.WorldPosition.Y;
                        }
                        else if (humanAircraft.WorldPosition.Y > maxY)
                        {
                            maxY = humanAircraft.WorldPosition.Y;
                        }
                    }
                    else
                    {
                        _centerOfPlayersAlive = humanAircraft.WorldPosition;

                        // The first qualifying aircraft seeds all four bounds with its own
                        // position.
                        minX = humanAircraft.WorldPosition.X;
                        maxX = humanAircraft.WorldPosition.X;
                        minY = humanAircraft.WorldPosition.Y;
                        maxY = humanAircraft.WorldPosition.Y;
                    }
                    
                    if (humanAircraft.Threats.ClosestEnemyAircraft != null)
                    {
                        countEnemyThreats++;

                        if (_centerOfEnemyThreats != null)
                        {
                            // The threat centre sums the AircraftInGame Position of each player's
                            // closest enemy, whereas the player sums use WorldPosition.
                            _centerOfEnemyThreats = _centerOfEnemyThreats + ((AircraftInGame)humanAircraft.Threats.ClosestEnemyAircraft.Value.Entity).Position;
                        }
                        else
                        {
                            _centerOfEnemyThreats = ((AircraftInGame)humanAircraft.Threats.ClosestEnemyAircraft.Value.Entity).Position;
                        }
                    }
                }
            }

            if (_centerOfPlayers != null && countPlayer > 0)
            {
                // A zero-length sum is set to Vector3.Zero instead of being divided.
                if (_centerOfPlayers.Value.Length() > 0)
                {
                    _centerOfPlayers = _centerOfPlayers.Value / countPlayer;
                }
                else
                {
                    _centerOfPlayers = Vector3.Zero;
                }
            }

            if (_centerOfPlayersAlive != null && countPlayersAlive > 0)
            {
                if (_centerOfPlayersAlive.Value.Length() > 0)
                {
                    _centerOfPlayersAlive = _centerOfPlayersAlive.Value / countPlayersAlive;
                }
                else
                {
                    _centerOfPlayersAlive = Vector3.Zero;
                }

                // The radius is half the larger span in X or Y; Z is ignored. For example, X from
                // -40 to 60 and Y from 10 to 30 give max(100, 20) / 2 = 50.
                _boundingRadiusOfPlayersAlive = Math.Max(maxX.Value - minX.Value, maxY.Value - minY.Value) / 2;
            }

            if (_centerOfEnemyThreats != null && countEnemyThreats > 0)
            {
                if (_centerOfEnemyThreats.Value.Length() > 0)
                {
                    _centerOfEnemyThreats = _centerOfEnemyThreats.Value / countEnemyThreats;
                }
                else
                {
                    _centerOfEnemyThreats = Vector3.Zero;
                }
            }

            // Enemy-based calculations.
            _centerOfEnemyAlive = null;

            int countEnemy = 0;

            for (int index = 0; index < _enemyAircraft.Count; index++)
            {
                IAircraftEntity enemyAircraft = _enemyAircraft[index];

                // The enemy centre counts every aircraft that IsAlive, with no flight-state test.
                if (enemyAircraft.IsAlive)
                {
                    countEnemy++;

                    if (_centerOfEnemyAlive != null)
                    {
                        _centerOfEnemyAlive = _centerOfEnemyAlive + enemyAircraft.WorldPosition;
                    }
                    else
                    {
                        _centerOfEnemyAlive = enemyAircraft.WorldPosition;
                    }
                }
            }

            if (_centerOfEnemyAlive != null && countEnemy > 0)
            {
                if (_centerOfEnemyAlive.Value.Length() > 0)
                {
                    _centerOfEnemyAlive = _centerOfEnemyAlive.Value / countEnemy;
                }
                else
                {
                    _centerOfEnemyAlive = Vector3.Zero;
                }
            }
        }

        /// <summary>
        /// Gets the the human aircraft in the world that are being played by a human.
        /// </summary>
        public List<IAircraftEntity> HumanAircraft
        {
            get { return _humanAircraft; }
        }

        /// <summary>
        /// Gets the aircraft in the world.
        /// </summary>
        public List<IAircraftEntity> Aircraft
        {
            get { return _aircraft; }
        }

        /// <summary>
        /// Gets a value indicating whether or not all human-flown aircraft have been destroyed.
        /// </summary>
        /// <value>
        /// This value will be true if all are destroyed, and false if at least one human-flown aircraft is still alive.
        /// </value>
        public bool AreAllHumanAircraftDead
        {
            get
            {
                // With no human aircraft the loop never runs and the result is false. It is true
                // only when the list is non-empty and no entry is alive.
                bool _areAllHumanAircraftDead = false;

                for (int index = 0; index < _humanAircraft.Count; index++)
                {
                    IAircraftEntity aircraft = _humanAircraft[index];

                    if (aircraft.IsAlive)
                    {
                        _areAllHumanAircraftDead = false;
                        break;
                    }
                    else
                    {
                        _areAllHumanAircraftDead = true;
                    }
                }

                return _areAllHumanAircraftDead;
            }
        }
        
        /// <summary>
        /// Gets the enemies in the world.
        /// </summary>
        public List<IAircraftEntity> EnemyAircraft
        {
            get { return _enemyAircraft; }
        }

        /// <summary>
        /// Gets or sets the teams in the world.
        /// </summary>
        public Team[] TeamsList
        {
            get { return _teamsList; }
            set { _teamsList = value; }
        }

        /// <summary>
        /// Sets the teams AI skill to all the pilots.
        /// </summary>
        public void SetTeamsAISkill(float aiSkill)
        {
            // This walks the enum from Allies to Axis, so it relies on their values being
            // contiguous.
            for (Teams team = Teams.Allies; team <= Teams.Axis; team++)
            {
                _teamsList[(int)team - 1].AISkill = aiSkill;
            }
        }

        /// <summary>
        /// Gets the suggested powerup position based on a number of advanced considerations.
        /// </summary>
        public Vector3? SuggestedPowerupPosition
        {
            get
            {
                // The order of preference is living enemies, then living players, then all
                // players. The result is null only when all three are null.
                Vector3? powerUpPosition = null;

                // Try the center of all the enemies alive first.
                if (CenterOfEnemyAlive != null)
                {
                    powerUpPosition = CenterOfEnemyAlive.Value;
                }
                else
                {
                    // Either all enemies have been destroyed, or there are no enemies to consider.
                    // Try to use the center of all the players alive next.
                    if (CenterOfPlayersAlive != null)
                    {
                        powerUpPosition = CenterOfPlayersAlive.Value;
                    }
                    else
                    {
                        // Since all the players are dead or do not exist, let's use the center of players
                        // regardless (aka: a suggestion).
                        if (CenterOfPlayers != null)
                        {
                            powerUpPosition = CenterOfPlayers.Value;
                        }
                    }
                }

                if (powerUpPosition != null)
                {
                    Vector3 position = powerUpPosition.Value;
                    // Z is flattened onto the aircraft plane, so the pickup sits where the
                    // aircraft fly.
                    position.Z = Constants.AircraftPositionCentreZ;
                    powerUpPosition = position;
                }

                return powerUpPosition;
            }
        }
    }
}
