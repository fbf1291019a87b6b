/*
 * Invisible projectile built on Particle: it returns no shape, has a radius of zero, uses a scale
 * twice as long on X, and carries damage bounds, a team and an owner for collision handling. While
 * it is used, not retiring, and its Age is below 1.0, each Update re-registers it with the world's
 * geo grid; Retire and Kill unregister it. World must therefore be set before the first Update,
 * Retire or Kill. Damage is the maximum bound when the owner is a human-piloted aircraft, and the
 * minimum otherwise.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public class HiddenProjectile : Particle, IProjectile
    {
        private const float HIDDEN_PROJECTILE_RADIUS = 0;

        private bool _isInvulnerable;
        private GeoGridReference _gridReference;
        private float _damageMax;
        private float _damageMin;
        private Teams _team;
        private IEntity _owner;
        private World _world;


        public HiddenProjectileStyles HiddenProjectileStyle
        {
            get;
            set;
        }

        /// <summary>
        /// This constructor leaves both damage bounds at 0 until they are set.
        /// </summary>
        public HiddenProjectile()
            : base(null)
        {
            // Projectiles don't use shapes
            Shape = null;
            Radius = HIDDEN_PROJECTILE_RADIUS;
            // With PyroProjectileScale 3 the scale is (6, 3, 3).
            Scale = new Vector3(Constants.PyroProjectileScale * 2, Constants.PyroProjectileScale, Constants.PyroProjectileScale);

            HiddenProjectileStyle = HiddenProjectileStyles.Default;
        }

        public HiddenProjectile(Vector3 initialPosition, float damageMin, float damageMax)
            : base(null, initialPosition)
        {
            Scale = new Vector3(
                Constants.PyroProjectileScale * 2,
                Constants.PyroProjectileScale,
                Constants.PyroProjectileScale);

            Radius = HIDDEN_PROJECTILE_RADIUS;

            DamageMin = damageMin;
            DamageMax = damageMax;

            HiddenProjectileStyle = HiddenProjectileStyles.Default;
        }

        #region IProjectile implementation

        public float DamageMax
        {
            get { return _damageMax; }
            set { _damageMax = value; }
        }

        public float DamageMin
        {
            get { return _damageMin; }
            set { _damageMin = value; }
        }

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

        public Teams Team
        {
            get { return _team; }
            set { _team = value; }
        }

        public IEntity Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public Vector3 WorldPosition
        {
            get { return Position; }
        }

        /// <summary>
        /// XNA's Matrix.Forward is -Z, so taking Backward as forward treats the orientation's +Z as
        /// the facing direction; ViewBehind is the mirror of this.
        /// </summary>
        public Vector3 ViewForward
        {
            get
            {
                return Vector3.Normalize(OrientationMatrix.Backward);
            }
        }

        public Vector3 ViewBehind
        {
            get
            {
                return Vector3.Normalize(OrientationMatrix.Forward);
            }
        }

        public Vector3 ViewAbove
        {
            get
            {
                return Vector3.Normalize(OrientationMatrix.Up);
            }
        }

        public Vector3 ViewBelow
        {
            get
            {
                return Vector3.Normalize(OrientationMatrix.Down);
            }
        }

        /// <summary>
        /// Passes itself to the shared entity collision test with the caller's invulnerability
        /// flag.
        /// </summary>
        public virtual bool Collide(IEntity entity, bool invulnerablesCanCollide)
        {
            return SceneItem.IsEntityCollision(this, entity, invulnerablesCanCollide);
        }

        public bool IsInvulnerable
        {
            get { return _isInvulnerable; }
            set { _isInvulnerable = value; }
        }

        /// <summary>
        /// Always null, in line with the projectile having no shape.
        /// </summary>
        public override MiGMadness.Shapes.Shape GetShape()
        {
            return null;
        }

        public override void Render()
        {
            // Bounding sphere
            if (MiGMadnessGame.Settings.DrawBoundingSpheres)
            {
                // The debug sphere's radius is the larger of the X and Y scales, 6 with the
                // default scale.
                var sphere = new BoundingSphere(Position, Math.Max(Scale.X, Scale.Y));
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Call base class update
            base.Update( gameTime);


            // Update Position in Geo Grid
            if (Used && Age < 1.0f && !IsRetiring)
                _world.GeoGridManager.RegisterWithGrid(this);
        }

        /// <summary>
        /// Detonate also comes through here, so detonating removes the projectile from the geo grid
        /// too.
        /// </summary>
        public override void Retire()
        {
            // Call base class retire
            base.Retire();

            // Remove from geo grid
            _world.GeoGridManager.UnregisterFromGrid(this);
        }

        public override void Kill()
        {
            // Call base class kill
            base.Kill();

            // Remove from geo grid
            _world.GeoGridManager.UnregisterFromGrid(this);
        }

        public void Detonate()
        {
            Retire();
        }

        #endregion


        /// <summary>
        /// Lerp with an amount of 0 or 1 returns one bound exactly. With min 2 and max 5, a
        /// human-piloted aircraft owner gets 5. An AI aircraft, a null owner or an owner that is
        /// not an aircraft gets 2.
        /// </summary>
        public float Damage
        {
            get
            {
                float lerpAmount = 0;

                var aircraft = Owner as AircraftInGame;
                if (aircraft != null && aircraft.HasHumanPilot)
                    lerpAmount = 1;

                return MathHelper.Lerp(_damageMin, _damageMax, lerpAmount);
            }
        }
    }
}
