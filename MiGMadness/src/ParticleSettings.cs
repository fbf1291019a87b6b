/*
 * Public fields that describe a particle system: texture, capacity, lifetime and its randomness,
 * velocity and rotation ranges, gravity, colours, start and end sizes, and blend state. Unset
 * fields default to 100 particles, a 1 second duration, white colours, size 100 and additive
 * blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness
{
    public class ParticleSettings
    {
        public string TextureName;

        /// <summary>
        /// Defaults to 100 particles.
        /// </summary>
        public int MaxParticles = 100;

        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        public float DurationRandomness;

        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;

        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        public float EmitterVelocitySensitivity = 1;

        public Vector3 Gravity = Vector3.Zero;

        public float EndVelocity = 1;

        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;
        public Color EndColor = Color.White;

        public float MinStartSize = 100;
        public float MaxStartSize = 100;
        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        /// <summary>
        /// Defaults to additive blending unless a setting replaces it.
        /// </summary>
        public BlendState BlendState = BlendState.Additive;
    }
}
