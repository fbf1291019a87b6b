using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness
    {
    /// <summary>
    /// Observation:
    /// 
    /// Rocket jets/trails look like nested lengthening cylindars. There is a fireball release at intervals perhaps with
    /// several smoke puffs separating staggered with ever increasing altitude, there may also be an orange flash
    /// just instants behind and to the sides of the rocket as it fires. Fire balls could also be getting bigger then fading.
    /// 
    /// ConclusUsion:
    /// 
    /// Three sprites. 
    ///     One sprite that is kind of elongated. 
    ///     A flash sprite that quickly fades orange to red to black and stretches - could be getting longer, fading, stretching then disappearing
    ///     A fireball sprite that rotates and pumps big small, then when small enough is smoke. With smoke you want to dim it and higher it, make
    ///         it bigger a fade it, with higher sky being whiter. The smoke is spawned at intervals. Maybe a relative speed field determining speed
    ///         of smoke.
    /// 
    /// Technical:
    /// 
    /// Right triangles!
    /// We need to calculate backwards motion of a rocket trail. Backwards velocity = rocket velocity minus aircraft 
    /// velocity as world formation is a 'self motion' scheme. Imagine the rocket is static and the rocket is stretching
    /// behind a static rocket. Actually, we should index the positions of the fireballs with the trail to make it align.
    /// However, If we think about it, we can look at the first few particles as dependent upon the rocket, and any particles
    /// from a certain velocity on back are added at some rate. Because smoke rises, the initial backwards velocity
    /// should rapidly diminish to the vertical confound for the smoke, so we have a quasi-backwards velocity component
    /// for the first 1 or so particles in any trail sequence and a vectical only velocity component thereafter, for smoke.
    /// We seemed to have established 2 generic systems:
    /// 
    /// There are emitters for:
    ///             Fireball flashes, smoke. Particles have a time at which point to rerelease the particle. This of course means changing
    ///             the position to something new.
    /// 
    /// Smoke and Fireballs have:
    ///             A velocity that 
    ///             A drag rate, starting drag - particles receive an amount of drag dependent upon its age.
    /// </summary>
    public class RocketTrail : SceneItem
    {
        /// <summary>
        /// Rate given to the emitter when it is created. ParticlesPerSecond then overrides it to 0.
        /// </summary>
        const float trailParticlesPerSecond = 200;
        const int numExplosionSmokeParticles = 50;
        const float projectileLifespan = 1.5f;   // Seconds
        const float sidewaysVelocityRange = 30;  // Pixels per second
        const float verticalVelocityRange = 20;  // Pixels per second
        const float gravity = 15;               // Pixels per second, per second

        ParticleEmitter _trailEmitter;

        Vector3 position;
        Vector3 velocity;
        float age;

        // Both particle systems can be controlled by changing the rate at which this emitter fires,
        // and the total number of particles will be proportional.

        float _particlesPerSecond;
        /// <summary>
        /// The trail emits nothing until this is set above zero.
        /// </summary>
        public float ParticlesPerSecond
        {
            get
            {
                return _particlesPerSecond;
            }
            set
            {
                _particlesPerSecond = value;

                // Reset
                if (_trailEmitter != null)
                {
                    _trailEmitter.ParticlesPerSecond = _particlesPerSecond;
                }
            }
        }


        // The constructor is called when bullet is fired
        public RocketTrail()
        {
            position = Vector3.Zero;   // Should launch from the player's aircraft - but we dont parent ourselves to the rocket here!

            // Sideways speed is within ±15 (±half the range). Vertical speed is 10 to 30, always
            // upward.
            velocity.X = ((float)random.NextDouble() - 0.5f) * sidewaysVelocityRange;
            velocity.Y = ((float)random.NextDouble() + 0.5f) * verticalVelocityRange;
            velocity.Z = ((float)random.NextDouble() - 0.5f) * sidewaysVelocityRange;

            _particlesPerSecond = 0f;
            _trailEmitter = new ParticleEmitter(ParticleSystemsShared.RocketTrailParticleSystem, RocketTrail.trailParticlesPerSecond, position);

            _trailEmitter.ParticlesPerSecond = _particlesPerSecond;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Follows the parent every frame, so Update requires Parent to be set.
            position = Parent.Position;

            _trailEmitter.Update(gameTime, position);

            UpdateParticleSystems(gameTime);
        }

        public void UpdateParticleSystems(GameTime gameTime)
        {
        }

        public override void Render()
        {
            base.Render();

            DrawParticleSystems();
        }

        public void DrawParticleSystems()
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// One shared Random, so trails created in the same tick do not get the same seed.
        /// </summary>
        static Random random = new Random();
    }
}
