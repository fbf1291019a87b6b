/*
 * Each frame, Update drains the pickup's life through TakeDamage, shrinks its speed and spin
 * towards zero without changing direction or sign, and advances its angle before the base update
 * runs. The remaining members expose the pickup as an IEntity. Its world position maps straight
 * onto the scene position, and its view directions are read from the orientation matrix. Collision
 * testing is handed to the shared SceneItem check.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    /// <summary>
    /// A pickup loses life steadily, slows its drift and spin, and takes part in collisions as an
    /// entity.
    /// </summary>
    public class PickupBase<T> : SceneItem, IEntity
    {
        private GeoGridReference _gridReference;
        /// <summary>
        /// PowerupPickup stores its PowerupType here.
        /// </summary>
        private T _quantity;
        private float _lifeDecayPerSecond;
        private Teams _team;
        private IEntity _owner;
        private World _world;
        private float _angle;
        private float _rotationVelocity;

        public PickupBase()
        {
        }

        public T Value
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public float LifeDecayPerSecond
        {
            get { return _lifeDecayPerSecond; }
            set { _lifeDecayPerSecond = value; }
        }

        public float RotationVelocity
        {
            get { return _rotationVelocity; }
            set { _rotationVelocity = value; }
        }

        public float Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public override void Update(GameTime gameTime)
        {
            // Every per-second rate below is multiplied by this, so decay and drag do not depend
            // on frame rate.
            var elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Life decays by damage with no attacker; at 0.1 per second a pickup at life 1 lasts
            // 10 seconds.
            TakeDamage(_lifeDecayPerSecond * elapsedSeconds, null, false);

            var speed = Velocity.Length();
            // Speed falls by 7 units per second and stops at zero instead of reversing.
            if (speed > 0f)
            {
                // Direction is captured before speed is reduced, and only when speed is above
                // zero, so Normalize never sees a zero vector; for velocity (3,4,0) the speed is
                // 5, and if drag times elapsed time is 6 the result clamps to zero.
                var direction = Velocity;
                direction.Normalize();
                speed -= Constants.PickupDragPerSecond * elapsedSeconds;
                if (speed < 0f)
                    speed = 0f;
                Velocity = direction * speed;
            }

            // Spin slows by 90 degrees per second towards zero, keeping its direction.
            var spin = Math.Abs(_rotationVelocity);
            if (spin != 0f)
            {
                // The sign is taken before the magnitude shrinks, so a spin clamped to zero is
                // never flipped to the other direction.
                float spinSign = Math.Sign(_rotationVelocity);
                spin -= Constants.PickupRotationDragPerSecond * elapsedSeconds;
                if (spin < 0f)
                    spin = 0f;
                _rotationVelocity = spinSign * spin;
            }

            // The angle uses the spin after this frame's drag, in the same units per second as
            // RotationVelocity.
            _angle += _rotationVelocity * elapsedSeconds;
            base.Update(gameTime);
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
            set { Position = value; }
        }

        public Vector3 ViewForward
        {
            // ViewForward uses the matrix's Backward (+Z) and ViewBehind its Forward (-Z);
            // normalizing keeps them unit length even if the matrix is scaled.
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

        public virtual bool Collide(IEntity entity, bool invulnerablesCanCollide)
        {
            // This is virtual, so subclasses can replace the shared entity collision test.
            return SceneItem.IsEntityCollision(this, entity, invulnerablesCanCollide);
        }

        public bool IsInvulnerable
        {
            // Pickups are never invulnerable.
            get { return false; }
        }
    }
}
