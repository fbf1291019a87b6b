/*
 * Scene item that follows its parent's position and drives a trail particle emitter, plus one-shot
 * or repeating explosion effects chosen by Style. Each Update moves the emitter to the parent. The
 * Explosion style then fires a single medium explosion and falls back to Fireball, while the
 * powerup style emits pyro bursts on a timer.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
	public class FireballTrail : SceneItem
	{
		/// <summary>
		/// One generator shared by all instances, used for the initial velocity.
		/// </summary>
		static Random random = new Random();

		const float trailParticlesPerSecond = 200;
		const int numExplosionSmokeParticles = 50;
		const float projectileLifespan = 1.5f;
		const float sidewaysVelocityRange = 60;
		const float verticalVelocityRange = 40;
		const float gravity = 15;


        float _millisecondsToNextPyro;

        ParticleSystem _explosionParticles;
		ParticleEmitter _trailEmitter;

		float _particlesPerSecond;
		/// <summary>
		/// The setter forwards the rate to the emitter, which is how the trail is switched on after
		/// construction.
		/// </summary>
		public float ParticlesPerSecond { get { return _particlesPerSecond; } set { _particlesPerSecond = value; if (_trailEmitter != null) { _trailEmitter.ParticlesPerSecond = _particlesPerSecond; } } }

        FireballParticleSystemStyle _style;
        public FireballParticleSystemStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }



        Vector3 position;
		Vector3 velocity;
		float age;

		public FireballTrail()
		{
			position = Vector3.Zero;

			// From the range constants, X and Z fall in [-30, 30) and Y falls in [20, 60).
			velocity.X = (float)(random.NextDouble() - 0.5) * sidewaysVelocityRange;
			velocity.Y = (float)(random.NextDouble() + 0.5) * verticalVelocityRange;
			velocity.Z = (float)(random.NextDouble() - 0.5) * sidewaysVelocityRange;

			_particlesPerSecond = 0;

			_trailEmitter = new ParticleEmitter(ParticleSystemsShared.FireballTrailParticleSystem, trailParticlesPerSecond, position);
			// The emitter is created with the 200-per-second constant but is set to 0 at once, so
			// it emits nothing until ParticlesPerSecond is set.
			_trailEmitter.ParticlesPerSecond = _particlesPerSecond;
		}

		public override void Update(GameTime gameTime)
		{
			float elapsedTimeSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // get parents position
            position = Parent.Position;

			_trailEmitter.Update(gameTime, position);

			switch (_style)
			{
				case FireballParticleSystemStyle.Explosion:
					{
						ParticleSystemsShared.ExplosionParticleSystem.AddMediumExplosion(position);
						// This sets the emitter directly, so the ParticlesPerSecond property keeps
						// its old value after an explosion.
						_trailEmitter.ParticlesPerSecond = 0;
						_millisecondsToNextPyro = 0;
						_style = FireballParticleSystemStyle.Fireball;
					}
					break;
				case FireballParticleSystemStyle.PyromaniacPowerup:
					{
						_millisecondsToNextPyro -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
						if (_millisecondsToNextPyro <= 0)
						{
							ParticleSystemsShared.ExplosionParticleSystem.AddPyro(position);
							// About 1/30 s; at most one burst fires per Update, so frames longer
							// than this yield fewer than 30 bursts a second.
							_millisecondsToNextPyro = 33.333332f;
						}
					}
					break;
				default:
					break;
			}

			UpdateParticleSystems(gameTime);
		}

        public void UpdateParticleSystems(GameTime gameTime)
        {
        }

        public override void Render()
        {
            base.Render();

            // 3D stuff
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
