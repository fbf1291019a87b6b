using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.ParticleSystems
{
    /// <summary>
    /// The smoke left behind a rocket or missile in flight.
    /// </summary>
    public class RocketTrailParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Emission range used by the rocket's trail emitter while the rocket is under power.
        /// </summary>
        public static float MinParticlesPerSecond = 40;
        public static float MaxParticlesPerSecond = 80;

        public RocketTrailParticleSystem()
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke2";
            settings.BlendState = BlendState.NonPremultiplied;

            // A rocket trails for about a second, so at 80 per second each one leaves about 120
            // live puffs; the pool covers a sky full of rockets.
            settings.Duration = TimeSpan.FromSeconds(1.5);
            settings.DurationRandomness = 0.5f;
            settings.MaxParticles = 2400;

            // The puffs hang where they were left rather than following the rocket.
            settings.EmitterVelocitySensitivity = 0;

            settings.MinHorizontalVelocity = -0.5f;
            settings.MaxHorizontalVelocity = 0.5f;

            settings.MinVerticalVelocity = 0.5f;
            settings.MaxVerticalVelocity = 1.5f;

            settings.MinColor = new Color(230, 230, 230, 200);
            settings.MaxColor = new Color(200, 200, 200, 160);
            settings.EndColor = new Color(180, 180, 180, 0);

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 1;
            settings.MaxStartSize = 2;

            settings.MinEndSize = 4;
            settings.MaxEndSize = 8;
        }
    }
}
