using System;
using Microsoft.Xna.Framework;
using MiGMadness.Common;

namespace MiGMadness
{
    /// <summary>
    /// Follows its Parent and emits smoke particles from the parent's position on every update.
    /// </summary>
    public class SmokeTrail : SceneItem
    {
        private static Random random = new Random();

        /// <summary>
        /// The emitter is built with this rate, but the constructor then sets the rate to 0, so no
        /// smoke comes out until ParticlesPerSecond is set.
        /// </summary>
        private const float trailParticlesPerSecond = 200.0f;

        // The number of particles in an explosion.
        private const int numExplosionParticles = 30;

        // The number of smoke particles in an explosion.
        private const int numExplosionSmokeParticles = 50;

        // How long the projectile lasts, in seconds.
        private const float projectileLifespan = 1.5f;

        // Range of values controlling the sideways velocity of the projectile.
        private const float sidewaysVelocityRange = 60;

        // Range of values controlling the vertical velocity of the projectile.
        private const float verticalVelocityRange = 40;

        // The acceleration of the projectile due to gravity, in centimeters
        // per second per second.
        private const float gravity = 15;

        ParticleEmitter _trailEmitter;

        // Simulation state
        Vector3 position;
        Vector3 velocity;
        float age;
        private float _particlesPerSecond;

        /// <summary>
        /// Passes the new rate straight to the emitter as well.
        /// </summary>
        public float ParticlesPerSecond
        {
            get {return _particlesPerSecond;}
            set 
            { 
                _particlesPerSecond = value; 
                if (_trailEmitter != null) 
                _trailEmitter.ParticlesPerSecond = _particlesPerSecond; 
            }
        }

        public SmokeTrail()
        {  
            position = Vector3.Zero;

            // Compute a random startup velocity. This will be a combination of
            // sideways drift (a random velocity in the X and Z directions) plus
            // upward movement in the Y direction.
            velocity.X = (float)(random.NextDouble() - 0.5) * sidewaysVelocityRange;
            // Adding 0.5 keeps the vertical velocity between 0.5 and 1.5 times the range, so it
            // always points upward.
            velocity.Y = (float)(random.NextDouble() + 0.5) * verticalVelocityRange;
            velocity.Z = (float)(random.NextDouble() - 0.5) * sidewaysVelocityRange;

            _particlesPerSecond = 0;

            _trailEmitter = new ParticleEmitter(ParticleSystemsShared.SmokeTrailParticleSystem, trailParticlesPerSecond, position);
            _trailEmitter.ParticlesPerSecond = _particlesPerSecond;
        }

        public override void Update(GameTime gameTime)
        {
            // The trail is the only place that new particles are emitted.
            double elapsedTime = gameTime.ElapsedGameTime.TotalSeconds;

            // First keep the position of the entity parent updated, as we need this
            // to emit particles from the right place.
            position = Parent.Position;

            // Then add the particles for this frame.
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
    }       
}
