using Microsoft.Xna.Framework;
using MiGMadness.Shapes;

namespace MiGMadness
{
    /// <summary>
    /// A particle ages from 0 towards 1 while used, retires at age 1, and is killed once its
    /// retirement is over.
    /// </summary>
    public class Particle : SceneItem
    {
        public Vector3 Heading { get; set; }

        private float _age = 0f;
        private float _agePerSecond = 0.25f;

        /// <summary>Indicates that this particle is "on" - that is it renders and updates</summary>
        private bool _used = true;

        /// <summary>Retiring simply means that the current behavior has run out of steam
        /// or has exhausted its capabilities.  This does not mean the object was
        /// killed, nor that it should be modulated or changed in any way.  It simply
        /// means that it has to wait for some more information to act outside its 
        /// current behavior.  for example, an enemy whose strafing pass has ended may retire
        /// if it doesn't have anything to do until it acquires a new target.</summary>
        private bool _isRetiring;
        /// <summary>
        /// Event that fires when the particle is reborn - that is, when its age becomes 0 when it had been 1.
        /// </summary>
        public event ParticleRebornEventDelegate OnParticleReborn;
        public Particle(Shape shape)
            : base(shape)
        {
        }
        public Particle(Shape shape, Vector3 initialPosition)
            : base(shape, initialPosition)
        {
        }
        public bool Used
        {
            get { return _used; }
            set { _used = value; }
        }

        /// <summary>
        /// Setting the age back to 0 from 1 or more raises OnParticleReborn; any other change
        /// raises nothing.
        /// </summary>
        public float Age
        {
            get { return _age; }
            set
            {
                float oldAge = _age;
                _age = value;
                if (value == 0 && oldAge >= 1f)
                {
                    if (OnParticleReborn != null)
                        OnParticleReborn(this, new ParticleEventArgs(this));
                }
            }
        }

        public float AgePerSecond
        {
            get { return _agePerSecond; }
            set { _agePerSecond = value; }
        }

        public bool IsRetiring
        {
            get { return _isRetiring; }
            set { _isRetiring = value; }
        }

        public override void Update(GameTime gameTime)
        {
            if (_used)
            {
                // At the default 0.25 per second a particle reaches age 1 after 4 seconds.
                _age += _agePerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (IsRetiring)
                {
                    // The base IsRetirementOver returns true, so a plain particle is killed on the
                    // update after it retires.
                    if (IsRetirementOver())
                        Kill();
                }
                else
                {
                    if (_age >= 1.0)
                        Retire();
                }
            }

            if (RecalcOrientationMatrixOnUpdate)
                OrientationMatrix = CalcOrientationMatrix();

            base.Update(gameTime);
        }

        public virtual bool IsRetirementOver()
        {
            return true;
        }

        public virtual void SetRotationalCenter(Vector3 center)
        {
            RotationalCenter = center;
        }

        /// <summary>
        /// Age is set to 1 so that the Age setter treats a later reset to 0 as a rebirth.
        /// </summary>
        public override void Kill(IEntity killer)
        {
            _used = false;
            _age = 1f;
            IsRetiring = false;
            base.Kill(killer);
        }

        /// <summary>
        /// Retiring stops self-rendering but keeps children rendering and everything updating, so
        /// subclasses can play out an ending.
        /// </summary>
        public virtual void Retire()
        {
            IsRetiring = true;
            RenderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderOnlyChildrenAndUpdateAll;
        }
    }
}
