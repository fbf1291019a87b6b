using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MiGMadness.ParticleSystems
{
    /// <summary>
    /// The smoke trail particle system used on the Su-35
    /// particle effect.
    /// </summary>
    public class SmokeTrailParticleSystem : ParticleSystem
    {
        #region Fields
        /// <summary>
        /// The minimum particles per second.
        /// </summary>
        public static float MinParticlesPerSecond = 6;

        /// <summary>
        /// The maximum particles per second.
        /// </summary>
        public static float MaxParticlesPerSecond = 30;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SmokeTrailParticleSystem"/> class.
        /// </summary>
        public SmokeTrailParticleSystem()
        {            
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Initializes the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            // Smoke particles use non-premultiplied blending because their colours carry straight
            // alpha, from 255 down to 128.
            settings.TextureName = "smoke2";
            settings.BlendState = BlendState.NonPremultiplied;

            // Particles live about 1 second. With a randomness of 0.5, lifetimes vary by up to
            // half of that.
            settings.Duration = TimeSpan.FromSeconds(1);
            settings.DurationRandomness = 0.5f;
            // MaxParticles limits how many particles can be alive at once. If the emit rate times
            // the lifetime goes over it, new particles are dropped.
            settings.MaxParticles = 2284;

            // Particles inherit one tenth of the emitter's velocity, so the trail drifts a little
            // behind the aircraft.
            settings.EmitterVelocitySensitivity = 0.1f;

            settings.MinHorizontalVelocity = -0.5f;
            settings.MaxHorizontalVelocity = 0.5f;

            settings.MinVerticalVelocity = -0.5f;
            settings.MaxVerticalVelocity = 0.5f;

            settings.MinColor = new Color(199, 167, 152, 255);
            settings.MaxColor = new Color(199, 167, 152, 128);
            // The end colour matches MinColor, the opaque one, so opacity depends on the chosen
            // start colour rather than fading by age.
            settings.EndColor = settings.MinColor;

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            // Puffs grow from 2 to 4 units at birth to 10 to 20 units at death.
            settings.MinStartSize = 2;
            settings.MaxStartSize = 4;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 20;
        }
        #endregion
    }
}
