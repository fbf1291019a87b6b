/*
 * Runs a pool of rockets launched from a parent scene item. Each Update copies the parent's
 * position, rotation and a unit forward velocity. While Shoot is on and enough time has passed
 * since the last volley, it spawns either one centered rocket or a mirrored pair. Each pooled
 * rocket takes the system's current team, style, owner, damage and age rate, is pushed out along
 * an offset relative to the parent, is counted in player and team stats, and is registered with
 * the world's geo grid. Recycled rockets are unregistered again. Setting Style recomputes
 * projectiles per shot and damage, and the age rate sets the maximum range.
 */
using System;
using Microsoft.Xna.Framework;
using MiGMadness.SceneGraph;

namespace MiGMadness
{
    public class RocketParticleSystem : PooledSceneItem<Rocket>, IShootSystem<RocketStyles>
    {
        public event EventHandler OnFired;

        /// <summary>
        /// Offsets are in the parent's local frame before rotation; the second rocket of a pair
        /// negates X, putting the rockets on either side of center.
        /// </summary>
        private static float ROCKET_OFFSET_X = 1.33f;
        private static float ROCKET_OFFSET_Y = -1.0f;
        private static float ROCKET_OFFSET_Z = 2.5f;
        private static float ROCKET_CENTER_OFFSET_X = 0f;
        private static float ROCKET_CENTER_OFFSET_Y = -1.0f;
        private static float ROCKET_CENTER_OFFSET_Z = 2.5f;

        /// <summary>
        /// Fraction of life used per second; at .55 a rocket lives about 1.82 seconds.
        /// </summary>
        private const float Base_RocketAgePerSecond = .55f;
        private float _rocketAgePerSecond = Base_RocketAgePerSecond;
        private int _projectilesPerShot = 2;
        private int _singleShotsFiredPerSecond = 7;
        private float _projectileDamageMin = 1.0f;
        private float _projectileDamageMax = 1.0f;
        private RocketStyles _style;
        private float _maxRocketRange;
        private bool _shoot;
        private Teams _team;
        private IEntity _owner2;
        private PlayerIndex? _player = null;
        private double _timeOfLastRocket;
        private World _world;

        /// <summary>
        /// Age rate and range are settled before Init, so CreateItem and ConfigurePreloadedItem
        /// read the base rate if the pool builds items there.
        /// </summary>
        public RocketParticleSystem(World world, int maxRockets)
        {
            _world = world;
            RecalcAgePerSecond();
            RecalcMaxRocketRange();
            Init(maxRockets, true);
        }

        /// <summary>
        /// Resets a pooled rocket to the current damage, team, style, owner and age rate, with no
        /// target, a centered origin, a −90 degree Y start rotation, no gravity and the standard
        /// scale.
        /// </summary>
        public override void ConfigurePreloadedItem(Rocket item, int index)
        {
            item.DamageMin = _projectileDamageMin;
            item.DamageMax = _projectileDamageMax;
            item.World = _world;
            item.Team = _team;
            item.Style = _style;
            item.Owner = _owner2;
            item.TargetLocked = null;
            item.AgePerSecond = RocketAgePerSecond;
            item.InitialCenter = new Vector3(0, 0, 0);
            item.InitialRotation = new Vector3(0, -MathHelper.ToRadians(90), 0);
            item.IsAffectedByGravity = false;
            item.Scale = new Vector3(Rocket.ROCKET_SCALE, Rocket.ROCKET_SCALE, Rocket.ROCKET_SCALE);
        }

        /// <summary>
        /// Missile and Mortar fire one rocket per volley and every other style fires two; all of
        /// them use 1.0 × ProjectileDamageScale for both min and max. The scale is an auto-property
        /// that starts at 0, so set it before Style or damage stays 0. This also resets the age
        /// rate to the base .55, so set AgePerSecond after Style.
        /// </summary>
        private void ApplyStyle()
        {
            int numProjectilesPerShot = 2;
            float projectileDamageMin = 1.0f;
            float projectileDamageMax = 1.0f;

            switch (this.Style)
            {
                case RocketStyles.Missile:
                    numProjectilesPerShot = 1;
                    projectileDamageMin = 1.0f * ProjectileDamageScale;
                    projectileDamageMax = 1.0f * ProjectileDamageScale;
                    break;
                case RocketStyles.Mortar:
                    numProjectilesPerShot = 1;
                    projectileDamageMin = 1.0f * ProjectileDamageScale;
                    projectileDamageMax = 1.0f * ProjectileDamageScale;
                    break;
                case RocketStyles.Default:
                default:
                    numProjectilesPerShot = 2;
                    projectileDamageMin = 1.0f * ProjectileDamageScale;
                    projectileDamageMax = 1.0f * ProjectileDamageScale;
                    break;
            }

            this._projectilesPerShot = numProjectilesPerShot;
            this._projectileDamageMin = projectileDamageMin;
            this._projectileDamageMax = projectileDamageMax;

            RecalcAgePerSecond();
            RecalcMaxRocketRange();
        }

        /// <summary>
        /// Setting it refreshes MaxRocketRange so range stays in step with the age rate.
        /// </summary>
        public float RocketAgePerSecond
        {
            get { return _rocketAgePerSecond; }
            set
            {
                _rocketAgePerSecond = value;
                RecalcMaxRocketRange();
            }
        }

        private void RecalcAgePerSecond()
        {
            _rocketAgePerSecond = Base_RocketAgePerSecond;
        }

        /// <summary>
        /// Range is lifetime × speed: at .55 per second, lifetime is 1/.55 ≈ 1.82 s, so range is
        /// 1.82 × Rocket.RocketSpeedPerSecond. An age rate of 0 gives infinite range.
        /// </summary>
        private void RecalcMaxRocketRange()
        {
            float timeToLive = 1.0f / (_rocketAgePerSecond);
            _maxRocketRange = (timeToLive) * (Rocket.RocketSpeedPerSecond);
        }

         public float MaxRocketRange
        {
            get { return _maxRocketRange; }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // make sure the stuff we need to fire is in the right place
            this.Position = Parent.Position;
            this.Rotation = Parent.Rotation;
            // The forward direction comes from the parent's orientation; it is normalized only
            // when non-zero, and SetupParticle multiplies it by rocket speed.
            this.Velocity = CalcOrientedVelocity(Parent.OrientationMatrix, 1f);
            
            if( this.Velocity != Vector3.Zero )
                this.Velocity.Normalize();

            if (_shoot)
            {
                double timeSinceLastRocket = (gameTime.TotalGameTime.TotalMilliseconds - _timeOfLastRocket);
                // The delay is per volley, not per rocket: 7 shots per second at 2 per shot gives
                // 1000/(7/2) ≈ 285.7 ms between volleys, and 1 per shot gives about 142.9 ms.
                double shotDelay = (1000.0f / ((float)_singleShotsFiredPerSecond / (float)_projectilesPerShot));

                if (timeSinceLastRocket > shotDelay)
                {
                    // One projectile uses the centered offset; any other count fires a mirrored
                    // pair from the side offset.
                    switch (_projectilesPerShot)
                    {
                        case 1:
                            {
                                Vector3 offset = new Vector3(ROCKET_CENTER_OFFSET_X, ROCKET_CENTER_OFFSET_Y, ROCKET_CENTER_OFFSET_Z);
                                if (MakeOffsetRocket(offset, false))
                                {
                                    if (this.OnFired != null)
                                        this.OnFired(this, EventArgs.Empty);
                                }
                                break;
                            }

                        default:
                            {
                                Vector3 offset = new Vector3(ROCKET_OFFSET_X, ROCKET_OFFSET_Y, ROCKET_OFFSET_Z);
                                // The mirrored twin is tried only if the first rocket came from
                                // the pool, and OnFired is raised even if the twin could not be
                                // obtained.
                                if (MakeOffsetRocket(offset, false))
                                {
                                    MakeOffsetRocket(offset, true);

                                    if (this.OnFired != null)
                                        this.OnFired(this, EventArgs.Empty);
                                }
                                break;
                            }
                    }

                    // The timer resets once the delay passes even when the pool supplied nothing,
                    // so an exhausted pool waits a full delay before trying again.
                    _timeOfLastRocket = gameTime.TotalGameTime.TotalMilliseconds;
                }
            }
        }

        /// <summary>
        /// Returns false when Add does not yield a Rocket; otherwise it launches, offsets, counts
        /// and registers the rocket.
        /// </summary>
        private bool MakeOffsetRocket(Vector3 offset, bool mirror)
        {
            bool retVal = false;

            Rocket missle1 = Add() as Rocket;
            if (missle1 != null) 
            {
                SetupParticle(missle1);

                if (mirror == true)
                {
                    // The offset is a struct copy, so mirroring here leaves the caller's vector
                    // unchanged for the next call.
                    offset.X *= -1;
                }

                // position and velocity should be calculated in relation to the parent's orientation!
                Vector3 rotatedOffset = Vector3.Transform(offset, Parent.OrientationMatrix);
                missle1.Position += rotatedOffset;

                // Stats are counted per rocket, so a pair adds two to both the player's and the
                // team's counts.
                if (_player != null)
                {
                    MiGMadnessGame.PlayerManager[_player.Value].Stats.AddRocketsFired();
                    _world.TeamsList[MiGMadnessGame.PlayerManager[_player.Value].TeamAsIndex].Stats.AddRocketsFired();
                }

                // CleanupRecycledItem undoes this registration when the rocket returns to the
                // pool.
                _world.GeoGridManager.RegisterWithGrid(missle1);

                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Prepares a pooled rocket for launch. It starts the rocket at the system's position with
        /// its rotation, sets the heading to the unit forward vector and the velocity to that
        /// vector × rocket speed, and resets age, life, damage and age rate. The orientation matrix
        /// is computed last, after rotation and heading are in place.
        /// </summary>
        public void SetupParticle(Rocket particle)
        {
            particle.Team = _team;
            particle.Style = _style;
            particle.Owner = _owner2;
            particle.Rotation = this.Rotation;
            particle.TargetLocked = null;
            Vector3 heading = this.Velocity;
            heading.Normalize();
            particle.Heading = heading;
            particle.Velocity = this.Velocity * Rocket.RocketSpeedPerSecond;
            particle.Position = this.Position;
            particle.HasCountdownStarted = false;
            particle.Age = 0.0f;
            particle.Life = 1.0f;
            particle.DamageMin = _projectileDamageMin;
            particle.DamageMax = _projectileDamageMax;
            particle.AgePerSecond = RocketAgePerSecond;
            particle.Used = true;
            particle.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;

            particle.OrientationMatrix = particle.CalcOrientationMatrix();
        }

        #region IPooledItemClient<Rocket> Members

        /// <summary>
        /// Builds a new rocket from the current settings; its position starts at the system's
        /// position, and SetupParticle overwrites it at launch.
        /// </summary>
        public override Rocket CreateItem()
        {
            Rocket rocket = null;
            rocket = new Rocket(this.Position, _projectileDamageMin, _projectileDamageMax);
            rocket.World = _world;
            rocket.Team = _team;
            rocket.Style = _style;
            rocket.Owner = _owner2;
            rocket.TargetLocked = null;
            rocket.AgePerSecond = RocketAgePerSecond;
            rocket.InitialCenter = new Vector3(0, 0, 0);
            rocket.InitialRotation = new Vector3(0, -MathHelper.ToRadians(90), 0);
            rocket.IsAffectedByGravity = false;
            rocket.RecalcOrientationMatrixOnUpdate = false;
            rocket.Scale = new Vector3(Rocket.ROCKET_SCALE, Rocket.ROCKET_SCALE, Rocket.ROCKET_SCALE);
            return rocket;
        }

        /// <summary>
        /// With no world, a recycled rocket is left registered wherever it was.
        /// </summary>
        public override void CleanupRecycledItem(Rocket item)
        {
            if (_world != null)
            {
                _world.UnregisterEntity(item);
                _world.GeoGridManager.UnregisterFromGrid(item);
            }
        }

        #endregion

        #region IShootSystem<RocketStyles> Members

        public virtual void KillParticles()
        {
            RecycleAll();
        }

        public virtual void PreloadPool()
        {

        }

        public float ProjectileDamageScale
        {
            get;
            set;
        }

        public RocketStyles Style
        {
            get { return _style; }
            set 
            {
                _style = value; 
                ApplyStyle();
            }
        }

        /// <summary>
        /// There is no setter; the value changes only through Style.
        /// </summary>
        public int ProjectilesPerShot
        {
            get { return _projectilesPerShot; }
        }

        public int SingleShotsFiredPerSecond
        {
            get { return _singleShotsFiredPerSecond; }
            set { _singleShotsFiredPerSecond = value; }
        }

        public SceneItem SceneItem
        {
            get { return this; }
        }

        /// <summary>
        /// Alias for RocketAgePerSecond, so setting it also recomputes the range.
        /// </summary>
        public float AgePerSecond
        {
            get { return this.RocketAgePerSecond; }
            set { this.RocketAgePerSecond = value; }
        }

        /// <summary>
        /// Update fires volleys only while this is true.
        /// </summary>
        public bool Shoot
        {
            get { return _shoot; }
            set { _shoot = value; }
        }

        /// <summary>
        /// When set, every rocket fired is added to that player's stats and their team's stats.
        /// </summary>
        public PlayerIndex? Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public World World
        {
            get { return _world; }
            set { _world = value; }
        }

        public Teams Team
        {
            get { return _team; }
            set { _team = value; }
        }

        public IEntity Owner2
        {
            get { return _owner2; }
            set { _owner2 = value; }
        }

        /// <summary>
        /// Thirty percent of the maximum: a maximum range of 100 gives a minimum of 30.
        /// </summary>
        public float MinRange
        {
            get { return this.MaxRange * .30f; }
        }

        public float MaxRange
        {
            get { return MaxRocketRange; }
        }

        #endregion
    }

    #region Helper Args


    #region RocketsFiredEventArgs Class
    /// <summary>
    /// Carries a scene item and an entity for event handlers; both are fixed at construction.
    /// </summary>
    public class RocketsFiredEventArgs : EventArgs
    {
        private SceneItem _sceneItem;
        private IEntity _killer;
        public RocketsFiredEventArgs(SceneItem sceneItem, IEntity killer)
        {
            this._sceneItem = sceneItem;
            this._killer = killer;
        }
        public SceneItem SceneItem
        {
            get { return this._sceneItem; }
        }
        public IEntity Killer
        {
            get { return this._killer; }
        }
    }
    #endregion

    #endregion
}
