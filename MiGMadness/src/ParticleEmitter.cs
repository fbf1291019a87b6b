/*
 * Feeds a ParticleSystem at a steady rate along the path an object moves between frames. Time left
 * over from each frame is carried into the next, which keeps the spacing independent of frame
 * rate. Each new particle is placed by interpolating between the previous and new positions, and
 * is given the object's velocity over the frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness
{
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;

        float _particlesPerSecond;
        public float ParticlesPerSecond { 
            get
            {
                return _particlesPerSecond;
            }
            set
            {
                _particlesPerSecond = value;
                // Setting the rate recomputes the spacing straight away, so the next Update uses
                // it.
                DerriveTimeBetweenParticles();
            }
        }

        float timeBetweenParticles;
        Vector3 previousPosition;
        float timeLeftOver;

        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            _particlesPerSecond = particlesPerSecond;
            DerriveTimeBetweenParticles();
            previousPosition = initialPosition;
        }
        private void DerriveTimeBetweenParticles()
        {
            // A rate of zero or less stores -1, which Update treats as "emit nothing" and which
            // avoids dividing by zero.
            if (_particlesPerSecond <= 0)
                timeBetweenParticles = -1;
            else
                timeBetweenParticles = 1 / _particlesPerSecond;
        }

        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            var elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // With zero elapsed time no particles are added, but the position is still recorded
            // below.
            if (elapsedSeconds > 0)
            {
                Vector3 velocity = (newPosition - previousPosition) / elapsedSeconds;

                float timeToSpend = timeLeftOver + elapsedSeconds;
                // Starting at minus the leftover time makes the first particle land one spacing
                // after the previous frame's last emission.
                float currentTime = -timeLeftOver;

                if (timeBetweenParticles < 0)
                {
                    // While emission is off, leftover time is dropped so it cannot release a burst
                    // when emission resumes.
                    timeLeftOver = 0;
                    return;
                }

                // At 100 per second (spacing 0.01) with 0.004 left over and a 0.017 s frame, the
                // budget is 0.021. Particles land at 0.006 and 0.016, and 0.001 carries over.
                // Because the test is strict, a remainder exactly equal to the spacing waits for
                // the next frame.
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    // mu is the fraction of the frame, here about 0.35 and 0.94, used to place
                    // each particle along the segment.
                    float mu = currentTime / elapsedSeconds;

                    Vector3 position = Vector3.Lerp(previousPosition, newPosition, mu);

                    particleSystem.AddParticle(position, velocity);
                }

                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }
    }
}
