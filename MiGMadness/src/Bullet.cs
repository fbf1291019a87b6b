/*
 * A bullet particle that ages like any Particle, keeps itself registered in the world's geo grid
 * while it is live, and computes its damage from its owner. Update runs the Particle aging first,
 * so a bullet that reaches age 1 retires, and Retire, Kill and Detonate all unregister it from the
 * grid. Render takes the shape from the shape factory for one frame instead of holding a Shape.
 * World must be assigned before Update, Retire or Kill, since they reach the grid manager through
 * it.
 */
using System;
using Microsoft.Xna.Framework;
using MiGMadness.Shapes;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness
{
    public class Bullet : Particle, IProjectile
    {
        private const float BULLET_RADIUS = 0f;

        private bool _isInvulnerable;
        private GeoGridReference _gridReference;
        private float _damageMax;
        private float _damageMin;
        private Teams _team;
        private IEntity _owner;
        private World _world;

        public BulletStyles BulletStyle { get; set; }

        public Bullet()
            : base(null)
        {
            Shape = null;
            Radius = BULLET_RADIUS;
            // The X scale is twice the others, so with BulletScale s the bullet is drawn at (2s,
            // s, s), stretched along its local X axis.
            Scale = new Vector3(Constants.BulletScale * 2f,
                                Constants.BulletScale,
                                Constants.BulletScale);
            BulletStyle = BulletStyles.Default;
        }

        public Bullet(Vector3 initialPosition, float damageMin, float damageMax)
            : base(null, initialPosition)
        {
            Scale = new Vector3(Constants.BulletScale * 2f,
                                Constants.BulletScale,
                                Constants.BulletScale);

            Radius = BULLET_RADIUS;

            DamageMin = damageMin;
            DamageMax = damageMax;
            BulletStyle = BulletStyles.Default;
        }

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

        public Vector3 ViewForward
        {
            // Each view vector is normalized, so it stays unit length even when the orientation
            // matrix carries scale.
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
            return SceneItem.IsEntityCollision(this, entity, invulnerablesCanCollide);
        }

        public bool IsInvulnerable
        {
            get { return _isInvulnerable; }
            set { _isInvulnerable = value; }
        }

        public override Shape GetShape()
        {
            return MiGMadnessGame.ShapeFactory.GetBulletShape();
        }

        public override void Render()
        {
            // Only live bullets draw: once Age reaches 1 or Used is cleared, nothing renders.
            if (Used && Age < 1f)
            {
                BulletShape bulletShape = (BulletShape)GetShape();

                if (bulletShape != null)
                {
                    bulletShape.WorldMatrix = WorldMatrix;

                    bulletShape.RenderStyle = RenderStyle.Midday;
                    bulletShape.BulletStyle = BulletStyle;

                    // Shape is set only for the duration of base.Render and is reset to null
                    // afterwards, matching the null the constructors leave in place.
                    Shape = bulletShape;
                }
                base.Render();
                Shape = null;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // base.Update may already have retired the bullet this frame, which unregistered it;
            // the IsRetiring check stops it being registered again.
            if (Used && Age < 1f)
            {
                if (!IsRetiring)
                {
                    _world.GeoGridManager.RegisterWithGrid(this);
                }
            }
        }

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

        public void Detonate()
        {
            Retire();
        }

        public float Damage
        {
            get
            {
                var pct = 0.0f;

                var aircraft = Owner as AircraftInGame;
                if (aircraft != null && aircraft.HasHumanPilot)
                    pct = 1f;

                // A weight of 0 or 1 picks one end of the range: a human-piloted AircraftInGame
                // owner gets DamageMax, and any other owner, or none, gets DamageMin; with min 5
                // and max 10 that is 10 versus 5.
                return MathHelper.Lerp(_damageMin, _damageMax, pct);
            }
        }
    }
}
