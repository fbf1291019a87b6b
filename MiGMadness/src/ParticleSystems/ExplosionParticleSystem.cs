/*
 * Configures a fireball particle system and provides helpers that emit explosion bursts.
 * AddBigExplosion and AddMediumExplosion share AddExplosion, which caps the particle count at 40
 * and scatters later particles further from the centre. AddPyro emits single particles. Every
 * helper adds its particles to the shared instance in ParticleSystemsShared, not to the instance
 * it is called on. InitializeSettings sets the texture, lifetime, capacity, velocities, colours,
 * rotation and sizes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Common;

namespace MiGMadness.ParticleSystems
{
    /// <summary>
    /// Summary description for ExplosionParticleSystem.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        public static float MinParticlesPerSecond = 60f;  //in update
        public static float MaxParticlesPerSecond = 60f;
        public const int BigExplosionNumParticles = 40;
        public const int MediumExplosionNumParticles = 15;
        public const int NumPyromaniacParticles = 1;

        /// <summary>
        /// Constructor
        /// </summary>
        public ExplosionParticleSystem()
        {
        }

        #region Public interface

        private void AddExplosion(Vector3 position, int numExplosionParticles, float spread)
        {
            // Caps the count at the big-explosion size, so requests above 40 still emit 40
            // particles.
            int particles = Math.Min(numExplosionParticles, ExplosionParticleSystem.BigExplosionNumParticles);

            for (int i = 0; i < particles; i++)
            {
                Vector3 particlePosition = position;
                if (spread > 0)
                {
                    //Gradual spread
                    float lerp = (float)i / (float)ExplosionParticleSystem.BigExplosionNumParticles;
                    float difference = spread * lerp;

                    Vector2 rv = RandomHelper.GetRandomVector2() * difference;
                    particlePosition += new Vector3(rv.X, rv.Y, 0);
                }

                ParticleSystemsShared.ExplosionParticleSystem.AddParticle(particlePosition, Vector3.Zero);
            }
        }
        public void AddBigExplosion(Vector3 position)
        {
            this.AddExplosion(position, ExplosionParticleSystem.BigExplosionNumParticles, 15);
        }
        public void AddMediumExplosion(Vector3 position)
        {
            this.AddExplosion(position, ExplosionParticleSystem.MediumExplosionNumParticles, 4);
        }

        public void AddPyro(Vector3 position)
        {
            for (int i = 0; i < ExplosionParticleSystem.NumPyromaniacParticles; i++)
            {
                ParticleSystemsShared.ExplosionParticleSystem.AddParticle(position, Vector3.Zero);
            }
        }

        /// <summary>
        /// White tint.
        /// </summary>
        public override Vector3 GetTintColor()
        {
            return Color.White.ToVector3();
        }

        #endregion

        #region Overrides
        /// <summary>
        /// has same effect as the layer specific initialisations, and is automatically called after by parent
        /// 
        /// n.b.  overridden method is called last so can override the above methods
        /// </summary>
        /// <param name="settings"></param>
        protected override void InitializeSettings(ParticleSettings settings)
        {

            settings.TextureName = "Fireball";

            //Particle settings for actual program
            settings.Duration = TimeSpan.FromSeconds(3);

            // Capacity is 2660 live particles, about 66 simultaneous big explosions of 40
            // particles each.
            settings.MaxParticles = 2660;
            settings.MinHorizontalVelocity = -7;
            settings.MaxHorizontalVelocity = 7;

            settings.MinVerticalVelocity = -7;
            settings.MaxVerticalVelocity = 7;

            // Set the values to be relatively small, randomish, and that fade.
            settings.EndVelocity = 0.0f; //slow down quickly
            // Particles start white with alpha between 128 and 64 and end black with alpha 64.
            settings.MinColor = new Color(255, 255, 255, 128);
            settings.MaxColor = new Color(255, 255, 255, 64);
            settings.EndColor = new Color(0, 0, 0, 64);

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            // Every particle starts at size 10 and ends between 30 and 60, so fireballs grow as
            // they fade.
            settings.MinStartSize = 10;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 30;
            settings.MaxEndSize = 60;
        }

        #endregion
    }
}
