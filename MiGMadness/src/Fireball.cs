/*
 * Drives one fireball particle's look from its Age, where 0 is fresh and 1 or more is spent. While
 * Used, each Update grows the scale linearly from MinScale to MaxScale, picks an opacity curve and
 * spins the particle about Z. The opacity is then scaled by MaxOpacity, and a colour is darkened
 * toward black by Age. IsAlive reads and writes that same Age, so setting it restarts or ends the
 * animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Shapes;

namespace MiGMadness
{
    /// <summary>
    /// Conclusion:
    /// 
    /// Uses a particle stays in and living.
    /// - I need both a reset color and an aging modifier for fire color (just one or the other).
    /// - I need age multiplier when I set for particle.Age instead of message.Age. Its based upon 1/second so should give me a nice finishing time.
    /// - Like bullet, when we're in alpha range, and we activate it, set the age to 0.
    /// - We need spinning
    /// - Scale to grow then shrink
    /// </summary>
    public class Fireball : Particle
    {
        /// <summary>
        /// FadeIn picks the opacity curve: either a rise then fall peaking at Age 0.5, or a plain
        /// fade from full opacity at Age 0.
        /// </summary>
        bool _fadeIn = true;
        float _maxOpacity = 0.5f;
        float _maxScale = 10f;
        float _moveSpeedPerSecond = 10f;
        float _rotationPerSecond = 0.1f;
        float _scalePerSecond = 0.25f;
        Color _fireballColor = Color.White;
        /// <summary>
        /// _angle accumulates in degrees across Updates; only its value modulo 360 is turned into
        /// radians.
        /// </summary>
        float _angle = 0;
        float _minScale = 0f;
        Color _fireballColorAged;

        /// <summary>
        /// The base receives no shape, and the fireball starts with zero scale and no movement
        /// speed.
        /// </summary>
        public Fireball(Vector3 initialPosition)
            : base((Shape)null, initialPosition)
        {
            this.InitialCenter = new Vector3(-0.5f, -0.5f, 0);
            this.Scale = new Vector3(0, 0, 0);
            this.MoveSpeedPerSecond = 0;
        }

        public float MoveSpeedPerSecond
        {
            get
            {
                return _moveSpeedPerSecond;
            }
            set
            {
                _moveSpeedPerSecond = value;
            }
        }

        public float MinScale
        {
            get
            {
                return _minScale;
            }
            set
            {
                _minScale = value;
            }
        }

        public float MaxScale
        {
            get
            {
                return _maxScale;
            }
            set
            {
                _maxScale = value;
            }
        }

        public float ScalePerSecond
        {
            get
            {
                return _scalePerSecond;
            }
            set
            {
                _scalePerSecond = value;
            }
        }

        public float Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                _angle = value;
            }
        }

        public float RotationPerSecond
        {
            get
            {
                return _rotationPerSecond;
            }
            set
            {
                _rotationPerSecond = value;
            }
        }

        public float MaxOpacity
        {
            get
            {
                return _maxOpacity;
            }
            set
            {
                _maxOpacity = value;
            }
        }

        public bool FadeIn
        {
            get
            {
                return _fadeIn;
            }
            set
            {
                _fadeIn = value;
            }
        }

        public Color FireballColor
        {
            get
            {
                return _fireballColor;
            }
            set
            {
                _fireballColor = value;
            }
        }

        /// <summary>
        /// Alive means Age below 1; setting true resets Age to 0 and setting false pins it at 1.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                return this.Age < 1;
            }
            set
            {
                if (value)
                {
                    this.Age = 0;
                }
                else
                {
                    this.Age = 1;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            float opacity = 0.0f;

            // When not Used, opacity stays 0 so the final Opacity is 0, while scale and rotation
            // keep their last values.
            if (this.Used)
            {
                float scaleRange = _maxScale - _minScale;
                // With the defaults of min 0 and max 10, Age 0.3 gives scale 3 on all three axes.
                float calculatedScale = _minScale + (scaleRange * this.Age);

                Scale = new Vector3(calculatedScale, calculatedScale, calculatedScale);

                if (_fadeIn)
                {
                    // Example: Age 0.25 gives opacity 0.5 on the way up, and Age 0.75 gives 1 -
                    // 0.25*2 = 0.5 on the way down.
                    float momentaryFadeProgress = this.Age - 0.5f;
                    if (momentaryFadeProgress < 0)
                    {
                        opacity = this.Age * 2;
                    }
                    else // this.Age >= 0.5
                    {
                        opacity = 1f - (momentaryFadeProgress * 2);
                    }
                }
                else
                {
                    // Without fade-in, opacity falls straight from 1 at Age 0 to 0 at Age 1,
                    // clamped into the range 0 to 1.
                    opacity = 1f - (this.Age);
                    if (opacity < 0)
                    {
                        opacity = 0;
                    }
                    else if (opacity > 1)
                    {
                        opacity = 1;
                    }
                }

                // RotationPerSecond is in degrees per second, so the default 0.1 turns 6 degrees
                // per minute.
                _angle += ((float)gameTime.ElapsedGameTime.TotalSeconds * _rotationPerSecond);

                float rotation = MathHelper.ToRadians(_angle % 360f);

                float pitch = 0;
                float yaw = 0;
                // Only the Z rotation is kept; pitch and yaw are zeroed on every Update.
                Rotation.Y = yaw;
                Rotation.X = pitch;
                Rotation.Z = rotation;
            }
            // With MaxOpacity 0.5, a fade-in peak of 1 at Age 0.5 renders at 0.5.
            Opacity = opacity * _maxOpacity;

            // Each channel is lerped toward 0 by Age; for white at Age 0.5 that is 127.5,
            // truncated to byte 127.
            byte r = (byte)MathHelper.Lerp(_fireballColor.R, 0, Age);
            byte g = (byte)MathHelper.Lerp(_fireballColor.G, 0, Age);
            byte b = (byte)MathHelper.Lerp(_fireballColor.B, 0, Age);
            _fireballColorAged = new Color(r,g,b);
        }

    }
}
