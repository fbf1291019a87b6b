/*
 * Emits pooled bullets from a parent entity. Each Update copies the parent's position and rotation
 * and derives a unit forward direction from the parent's orientation. While Shoot is set, it fires
 * a volley whenever enough time has passed, at a rate set by SingleShotsFiredPerSecond divided by
 * the style's projectiles per shot. Assigning Style runs ApplyStyle, which sets bullet count,
 * damage and speed, then resets the age rate and maximum range. Bullets are taken with Add, reset
 * by SetupParticle, placed at barrel offsets in the parent's frame, and registered with the
 * world's geo grid; CleanupRecycledItem undoes that registration when a bullet is recycled.
 */
#region using statements

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MiGMadness.SceneGraph;

#endregion

namespace MiGMadness
{
    /// <summary>
    /// Generic for all bullet particle systems
    /// defines a set of required methods and overloads some SceneItem
    /// methods in addition to the standard parent methods.
    /// </summary>
    public class BulletParticleSystem : PooledSceneItem<Bullet>, IShootSystem<BulletStyles>
    {
        #region configurable

        //active bullet particle defaults.
        private float _projectileDamageMin = 0.05f;
        /// <summary>
        /// Defaults only; ApplyStyle overwrites these during construction and again whenever Style
        /// is assigned.
        /// </summary>
        private float _projectileDamageMax = 0.06f;
        private float _bulletAgePerSecond = 0.75f;
        private int _projectilesPerShot = 2;
        /// <summary>
        /// Only read in Update when the volley interval is computed, so changes take effect on the
        /// next frame.
        /// </summary>
        private int _singleShotsFiredPerSecond = 40; //for single-barrelled style, or per barrel for multi-barrelled styles
        private float _bulletSpeedPerSecond = 150f;
        private static float _bulletScale = Constants.BulletScale;

        /// <summary>
        /// ApplyStyle resets the age rate to this value, replacing the 0.75 initializer; a rate of
        /// 2.1 gives a bullet life of about 0.476 seconds.
        /// </summary>
        private const float Base_AgePerSecond = 2.1f;

        /// <summary>
        /// Multiplies the shared bullet scale, and the X axis is doubled again for an elongated
        /// bullet; a modifier of 2 gives (4s, 2s, 2s) for base scale s.
        /// </summary>
        public float BulletScaleModifier
        {
            get;
            set;
        }

        //local variables 
        private BulletStyles _style;
        private bool _projectilesInvulnerable;
        /// <summary>
        /// When null, fired bullets are not counted in player or team stats.
        /// </summary>
        private PlayerIndex? _player = null;
        private float _maxBulletRange;
        private bool _shoot;
        private Teams _team;
        private IEntity _owner2;

        /// <summary>
        /// Raised once per volley, and only when the volley's first bullet was obtained from the
        /// pool.
        /// </summary>
        public event EventHandler OnFired;

        #endregion

        #region relative positions of bullets for various styles

        /// <summary>
        /// Barrel positions in the parent's local frame; paired barrels reuse one offset with X
        /// negated for the mirrored side.
        /// </summary>
        private static float BULLET_OUTER_OFFSET_X = 1.33f;
        private static float BULLET_OUTER_OFFSET_Y = -0.5f;
        private static float BULLET_OUTER_OFFSET_Z = 1.2f;
        private static float BULLET_INNER_OFFSET_X = 0.665f;
        private static float BULLET_INNER_OFFSET_Y = -0.2f;
        private static float BULLET_INNER_OFFSET_Z = 1.35f;
        private static float BULLET_CENTER_OFFSET_X = 0f;
        private static float BULLET_CENTER_OFFSET_Y = 0f;
        private static float BULLET_CENTER_OFFSET_Z = 1.5f;

        #endregion

        /// <summary>
        /// Total game time in milliseconds of the last volley attempt; it starts at zero, so the
        /// first volley fires as soon as total game time exceeds one interval.
        /// </summary>
        private double _timeOfLastBullet;
        private World _world;


        #region constructor

        /// <summary>
        /// overloaded constructor for creating larger bullets (useful for tanks)
        /// </summary>
        /// <param name="world"></param>
        /// <param name="maxBullets"></param>
        /// <param name="bulletScaleModifier"></param>
        public BulletParticleSystem(World world, int maxBullets, float bulletScaleModifier)
        {
            _world = world;
            BulletScaleModifier = bulletScaleModifier;
            this.ApplyStyle();
            Init(maxBullets, true);
        }

        #endregion


        #region Overrides such that particles are configured once and rapidly re-used

        /// <summary>
        /// called once when all particles are created
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        public override void ConfigurePreloadedItem(Bullet item, int index)
        {
            item.DamageMin = _projectileDamageMin;
            item.DamageMax = _projectileDamageMax;
            item.World = _world;
            item.Team = _team;
            item.Owner = _owner2;
            item.BulletStyle = _style;
            item.AgePerSecond = BulletAgePerSecond; 

            //set defaults applying to all particles
            item.InitialCenter = new Vector3(0f, 0f, 0f);
            item.InitialRotation = new Vector3(0f, -MathHelper.ToRadians(90f), 0f);
            item.IsAffectedByGravity = false;

            item.Scale = new Vector3(this.BulletScaleModifier * _bulletScale * 2f, BulletScaleModifier * _bulletScale, BulletScaleModifier * _bulletScale);
            item.IsInvulnerable = _projectilesInvulnerable;
        }


        public float BulletAgePerSecond
        {
            get { return _bulletAgePerSecond; }
            // Recomputes the range so that MaxBulletRange and MaxRange stay consistent with the
            // new age rate.
            set
            {
                _bulletAgePerSecond = value;
                this.RecalcMaxBulletRange();
            }
        }

        private void RecalcAgePerSecond()
        {
            _bulletAgePerSecond = Base_AgePerSecond;
        }

        /// <summary>
        /// Range is speed divided by age rate; the default style gives 150 / 2.1, about 71.4. An
        /// age rate of zero gives an infinite range under float division.
        /// </summary>
        private void RecalcMaxBulletRange()
        {
            //maximum range of bullet
            float life = 1f / _bulletAgePerSecond;
            _maxBulletRange = life * _bulletSpeedPerSecond; //distance = speed  * time
        }

        public float MaxBulletRange
        {
            get { return _maxBulletRange; }
        }

        /// <summary>
        /// Parent must be set before Update runs, because position, rotation and orientation are
        /// read from it on every frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            //inherit position and velocity from parent (ship)


            Position = Parent.Position;
            Rotation = Parent.Rotation;

            this.Velocity = CalcOrientedVelocity(this.Parent.OrientationMatrix, 1f);

            // Normalizing is skipped for a zero vector, which has no direction and would give NaN
            // components.
            if (this.Velocity != Vector3.Zero)
            {
                this.Velocity.Normalize(); 
            }

            if (_shoot)
            {
                double millisecondsSinceLastBullet = gameTime.TotalGameTime.TotalMilliseconds - _timeOfLastBullet;
                // Milliseconds between volleys: with 40 shots per second and 2 projectiles per
                // shot this is 1000 / 20 = 50 ms; GunsX4 gives 1000 / 10 = 100 ms. A rate of zero
                // makes the interval infinite, so no volley fires.
                double bulletInterval = 1000f / ((float)_singleShotsFiredPerSecond / (float)_projectilesPerShot);

                if (millisecondsSinceLastBullet > bulletInterval)
                {
                    // Each case lays out one volley: 1 is a centre shot, 3 is the centre plus the
                    // mirrored outer pair, 4 is the inner and outer pairs, and 5 is the centre
                    // plus both pairs. Any other count, including 2, fires the outer pair. Later
                    // bullets are attempted only if the first bullet was obtained.
                    switch (_projectilesPerShot)
                    {
                        case 1:
                            Vector3 offset = new Vector3(BULLET_CENTER_OFFSET_X, BULLET_CENTER_OFFSET_Y, BULLET_CENTER_OFFSET_Z);
                            bool result = this.MakeOffsetBullet(offset, false);
                            if (result && this.OnFired != null) this.OnFired(this, EventArgs.Empty);
                            break;
                        case 3:
                            offset = new Vector3(BULLET_CENTER_OFFSET_X, BULLET_CENTER_OFFSET_Y, BULLET_CENTER_OFFSET_Z);
                            result = this.MakeOffsetBullet(offset, false);
                            if (result)
                            {
                                offset = new Vector3(BULLET_OUTER_OFFSET_X, BULLET_OUTER_OFFSET_Y, BULLET_OUTER_OFFSET_Z);
                                this.MakeOffsetBullet(offset, false);
                                this.MakeOffsetBullet(offset, true);

                                if (this.OnFired != null) this.OnFired(this, EventArgs.Empty);
                            }
                            break;
                        case 4: //double barrelled, mirrored
                            offset = new Vector3(BULLET_INNER_OFFSET_X, BULLET_INNER_OFFSET_Y, BULLET_INNER_OFFSET_Z);
                            result = this.MakeOffsetBullet(offset, false);
                            if (result)
                            {
                                this.MakeOffsetBullet(offset, true);

                                offset = new Vector3(BULLET_OUTER_OFFSET_X, BULLET_OUTER_OFFSET_Y, BULLET_OUTER_OFFSET_Z);
                                this.MakeOffsetBullet(offset, false);
                                this.MakeOffsetBullet(offset, true);


                                if (this.OnFired != null) this.OnFired(this, EventArgs.Empty);
                            }
                            break;
                        case 5: //double barrel plus center bullet
                            offset = new Vector3(BULLET_CENTER_OFFSET_X, BULLET_CENTER_OFFSET_Y, BULLET_CENTER_OFFSET_Z);
                            result = this.MakeOffsetBullet(offset, false);
                            if (result)
                            {
                                offset = new Vector3(BULLET_INNER_OFFSET_X, BULLET_INNER_OFFSET_Y, BULLET_INNER_OFFSET_Z);
                                this.MakeOffsetBullet(offset, false);
                                this.MakeOffsetBullet(offset, true);

                                offset = new Vector3(BULLET_OUTER_OFFSET_X, BULLET_OUTER_OFFSET_Y, BULLET_OUTER_OFFSET_Z);
                                this.MakeOffsetBullet(offset, false);
                                this.MakeOffsetBullet(offset, true);

                                if (this.OnFired != null) this.OnFired(this, EventArgs.Empty);
                            }
                            break;
                        default:
                            offset = new Vector3(BULLET_OUTER_OFFSET_X, BULLET_OUTER_OFFSET_Y, BULLET_OUTER_OFFSET_Z);
                            result = this.MakeOffsetBullet(offset, false);
                            if (result)
                            {
                                this.MakeOffsetBullet(offset, true);
                                if (this.OnFired != null) this.OnFired(this, EventArgs.Empty);
                            }
                            break;
                    }

					// Updated whether or not any bullet was obtained, so a volley skipped because
					// the pool was exhausted is not retried before the next interval.
					_timeOfLastBullet = gameTime.TotalGameTime.TotalMilliseconds;
                }
            }
        }

        /// <summary>
        /// Returns false when the pool has no free bullet. Because offset is a struct parameter,
        /// negating X for the mirrored side leaves the caller's vector unchanged.
        /// </summary>
        private bool MakeOffsetBullet(Vector3 offset, bool mirror)
        {
            bool result = false;
            Bullet bullet = this.Add();
            if (bullet != null)
            {
                this.SetupParticle(bullet);

                if (mirror)
                {
                    offset.X = -offset.X;
                }

                // Rotates the local barrel offset by the parent's orientation so that the barrels
                // follow the aircraft's heading.
                Vector3 orientedOffset = Vector3.Transform(offset, Parent.OrientationMatrix);
                bullet.Position += orientedOffset;

                if (Player != null)
                {
                    // Each spawned bullet is credited to both the player and that player's team.
                    MiGMadnessGame.PlayerManager[Player.Value].Stats.AddBulletsFired();
                    _world.TeamsList[MiGMadnessGame.PlayerManager[Player.Value].TeamAsIndex].Stats.AddBulletsFired();
                }


                _world.GeoGridManager.RegisterWithGrid(bullet);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Resets a reused bullet for a new flight: the velocity is the unit forward direction
        /// times the style speed, it starts at the system's position with age 0 and life 1, and it
        /// takes the current damage and age rate.
        /// </summary>
        public void SetupParticle(Bullet particle)
        {
            particle.Team = _team;
            particle.Owner = _owner2;

            particle.BulletStyle = _style;
            particle.Rotation = this.Rotation;
            particle.RotationalCenter = Vector3.Zero;


            particle.Velocity = this.Velocity * _bulletSpeedPerSecond;
            particle.Position = Position;
            particle.Age = 0f;
            particle.Life = 1f;
            particle.DamageMin = _projectileDamageMin;
            particle.DamageMax = _projectileDamageMax;
            particle.AgePerSecond = this.BulletAgePerSecond;
            particle.Used = true;

            particle.RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;
            // The orientation matrix is built once at spawn from the copied rotation; CreateItem
            // sets RecalcOrientationMatrixOnUpdate to false for pooled items.
            particle.OrientationMatrix = particle.CalcOrientationMatrix();
            particle.IsInvulnerable = _projectilesInvulnerable;
        }

        /// <summary>
        /// Builds a new pooled bullet at the current position with the current style values and the
        /// same elongated scale as ConfigurePreloadedItem.
        /// </summary>
        public override Bullet CreateItem()
        {
            Bullet p = null;
            p = new Bullet(this.Position, _projectileDamageMin, _projectileDamageMax);
            p.World = _world;
            p.Team = _team;
            p.Owner = _owner2;
            p.BulletStyle = _style;
            p.AgePerSecond = this.BulletAgePerSecond;

            //set defaults applying to all particles
            p.InitialCenter = new Vector3(0f, 0f, 0f);
            p.InitialRotation = new Vector3(0f, -MathHelper.ToRadians(90f), 0f);
            p.IsAffectedByGravity = false;
            p.RecalcOrientationMatrixOnUpdate = false;
            p.IsInvulnerable = _projectilesInvulnerable;

            p.Scale = new Vector3(this.BulletScaleModifier * _bulletScale * 2f, BulletScaleModifier * _bulletScale, BulletScaleModifier *  _bulletScale);

            return p;
        }

        /// <summary>
        /// Reverses the registrations made when a bullet was fired; nothing is unregistered when no
        /// world is set.
        /// </summary>
        public override void CleanupRecycledItem(Bullet item)
        {
            if (_world != null)
            {
                _world.UnregisterEntity(item);
                _world.GeoGridManager.UnregisterFromGrid(item);
            }
        }

        #endregion

        /// <summary>
        /// Read only inside ApplyStyle, so a new value changes bullet damage only after Style is
        /// next assigned.
        /// </summary>
        public float ProjectileDamageScale
        {
            get;
            set;
        }

        public BulletStyles Style
        {
            get { return _style; }
            set
            {
                _style = value;
                this.ApplyStyle();
            }
        }


        /// <summary>
        /// Style table: CannonX1 fires 1 bullet at 0.5 damage and speed 150; GunsX3 fires 3 at 0.04
        /// and 155; GunsX4 fires 4 at 0.06 and 170; CannonX5 fires 5 at 0.5 and 200; any other
        /// style fires 2 at 0.05 to 0.06 and 150. All damage values are multiplied by
        /// ProjectileDamageScale.
        /// </summary>
        private void ApplyStyle()
        {
            int projectilesPerShot = 2;
            bool projectilesInvulnerable = false;
            float projectileDamageMin = 0.05f;
            float projectileDamageMax = 0.06f;
            float projectileSpeed = 150f; // meters per second

            switch (_style)
            {
                case BulletStyles.CannonX1:
                    projectilesPerShot = 1;
                    projectilesInvulnerable = false;
                    projectileDamageMin = 0.5f * this.ProjectileDamageScale;
                    projectileDamageMax = 0.5f * this.ProjectileDamageScale;
                    projectileSpeed = 150f;
                    break;
                case BulletStyles.GunsX3:
                    projectilesPerShot = 3;
                    projectilesInvulnerable = false;
                    projectileDamageMin = 0.04f * this.ProjectileDamageScale;
                    projectileDamageMax = 0.04f * this.ProjectileDamageScale;
                    projectileSpeed = 155f;
                    break;

                case BulletStyles.GunsX4:
                    projectilesPerShot = 4;
                    projectilesInvulnerable = false;
                    projectileDamageMin = 0.06f * this.ProjectileDamageScale;
                    projectileDamageMax = 0.06f * this.ProjectileDamageScale;
                    projectileSpeed = 170f;
                    break;

                case BulletStyles.CannonX5:
                    projectilesPerShot = 5;
                    projectilesInvulnerable = false;
                    projectileDamageMin = 0.5f * this.ProjectileDamageScale;
                    projectileDamageMax = 0.5f * this.ProjectileDamageScale;
                    projectileSpeed = 200f;
                    break;
                default:
                    projectilesPerShot = 2;
                    projectilesInvulnerable = false;
                    projectileDamageMin = 0.05f * this.ProjectileDamageScale;
                    projectileDamageMax = 0.06f * this.ProjectileDamageScale;
                    projectileSpeed = 150f;
                    break;
            }

            _projectilesPerShot = projectilesPerShot;
            _projectilesInvulnerable = projectilesInvulnerable;
            _projectileDamageMin = projectileDamageMin;
            _projectileDamageMax = projectileDamageMax;

            _bulletSpeedPerSecond = projectileSpeed;

            // The age rate is reset before the range is recomputed, because the range depends on
            // it; any earlier BulletAgePerSecond value is discarded.
            this.RecalcAgePerSecond();
            this.RecalcMaxBulletRange();
        }

        public int SingleShotsFiredPerSecond
        {
            get { return _singleShotsFiredPerSecond; }
            set { _singleShotsFiredPerSecond = value; }
        }


        #region interface IShootSystem Members

        public SceneItem SceneItem
        {
            get { return this; }
        }

        /// <summary>
        /// Goes through BulletAgePerSecond so the range is recomputed as well.
        /// </summary>
        public float AgePerSecond
        {
            get { return this.BulletAgePerSecond; }
            set
            {
                this.BulletAgePerSecond = value;
            }
        }

        public bool Shoot
        {
            get { return _shoot; }
            set
            {
                _shoot = value;
            }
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
            get { return 0f; }
        }

        public float MaxRange
        {
            get { return this.MaxBulletRange; }
        }

        #endregion

        /// <summary>
        /// Returns every bullet in the pool through RecycleAll.
        /// </summary>
        public virtual void KillParticles()
        {
            this.RecycleAll();
        }

        /// <summary>
        /// Empty in this class; it is virtual so derived systems can override it.
        /// </summary>
        public virtual void PreloadPool()
        {
        }
    }
}
