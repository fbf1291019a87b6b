/*
 * Emits pooled projectiles from a parent scene item, following the parent's position and rotation
 * every frame. While Shoot is true, Update spawns at most one projectile per interval derived from
 * SingleShotsFiredPerSecond. Each spawn takes an item from the pool, loads the current style
 * values into it with SetupParticle, registers it with the world's geo grid and then raises
 * OnFired. The Style setter runs ApplyStyle, which fixes damage, invulnerability and speed, resets
 * the age rate and recomputes MaxRange. Pool items are built by CreateItem or refreshed by
 * ConfigurePreloadedItem, and CleanupRecycledItem removes recycled items from the world and the
 * grid.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.SceneGraph;
using Microsoft.Xna.Framework.Audio;

namespace MiGMadness
{
    public class HiddenProjectileSystem : PooledSceneItem< HiddenProjectile >, IShootSystem<HiddenProjectileStyles>
    {
        #region IShootSystem
        public float ProjectileScaleModifier { get; set; }

        /// <summary>
        /// ApplyStyle restores this age rate on every style change, which discards any value set
        /// earlier through AgePerSecond.
        /// </summary>
        const float Base_AgePerSecond = 0.75f;
        /// <summary>
        /// These defaults are overwritten by ApplyStyle during construction, so the switch in
        /// ApplyStyle decides the real damage range.
        /// </summary>
        private float _projectileDamageMin = 0.05f;
        private float _projectileDamageMax = 0.06f;
        //Set up the range based on age per second
        private float _projectileAgePerSecond = 0.75f;
        public float ProjectileAgePerSecond
        {
            get { return _projectileAgePerSecond; }
            // Each set recomputes the range from the new rate. For example, 0.75 gives 1/0.75 ≈
            // 1.33 seconds of life, multiplied by the current speed.
            set { _projectileAgePerSecond = value; RecalcMaxProjectileRange(); }
        }
        /// <summary>
        /// This writes the field directly rather than going through the setter, so it does not
        /// recompute the range; ApplyStyle calls RecalcMaxProjectileRange right after it.
        /// </summary>
        private void RecalcAgePerSecond()
        {
            _projectileAgePerSecond = Base_AgePerSecond;
        }

        private HiddenProjectileStyles _style;
        private bool _projectilesInvulnerable;
        /// <summary>
        /// Update divides 1000 by this as an integer, so 5 gives a 200 ms gap between shots, and 0
        /// would throw a DivideByZeroException once Shoot is on.
        /// </summary>
        private int _singleShotsFiredPerSecond = 5;
        private float _projectileSpeedPerSecond;

        private float _maxProjectileRange;
        public float MaxProjectileRange
        {
            get { return _maxProjectileRange; }
        }

        private bool _shoot;

        private PlayerIndex? _player;

        private Teams _team;

        private IEntity _owner2;

        private EventHandler _onFired;
        public event EventHandler OnFired
        {
            add
            {
                // The loop combines the handler into a snapshot and publishes it only if no other
                // thread replaced the delegate in the meantime; otherwise it retries with the
                // newer value. Remove below works the same way.
                EventHandler head = this._onFired;
                EventHandler comparand, desired;
                do
                {
                    comparand = head;
                    desired = (EventHandler)System.Delegate.Combine(comparand, value);
                    head = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._onFired, desired, comparand);
                } while (head != comparand);
            }
            remove
            {
                EventHandler head = this._onFired;
                EventHandler comparand, desired;
                do
                {
                    comparand = head;
                    desired = (EventHandler)System.Delegate.Remove(comparand, value);
                    head = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._onFired, desired, comparand);
                } while (head != comparand);
            }
        }

        double _timeOfLastProjectile;
        #endregion IShootSystem

        #region ISceneItem
        World _world = null;
        #endregion ISceneItem

        public HiddenProjectileSystem(World world, int maxProjectiles, float projectileScaleModifier) 
        {
            _world = world;

            // This must be set before ApplyStyle, which multiplies both damage bounds by it; the
            // auto-property would otherwise be 0 and give zero damage. Later changes to it only
            // apply the next time Style is assigned.
            ProjectileDamageScale = 1;

            ProjectileScaleModifier = projectileScaleModifier;

            // The style fields are filled before Init, so the values that CreateItem and
            // ConfigurePreloadedItem copy into items are already set.
            ApplyStyle();

            Init(maxProjectiles, true);
        }

        #region IShootSystem
        public int SingleShotsFiredPerSecond
        {
            get { return _singleShotsFiredPerSecond; }
            set { _singleShotsFiredPerSecond = value; }
        }

        public SceneItem SceneItem { get { return this; } }

        private static float _projectileScale = Constants.PyroProjectileScale; //This is the default

        public float AgePerSecond
        {
            get
            {
                return ProjectileAgePerSecond;
            }
            set
            {
                ProjectileAgePerSecond = value;
            }
        }

        public bool Shoot
        {
            get { return _shoot; }
            set { _shoot = value; }
        }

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

        public float MinRange
        {
            get { return 0; }
        }
        public float MaxRange
        {
            get { return this.MaxProjectileRange; }
        }
        #endregion IShootSystem

        #region ISceneItem
        /// <summary>
        /// Team, owner, damage and style set here are refreshed again by SetupParticle at every
        /// spawn. Scale is not refreshed there, so a later change to ProjectileScaleModifier only
        /// affects items configured or created afterwards.
        /// </summary>
        public override void ConfigurePreloadedItem(HiddenProjectile item, int index)
        {
            item.DamageMin = _projectileDamageMin;
            item.DamageMax = _projectileDamageMax;
            item.World = _world;
            item.Team = _team;
            item.Owner = _owner2;

            item.HiddenProjectileStyle = _style;

            item.AgePerSecond = ProjectileAgePerSecond;

            item.InitialCenter = new Vector3(0, 0, 0);
            //Since this one is represented by a box now

            item.InitialRotation = new Vector3(0, -MathHelper.ToRadians(90), 0);

            item.IsAffectedByGravity = false;
            // X is doubled. For example, a modifier of 1 and a base scale s give (2s, s, s).
            item.Scale = new Vector3(ProjectileScaleModifier * _projectileScale * 2, ProjectileScaleModifier * _projectileScale, ProjectileScaleModifier * _projectileScale);

            item.IsInvulnerable = _projectilesInvulnerable;
        }
        #endregion ISceneItem

        void RecalcMaxProjectileRange()
        {
            // An age rate of 0 makes this float infinity rather than throwing an exception.
            var secondsOfLife = 1f / _projectileAgePerSecond;

            this._maxProjectileRange = secondsOfLife * this._projectileSpeedPerSecond;
        }

        public HiddenProjectileStyles Style
        {
            get { return _style; }

            set
            {
                _style = value;
                ApplyStyle();
            }
        }

        public float ProjectileDamageScale { get; set; }

        void ApplyStyle()
        {
            bool pyroInvuln = false;
            float projectileDamageMin = 0.05f;
            float projectileDamageMax = 0.06f;

            float projectileSpeedPerSecond = 150f;

            var style = _style;
            // Pyro makes projectiles invulnerable with 0.0025–0.003 damage. Every other style
            // gives 0.05–0.06 damage. Both ranges are multiplied by ProjectileDamageScale, so a
            // scale of 2 gives 0.1–0.12 in the default case.
            switch (style)
            {
                case HiddenProjectileStyles.Pyro:
                    {
                        pyroInvuln = true;
                        projectileDamageMin = 0.0025f * this.ProjectileDamageScale;
                        projectileDamageMax = 0.003f * this.ProjectileDamageScale;
                        // Both branches set speed to 0, so spawned projectiles get zero velocity
                        // and MaxRange evaluates to 0 whatever the age rate is.
                        projectileSpeedPerSecond = 0;

                        break;
                    }
                default:
                    {
                        pyroInvuln = false;
                        projectileDamageMin = 0.05f * this.ProjectileDamageScale;
                        projectileDamageMax = 0.06f * this.ProjectileDamageScale;
                        projectileSpeedPerSecond = 0;

                        break;
                    }
            }

            _projectilesInvulnerable = pyroInvuln;
            _projectileDamageMin = projectileDamageMin;
            _projectileDamageMax = projectileDamageMax;
            _projectileSpeedPerSecond = projectileSpeedPerSecond;

            this.RecalcAgePerSecond();
            RecalcMaxProjectileRange();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The emitter copies its parent's transform every frame, so Parent must be set before
            // the first Update.
            this.Position = this.Parent.Position;
            this.Rotation = this.Parent.Rotation;

            // Derives the firing direction from the parent's orientation matrix; SetupParticle
            // later scales it by the projectile speed.
            Velocity = CalcOrientedVelocity(Parent.OrientationMatrix, 1f);

            if (this.Velocity != Vector3.Zero)
            {
                this.Velocity.Normalize();
            }

            if (_shoot)
            {
                var millisecSinceLastShot = gameTime.TotalGameTime.TotalMilliseconds - _timeOfLastProjectile;
                // This is integer division assigned to an int. It is then compared against a
                // double elapsed time measured from the last attempt.
                var millisecBetweenShots = 1000 / this._singleShotsFiredPerSecond;

                if (millisecSinceLastShot > millisecBetweenShots)
                {
                    var offset = new Vector3(0, 0, 0);

                    bool fired = false;
                    fired = MakeOffsetProjectile(offset, false);
                    if (fired)
                    {
                        if (_onFired != null)
                        {
                            _onFired(this, EventArgs.Empty);
                        }
                    }

                    // The timestamp updates even when the pool had no free item, so a failed spawn
                    // still waits a full interval before the next try.
                    _timeOfLastProjectile = gameTime.TotalGameTime.TotalMilliseconds;
                }
            }

        }

        private bool MakeOffsetProjectile(Vector3 offset, bool mirror)
        {
            bool fired = false;

            // A null result means no free item, in which case nothing is registered and false is
            // returned.
            var particle = Add();
            if (particle != null)
            {
                SetupParticle(particle);

                if (mirror)
                {
                    // Mirroring negates only X before the offset is rotated into the parent's
                    // frame.
                    offset.X = -offset.X;
                }

                var trans_offset = Vector3.Transform(offset, Parent.OrientationMatrix);

                particle.Position += trans_offset;

                // Bounding parts are built only once per item and kept across reuse from the pool.
                if (particle.BoundingParts == null)
                {
                    particle.InitSimpleBoundingParts();
                }

                // The item is registered with the grid here, and CleanupRecycledItem unregisters
                // it when the item is recycled.
                _world.GeoGridManager.RegisterWithGrid(particle);
                fired = true;
            }

            return fired;
        }

        public void SetupParticle(HiddenProjectile particle)
        {
            particle.Team = this._team;
            particle.Owner = _owner2;

            //Just in case?
            particle.HiddenProjectileStyle = _style;

            particle.Rotation = this.Rotation;
            particle.RotationalCenter = Vector3.Zero;

            // Velocity holds the emitter direction set in Update, so the speed from ApplyStyle
            // sets the magnitude.
            particle.Velocity = Velocity * _projectileSpeedPerSecond;
            particle.Position = Position;
            // Age and life are reset because this item may be a recycled one.
            particle.Age = 0f;
            particle.Life = 1f;
            particle.DamageMin = _projectileDamageMin;
            particle.DamageMax = _projectileDamageMax;
            particle.AgePerSecond = ProjectileAgePerSecond;
            particle.Used = true;
            particle.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;

            // The matrix is computed once from the copied rotation. Items from CreateItem have
            // RecalcOrientationMatrixOnUpdate off, so the matrix is not rebuilt during their
            // updates.
            particle.OrientationMatrix = particle.CalcOrientationMatrix();

            particle.IsInvulnerable = this._projectilesInvulnerable;
        }

        public override HiddenProjectile CreateItem()
        {
            HiddenProjectile item = null;

            // The new item starts at the emitter's current position, and SetupParticle repositions
            // it when it is fired.
            item = new HiddenProjectile(Position, _projectileDamageMin, _projectileDamageMax);
            item.World = _world;
            item.Team = _team;
            item.Owner = _owner2;

            item.HiddenProjectileStyle = _style;

            item.AgePerSecond = ProjectileAgePerSecond;

            item.InitialCenter = new Vector3(0, 0, 0);
            //Since this one is represented by a box now

            item.InitialRotation = new Vector3(0, -MathHelper.ToRadians(90), 0);

            item.IsAffectedByGravity = false;
            item.RecalcOrientationMatrixOnUpdate = false; //This matters because otherwise it's being set to the wrong orientation. Do note that this essentially disables the rotational aspect of the particle?
            item.IsInvulnerable = _projectilesInvulnerable;
            item.Scale = new Vector3(ProjectileScaleModifier * _projectileScale * 2, ProjectileScaleModifier * _projectileScale, ProjectileScaleModifier * _projectileScale);

            return item;
        }

        public override void CleanupRecycledItem(HiddenProjectile item)
        {
            // A null world skips both unregistrations, so items recycled before a world is
            // attached are left as they are.
            if (_world != null)
            {
                _world.UnregisterEntity(item);
                _world.GeoGridManager.UnregisterFromGrid(item);
            }
        }

        public virtual void KillParticles()
        {
            // Sends every pooled projectile back through the pool's recycling, which runs
            // CleanupRecycledItem on each.
            RecycleAll();
        }

        #region IPreloadsPool
        public virtual void PreloadPool()
        {
        }
        #endregion IPreloadsPool
    }
}
