using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.ContentTypes;
using MiGMadness;
using MiGMadness.Shapes;

namespace MiGMadness
{
    /// <summary>
    /// A smoke cloud particle.
    /// </summary>
    public class Smoke : Particle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Smoke"/> class.
        /// </summary>
        /// <param name="initialPosition">The initial position.</param>
        public Smoke(Vector3 initialPosition) : base(null, initialPosition)
        {            
            // The centre offset of (-0.5, -0.5) places the origin in the middle of a unit quad.
            this.InitialCenter = new Vector3(-0.5f, -0.5f, 0.0f);                
            this.Scale = new Vector3(0f, 0f, 0f);                
            this.MoveSpeedPerSecond = 0f;
        }
        #region private Fields
        private float _angle;
        private float _minScale = 0f;
        /// <summary>
        /// By default the smoke fades in and then out. When false, it only fades out.
        /// </summary>
        private bool _fadeIn = true;
        /// <summary>
        /// Opacity is scaled by this value, so by default the smoke peaks at 50% opacity.
        /// </summary>
        private float _maxOpacity = 0.5f;
        private float _maxScale = 10f;
        private float _moveSpeedPerSecond = 10f;
        private float _rotationPerSecond = 0.1f;
        private float _scalePerSecond = 0.25f;
        private Color _smokeColor = Color.White;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the smoke movement speed per second.
        /// </summary>
        /// <value>
        /// The smoke movement speed per second.
        /// </value>
        public float MoveSpeedPerSecond
        {
            get { return _moveSpeedPerSecond; }
            set { _moveSpeedPerSecond = value; }
        }
        /// <summary>
        /// Gets the minimum scale.
        /// </summary>
        /// <value>
        /// The minimum scale.
        /// </value>
        public float MinScale
        {
            get { return _minScale; }
            set { _minScale = value; }
        }
        /// <summary>
        /// Gets the maximum scale.
        /// </summary>
        /// <value>
        /// The maximum scale.
        /// </value>
        public float MaxScale
        {
            get { return _maxScale; }
            set { _maxScale = value; }
        }
        /// <summary>
        /// Gets the scale per second.
        /// </summary>
        /// <value>
        /// The scale per second.
        /// </value>
        public float ScalePerSecond 
        {
            get { return _scalePerSecond; }
            set { _scalePerSecond = value; }
        }
        /// <summary>
        /// Gets the angle of the smoke cloud
        /// </summary>
        public float Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }
        /// <summary>
        /// Gets the rotation per second.
        /// </summary>
        /// <value>
        /// The rotation per second.
        /// </value>
        public float RotationPerSecond
        {
            get { return _rotationPerSecond; }
            set { _rotationPerSecond = value; }
        }
        /// <summary>
        /// Gets the maximum opacity.
        /// </summary>
        /// <value>
        /// The maximum opacity.
        /// </value>
        public float MaxOpacity
        {
            get { return _maxOpacity; }
            set { _maxOpacity = value; }
        }
        /// <summary>
        /// Gets a value indicating whether to fade in the smoke or fade it out.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [fade in]; otherwise, <c>false</c>.
        /// </value>
        public bool FadeIn
        {
            get { return _fadeIn; }
            set { _fadeIn = value; }
        }
        /// <summary>
        /// Gets the color of the smoke.
        /// </summary>
        /// <value>
        /// The color of the smoke.
        /// </value>
        public Color SmokeColor
        {
            get { return _smokeColor; }
            set { _smokeColor = value; }
        }
        
        /// <summary>
        /// Gets/sets a value indicating whether this <see cref="Smoke"/> is alive.
        /// </summary>
        public bool IsAlive
        {
            // Age runs from 0 to 1 over the particle's life. At 1 or above the particle counts as
            // dead.
            get { return Age < 1.0f; }
            set
            {
                if (value)
                {
                    // Setting IsAlive to true restarts the life at age 0. Setting it to false ends
                    // it by setting age to 1.
                    Age = 0.0f;
                }
                else
                {
                    Age = 1.0f;
                }
            }
        }
        #endregion

        /// <summary>
        /// Updates the specified smoke effect.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Update(GameTime gameTime)
        {
            // The base update comes first, so Age and Used are current before they are read.
            base.Update(gameTime);

            // Unused particles keep an opacity of 0, so they are invisible.
            float smokeOpacity = 0f;
            
            if(this.Used)
            {
                float smokeScaleRange = this.MaxScale - this.MinScale;
                // The scale grows linearly with age. With MinScale 0 and MaxScale 10, an age of
                // 0.3 gives a scale of 3.
                float scale = this.MinScale + (smokeScaleRange * this.Age);
                this.Scale = new Vector3(scale, scale, scale);
                
                if(this.FadeIn)
                {
                    // The fade-in is a triangle that peaks at age 0.5. Ages 0.25 and 0.75 both
                    // give 0.5, which times the MaxOpacity of 0.5 gives 0.25.
                    float opacityAdjustmentOffset = (this.Age - 0.5f);
                    if(opacityAdjustmentOffset < 0)
                    {
                        smokeOpacity = this.Age * 2;
                    }
                    else
                    {
                        smokeOpacity = (float)(1 - (opacityAdjustmentOffset * 2));
                    }                    
                }
                else
                {
                    // The fade-out falls linearly from 1 at birth. It is clamped because Age can
                    // go outside the range 0 to 1.
                    smokeOpacity = (float)(1 - this.Age);
                    if (smokeOpacity < 0)
                    {
                        smokeOpacity = 0;
                    }
                    else if (smokeOpacity > 1)
                    {
                        smokeOpacity = 1;
                    }                    
                }

                this.Angle += (float)gameTime.ElapsedGameTime.TotalSeconds * this.RotationPerSecond;
                // A negative rotation rate can drive the angle below zero. It is wrapped back into
                // positive degrees before the modulo.
                if (this.Angle < 0)
                {
                    this.Angle = (360 + this.Angle);
                }
                // The angle is taken modulo 360 and converted to radians. Only the Z rotation,
                // which spins the quad in its own plane, is non-zero.
                float radians = MathHelper.ToRadians(this.Angle % 360);
                float rotationZ = 0f;   
                float rotationX = 0f;   
                        
                this.Rotation.Y = rotationX;
                this.Rotation.X = rotationZ;
                this.Rotation.Z = radians;
            }

            this.Opacity = smokeOpacity * this.MaxOpacity;
        }
    }
}
