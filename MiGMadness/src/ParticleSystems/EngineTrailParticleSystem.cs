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
    /// Engine Trail Particle System used for the Su-35
    /// particle effect.
    /// </summary>
    public class EngineTrailParticleSystem : ParticleSystem
    {        
        #region Fields
        /// <summary>
        /// The minimum particles per second.
        /// </summary>
        public static float MinParticlesPerSecond = 90;

        /// <summary>
        /// The maximum particles per second.
        /// </summary>
        public static float MaxParticlesPerSecond = 90;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="EngineTrailParticleSystem"/> class.
        /// </summary>
        public EngineTrailParticleSystem()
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
            // Additive blending makes overlapping fireball sprites brighten, which gives an engine
            // glow.
            settings.TextureName = "fireball";
            settings.BlendState = BlendState.Additive;

            // With a fixed life of 0.1 seconds and 90 particles per second, about 9 particles are
            // alive per emitter at any time.
            settings.Duration = TimeSpan.FromSeconds(0.1);
            settings.DurationRandomness = 0;
            settings.MaxParticles = 956;

            // The emitter velocity is ignored and particles have no velocity of their own, so each
            // one stays where it was emitted.
            settings.EmitterVelocitySensitivity = 0;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;


            settings.MinColor = new Color(255, 255, 255, 255);
            settings.MaxColor = new Color(255, 255, 255, 255);
            settings.EndColor = new Color(255, 255, 255, 255);

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            // Particles shrink from 1.1 to 0.1 units, which tapers the trail toward its tail.
            settings.MinStartSize = 1.1f;
            settings.MaxStartSize = 1.1f;

            settings.MinEndSize = 0.1f;
            settings.MaxEndSize = 0.1f;
        }
        #endregion
    }
}
