/*
 * Configures a particle system for fireball trails. Its particles are additively blended and
 * tinted white. They rise at 3–6 units per second, drift sideways by up to 2, spin, grow from 4–8
 * to 10–20, and fade toward black over about 2.5 seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.ParticleSystems
{
    public class FireballTrailParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Static bounds on the emission rate, shared by every instance and changeable at run time.
        /// </summary>
        public static float MinParticlesPerSecond = 30;
        public static float MaxParticlesPerSecond = 45;

        public FireballTrailParticleSystem()
        {

        }

        public override Vector3 GetTintColor()
        {
            return Color.White.ToVector3();
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Fireball";

            settings.BlendState = BlendState.Additive;

            settings.Duration = TimeSpan.FromSeconds(2.5);

            settings.DurationRandomness = 1;

            settings.MaxParticles = 2200;

            // Particles take half of the emitter's velocity, so trails lag behind a moving
            // fireball.
            settings.EmitterVelocitySensitivity = 0.5f;

            settings.MinHorizontalVelocity = -2;
            settings.MaxHorizontalVelocity = 2;

            settings.MinVerticalVelocity = 3;
            settings.MaxVerticalVelocity = 6;
            settings.EndVelocity = 0;

            // Particles start with an alpha between 128 and 64 and end at black with alpha 32.
            // Under additive blending black adds nothing, so particles fade out as they age.
            settings.MinColor = new Color(255, 255, 255, 128);
            settings.MaxColor = new Color(255, 255, 255, 64);
            settings.EndColor = new Color(0, 0, 0, 32);

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 4;
            settings.MaxStartSize = 8;
            settings.MinEndSize = 10;
            settings.MaxEndSize = 20;
        }
    }
}
