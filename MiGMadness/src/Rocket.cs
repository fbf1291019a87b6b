/*
 * A projectile particle whose behavior depends on Style. Missiles steer toward a threatening
 * aircraft inside a forward cone; mortars tumble, slow down, jitter and then explode with area
 * damage and scoring; the default rocket flies along its heading. Each Update applies the style's
 * steering, then runs the base particle update, then re-registers the rocket in the world's geo
 * grid and switches the trail on or off by age. Grid searches reuse the GeoGridItems buffer and
 * clear it afterwards. World must be assigned before Update, Detonate, Retire or Kill, since each
 * dereferences it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MiGMadness.Common;
using MiGMadness.Common.Extensions;

using MiGMadness.Shapes;

namespace MiGMadness
{
    public class Rocket : Particle, IProjectile, IAudioEmitter
    {
        #region Constants

        private const float ROCKET_RADIUS = 0.0f;

        /// <summary>
        /// Both bounds are 1, so Damage comes out as 1 for any owner unless the second constructor
        /// or the properties set other bounds.
        /// </summary>
        public const float ROCKET_DAMAGE_MIN = 1.0f;
        public const float ROCKET_DAMAGE_MAX = 1.0f;

        /// <summary>
        /// Angle of the BoundingCone around ViewForward within which CheckTargetLock accepts a new
        /// target.
        /// </summary>
        public const float HomingForwardConeAngle = (float)(Math.PI / 2.0);

        #endregion

        /// <summary>
        /// Set when a mortar enters its beeping phase, so the MortarBeeps cue plays once per rocket
        /// rather than every frame.
        /// </summary>
        public Boolean HasCountdownStarted { get; set; }
        
        #region Constructors

        public Rocket()
            : base((Shape)null)
        {
            // Shape stays null outside Render, which assigns the style's shape only for the
            // duration of the base render call.
            Shape = null;
            Radius = ROCKET_RADIUS;
            Scale = new Vector3(ROCKET_SCALE, ROCKET_SCALE, ROCKET_SCALE);
            _rocketTrail = new RocketTrail();
            _rocketTrail.Name = String.Format("Rocket{0}", Name);
            Add(_rocketTrail);
        }

        public Rocket(Vector3 initialPosition, float damageMin, float damageMax)
            : base((Shape)null, initialPosition)
        {
            Scale = new Vector3(ROCKET_SCALE, ROCKET_SCALE, ROCKET_SCALE);
            Radius = ROCKET_RADIUS;
            DamageMin = damageMin;
            DamageMax = damageMax;
            _rocketTrail = new RocketTrail();
            _rocketTrail.Name = String.Format("Rocket{0}", Name);
            Add(_rocketTrail);
            HasCountdownStarted = false;
        }
        #endregion

        #region Properties

        public RocketTrail RocketTrail { get { return _rocketTrail; } set { _rocketTrail = value; } }

        /// <summary>
        /// Gets orset the rockets maximum amount of damage.
        /// </summary>
        public float DamageMax
        {
            get { return _damageMax; }
            set { _damageMax = value; }
        }

        /// <summary>
        /// Gets or sets the rockets minimum amount of damage.
        /// </summary>
        public float DamageMin
        {
            get { return _damageMin; }
            set { _damageMin = value; }
        }

        /// <summary>
        /// Gets or sets the World.
        /// </summary>
        public World World
        {
            get { return _world; }
            set { _world = value; }
        }

        public GeoGridReference GeoGridReference
        {
            get { return _gridReference; }
            set { _gridReference = value; }
        }

        /// <summary>
        /// Gets or sets the projectile's Team.
        /// </summary>
        public Teams Team
        {
            get { return _team; }
            set { _team = value; }
        }

        /// <summary>
        /// Gets or sets the projectile's Owner.  The Owner's weapon was the source of the projectile.
        /// </summary>
        public IEntity Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public Vector3 WorldPosition
        {
            get { return Position; }
            set { Position = value; }
        }

        public Vector3 ViewForward
        {
            // The rocket's nose is the orientation matrix's Backward vector (+Z in XNA), so
            // ViewForward and ViewBehind are swapped relative to the matrix's own Forward and
            // Backward.
            get { return Vector3.Normalize(OrientationMatrix.Backward); }
        }

        public Vector3 ViewBehind
        {
            get { return Vector3.Normalize(OrientationMatrix.Forward); }
        }

        public Vector3 ViewAbove
        {
            get { return Vector3.Normalize(OrientationMatrix.Up); }
        }

        public Vector3 ViewBelow
        {
            get { return Vector3.Normalize(OrientationMatrix.Down); }
        }
        #endregion

        public virtual Boolean Collide(IEntity entity, Boolean invulnerablesCanCollide)
        {
            return SceneItem.IsEntityCollision(this, entity, invulnerablesCanCollide);
        }

        public Boolean IsInvulnerable { get { return false; } }

        /// <summary>
        /// Looked up on every Render; any style other than Mortar or Missile gets the plain rocket
        /// shape.
        /// </summary>
        public override Shape GetShape()
        {
            Shape shape = null;
            switch (_style)
            {
                case RocketStyles.Mortar:
                    shape = MiGMadnessGame.ShapeFactory.GetMortarShape();
                    break;
                case RocketStyles.Missile:
                    shape = MiGMadnessGame.ShapeFactory.GetMissileShape();
                    break;
                default: // e.g. RocketStyles.Default:
                    shape = MiGMadnessGame.ShapeFactory.GetRocketShape();
                    break;
            }
            return shape;
        }

        /// <summary>
        /// Keeps the current lock while that aircraft still reports itself a threat to this rocket.
        /// Otherwise it searches a radius of four grid cells around GeoGridReference. It takes the
        /// first threatening aircraft whose position lies in the forward cone, in search order
        /// rather than by distance. Returns null when nothing qualifies.
        /// </summary>
        public AircraftInGame CheckTargetLock(GameTime gameTime)
        {
            AircraftInGame target = null;
            
            if (_targetLocked != null && _targetLocked.IsThreat(this))
            {
                target = _targetLocked;
            }

            // search for a target
            if (target == null)
            {
                GeoGridItems finalSearchResults = GeoGridItems;
                // Fills the shared buffer in place; the rocket then removes itself so its own
                // entry is never considered.
                _world.GeoGridManager.GetItemsRadius(GeoGridReference, _world.GeoGridManager.GridSize * 4, ref finalSearchResults);
                finalSearchResults.Remove(this);
                for (Int32 i = 0; i < finalSearchResults.Count; ++i)
                {
                    AircraftInGame aircraftInGame = finalSearchResults[i] as AircraftInGame;
                    if (aircraftInGame != null)
                    {
                        Boolean isThreat = aircraftInGame.IsThreat(this);
                        if (isThreat)
                        {
                            //calculate the look at vector
                            BoundingCone cone = new BoundingCone(WorldPosition, ViewForward, HomingForwardConeAngle);
                            if (cone.Intersects(aircraftInGame.WorldPosition))
                            {
                                target = aircraftInGame;
                                break;
                            }
                        }
                    }
                }
                finalSearchResults.Clear();
            }

            return target;
        }

        public override void Update(GameTime gameTime)
        {
            // calc the orientation matrix
            switch (_style)
            {
                case RocketStyles.Missile:
                    // Homing starts only once Age exceeds 0.05; after that the lock is
                    // re-evaluated every frame.
                    if (Age > 0.05f)
                    {
                        // is there a target to lock onto
                        _targetLocked = CheckTargetLock(gameTime);
                        if (_targetLocked!=null)
                        {
                            Vector3 pos1 = WorldPosition;
                            Vector3 pos2 = _targetLocked.WorldPosition;
                            Vector3 diff = pos2 - pos1;

                            // Skips steering when the target sits exactly on the rocket, where
                            // Normalize would divide by zero.
                            if (diff != Vector3.Zero)
                            {
                                diff.Normalize();

                                // Only X and Y of the direction are used, giving a heading in the
                                // plane. (540 - degrees) % 360 mirrors it: 90 maps to 90, 0 maps
                                // to 180 and 270 maps to 270.
                                Vector2 v = new Vector2(diff.X, diff.Y);
                                Single degrees = MathHelperExtended.DegreesFromVector(v);

                                Single radZ = MathHelper.ToRadians((540.0f - degrees) % 360.0f);
                                Single radY = MathHelper.ToRadians((540.0f - degrees) % 360.0f);
                                // The same angle drives both X and Z of the rotation vector; the
                                // variable named radX, fixed at zero, goes into Y.
                                Single radX = 0; // never let it roll along the axis
                                Vector3 rot = Vector3.Zero;
                                rot.Y = radX;
                                rot.X = radY;
                                rot.Z = radZ;

                                // Moves 17 percent of the way from the current Rotation toward the
                                // target angles each call. The factor is not scaled by elapsed
                                // time, so the turn per second follows the frame rate.
                                rot = MathHelperExtended.FixRotationVector3(Rotation.LerpAngleVector(rot, 0.17f));

                                Rotation = rot;
                                // The matrix, forward and up vectors and velocity are all rebuilt
                                // from the new Rotation, so the missile flies along its new nose
                                // at the full RocketSpeedPerSecond.
                                OrientationMatrix = CalcOrientationMatrix();
                                ForwardVector = CalcOrientedForwardVector(OrientationMatrix);
                                UpVector = CalcOrientedUpVector(OrientationMatrix);
                                Velocity = CalcOrientedVelocity(OrientationMatrix, RocketSpeedPerSecond);
                            }
                        }
                    }
                    break;
                case RocketStyles.Mortar:
                    // Change the orientation slightly each frame to make the normally static shape look more interesting.
                    float xAngleOffset = MathHelper.Pi * 1.5f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    float yAngleOffset = MathHelper.Pi * 1.9f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    float zAngleOffset = MathHelper.Pi * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    Matrix rotationMatrix = Matrix.CreateRotationY(yAngleOffset) * Matrix.CreateRotationX(xAngleOffset) * Matrix.CreateRotationZ(zAngleOffset);
                    OrientationMatrix = OrientationMatrix * rotationMatrix;
                    ForwardVector = CalcOrientedForwardVector(OrientationMatrix);
                    UpVector = CalcOrientedUpVector(OrientationMatrix);
                    // Slow down over time.
                    Vector3 rightVelocity = -Velocity;
                    if (rightVelocity != Vector3.Zero)
                    {
                        rightVelocity.Normalize();
                        rightVelocity *= RocketSpeedPerSecond * 0.9f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        Velocity += rightVelocity;
                    }
                    // Detonate
                    if (Age > 0.9f)
                    {
                        // Age above 0.9 is tested first, so detonation wins. Between 0.7 and 0.9
                        // the velocity is replaced every frame by a random vector with Z zeroed,
                        // scaled by half of RocketSpeedPerSecond.
                        Detonate();
                    }
                    else if (Age > 0.7f)
                    {
                        Vector3 randomV = RandomHelper.GetRandomVector3();
                        randomV.Z = 0.0f;
                        Velocity = randomV * RocketSpeedPerSecond * 0.5f;

                        if (!HasCountdownStarted)
                        {
                            MiGMadnessGame.AudioManager.Play3DCue(SoundCues.MortarBeeps, this);
                            HasCountdownStarted = true;
                        }
                    }
                    break;
                default: // e.g. RocketStyles.Default:

                        // Only rockets owned by an AI-piloted aircraft have their velocity reset
                        // each frame from Heading at AnimatedSpeedPerSecond. Human-owned rockets
                        // and rockets without an aircraft owner keep whatever velocity they
                        // already have.
                        AircraftInGame parent = Owner as AircraftInGame;

                        if (parent != null && parent.HasHumanPilot == false)
                        {
                            Velocity = Heading * AnimatedSpeedPerSecond;
                        }


                    break;
            }

            // Runs after the style steering, so the base update sees this frame's velocity and
            // orientation.
            base.Update(gameTime);

            // While the rocket is in use, younger than 1.0 and not retiring, it is registered with
            // the grid again each frame. In that state the trail emits, except for mortars, whose
            // trail stays off; every other case turns the trail off.
            if (Used && Age < 1.0f && !IsRetiring)
            {
                _world.GeoGridManager.RegisterWithGrid(this);
                switch (_style)
                {
                    case RocketStyles.Mortar:
                        _rocketTrail.ParticlesPerSecond = 0;
                        break;
                    default:
                        _rocketTrail.ParticlesPerSecond = ParticleSystems.RocketTrailParticleSystem.MaxParticlesPerSecond;
                        break;
                }
            }
            else
            {
                _rocketTrail.ParticlesPerSecond = 0;
            }
        }

        /// <summary>
        /// Only mortars do anything before retiring: they explode and damage every threatening
        /// aircraft within seven grid cells. Missiles and default rockets just retire, which also
        /// unregisters them from the grid.
        /// </summary>
        public void Detonate()
        {
            switch (_style)
            {
                case RocketStyles.Mortar:
                    MiGMadnessGame.AudioManager.Play3DCue(SoundCues.Explosion, this);

                    ParticleSystemsShared.ExplosionParticleSystem.AddBigExplosion(WorldPosition);
                    GeoGridItems finalSearchResults = GeoGridItems;
                    _world.GeoGridManager.GetItemsRadius(GeoGridReference, _world.GeoGridManager.GridSize * 7, ref finalSearchResults);
                    finalSearchResults.Remove(this);
                    for (Int32 i = 0; i < finalSearchResults.Count; ++i)
                    {
                        AircraftInGame aircraftInGame = finalSearchResults[i] as AircraftInGame;
                        if (aircraftInGame != null)
                        {
                            Boolean isThreat = aircraftInGame.IsThreat(this);
                            if (isThreat)
                            {
                                AircraftInGame owningParent = Owner as AircraftInGame;
                                // owningPlayer is found only when the owner is an aircraft with a
                                // PlayerIndex; otherwise only team stats are updated below.
                                Player owningPlayer = null;
                                if (owningParent != null)
                                {
                                    if (owningParent.PlayerIndex != null)
                                    {
                                        owningPlayer = MiGMadnessGame.PlayerManager[(PlayerIndex)owningParent.PlayerIndex];
                                    }
                                }
                                Int32 scoreDelta;
                                // An aircraft that is already exploding still takes damage but is
                                // worth zero score, so repeated blasts on a dying aircraft add no
                                // points.
                                if (aircraftInGame.AircraftState != AircraftState.Exploding)
                                {
                                    scoreDelta = Constants.RocketHitScore;
                                }
                                else
                                {
                                    scoreDelta = 0;
                                }

                                // With FriendlyFire off, a teammate takes no damage and no score
                                // changes. With it on, the teammate is damaged, and the owner's
                                // player and team lose the hit score, with the player also
                                // recording team damage. Enemies are always damaged and add score
                                // and a hit to the owner's side.
                                Boolean isTeamDamage = owningParent.Team == aircraftInGame.Team;

                                if (!isTeamDamage || MiGMadnessGame.Settings.FriendlyFire)
                                {
                                    // Damage is scaled by the world's damage modifier; with Damage
                                    // 1 and a modifier of 1.5 the aircraft takes 1.5.
                                    aircraftInGame.TakeDamage(Damage * _world.ModifierDamage, Owner, true);
                                }

                                if (isTeamDamage)
                                {
                                    if (MiGMadnessGame.Settings.FriendlyFire)
                                    {
                                        if (owningPlayer != null)
                                        {
                                            owningPlayer.Stats.AddTeamDamage();
                                            owningPlayer.Stats.AddScore(-scoreDelta);
                                        }
                                        _world.TeamsList[owningParent.TeamAsIndex].Stats.AddScore(-scoreDelta);
                                    }
                                }
                                else
                                {
                                    if (owningPlayer != null)
                                    {
                                        owningPlayer.Stats.AddBulletHitsFor();
                                        owningPlayer.Stats.AddScore(scoreDelta);
                                        owningPlayer.ScoreHighlight = 1.0f;
                                    }
                                    _world.TeamsList[owningParent.TeamAsIndex].Stats.AddBulletHitsFor();
                                    _world.TeamsList[owningParent.TeamAsIndex].Stats.AddScore(scoreDelta);
                                }

                                // The victim's team, and its human player when it has one, record
                                // a hit against them for every threatening aircraft in range,
                                // whether or not it is team damage.
                                if (aircraftInGame.HasHumanPilot)
                                {
                                    HumanPilot p = aircraftInGame.Pilot as HumanPilot;
                                    MiGMadnessGame.PlayerManager[p.PlayerIndex].Stats.AddBulletHitsAgainst();
                                }
                                _world.TeamsList[aircraftInGame.TeamAsIndex].Stats.AddBulletHitsAgainst();
                            }
                        }
                    }
                    finalSearchResults.Clear();
                    break;
                case RocketStyles.Missile:
                    break;
                default:
                    break;
            }
            // Retire also removes the rocket from the geo grid, so a detonated mortar stops
            // appearing in other searches.
            Retire();
        }

        /// <summary>
        /// Retire and Kill both unregister from the grid, so neither path leaves a stale grid entry
        /// behind.
        /// </summary>
        public override void Retire()
        {
            base.Retire();
            _world.GeoGridManager.UnregisterFromGrid(this);
        }

        public override void Kill()
        {
            base.Kill();
            _world.GeoGridManager.UnregisterFromGrid(this);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            if (_rocketTrail != null)
            {
                _rocketTrail.LoadContent();
            }
        }

        /// <summary>
        /// Shape is set from GetShape only while base.Render runs and is cleared right after, so
        /// the model appears only while the rocket is in use and younger than 1.0. base.Render
        /// still runs in every case.
        /// </summary>
        public override void Render()
        {
            if (Used && Age < 1.0f)
            {
                // get the shape corresponding to the Style
                Shape shape = GetShape();
                if (shape != null)
                {
                    // transform it with the current orentation matrix
                    shape.WorldMatrix = WorldMatrix;
                    // and add it to the list of shapes to be rendered
                    Shape = shape;
                }
            }
            else
            {
                Shape = null;
            }

            base.Render();

            Shape = null;
        }

        #region Public
        /// <summary>
        /// Static, so changing it alters the speed of every rocket, including missile velocity,
        /// mortar deceleration and the default animated speed.
        /// </summary>
        public static Single RocketSpeedPerSecond = 100;

        public AircraftInGame TargetLocked { get { return _targetLocked; } set { _targetLocked = value; } }


        public GeoGridItems GeoGridItems { get { return _geoGridItems; } set { _geoGridItems = value; } }
        
        public RocketStyles Style { get { return _style; } set { _style = value; } }

        #endregion


        #region Private

        private float _damageMax = Rocket.ROCKET_DAMAGE_MAX;
        private float _damageMin = Rocket.ROCKET_DAMAGE_MIN;

        private Vector3 _forwardVector;
        private Vector3 _upVector;

        private RocketStyles _style;

        private GeoGridReference _gridReference;

        GeoGridItems _geoGridItems = new GeoGridItems(); // Avoid allocating this GeoGridItems on every Update loop execution.

        AircraftInGame _targetLocked;
        Teams _team;
        IEntity _owner;
        World _world;
        RocketTrail _rocketTrail;

        public static float ROCKET_SCALE = 0.12f;

        public Vector3 ForwardVector { get { return _forwardVector; } set { _forwardVector = value; } }

        public Vector3 UpVector { get { return _upVector; } set { _upVector = value; } }


        
        /// <summary>
        /// The lerp weight is 1 only when the owner is a human-piloted aircraft, otherwise 0. With
        /// DamageMin 2 and DamageMax 5, a human's rocket deals 5 and an AI's or ownerless rocket
        /// deals 2.
        /// </summary>
        public float Damage
        {
            get
            {
                Single Scalar = 0.0f;

                AircraftInGame owner = Owner as AircraftInGame;

                if (owner != null)
                {
                    if (owner.HasHumanPilot)
                    {
                        Scalar = 1.0f;
                    }
                }

                return MathHelper.Lerp(_damageMin, _damageMax, Scalar);
            }
        }
        
        /// <summary>
        /// Eases launch speed from half to full. With the default speed of 100 the lerp yields 50
        /// at fraction 0 and 100 at fraction 1, the fraction coming from Age within the range 0 to
        /// 0.25.
        /// </summary>
        public float AnimatedSpeedPerSecond
        {
            get
            {
                float percentDuration = MiGMadness.Common.Extensions.MyExtensions.PosInRange(Age, 0.0f, 0.25f);
                return MathHelper.Lerp(RocketSpeedPerSecond * 0.5f, RocketSpeedPerSecond, percentDuration);
            }
        }
        #endregion
    }
}
