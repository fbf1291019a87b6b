/*
 * Keeps a capped set of particles. GetParticle hands out a particle from a recycling stack, or a
 * new one from the subclass's CreateParticle. Update ticks each active particle, retires it once
 * its Age reaches 1, and sends it back to the pool once it is no longer Used. KillParticle moves a
 * particle from the active list to the pool and then calls the DeadParticleCleanUp hook for
 * subclasses.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace MiGMadness
{
	public abstract class BaseParticleSystem : SceneItem
	{
		private int _maxParticles;
		private Vector3 _positionOffset;
		private Stack<Particle> _particlePool;
		private List<Particle> _activeParticles;

		public BaseParticleSystem(int maxParticles)
		{
			_maxParticles = maxParticles;
			_particlePool = new Stack<Particle>(_maxParticles);
			_activeParticles = new List<Particle>(_maxParticles);
		}

		public abstract Particle CreateParticle();

		public int MaxParticles
		{
			get { return _maxParticles; }
		}

		public Vector3 PositionOffset
		{
			get { return _positionOffset; }
			set { _positionOffset = value; }
		}

		public List<Particle> ActiveParticles
		{
			get { return _activeParticles; }
		}

		public Stack<Particle> ParticlePool
		{
			get { return _particlePool; }
		}

		public override void Update(GameTime gameTime)
		{
			this.OrientationMatrix = this.CalcOrientationMatrix();

			int i = 0;
			while (i < _activeParticles.Count)
			{
				Particle part = _activeParticles[i];

				part.Update(gameTime);

				// A killed particle is removed from the list, so i is not advanced here; the next
				// particle has already shifted into slot i.
				if (!part.Used)
				{
					this.KillParticle(part);
				}
				else if (!part.IsRetiring && part.Age >= 1.0f)
				{
					// The IsRetiring check means Retire runs once per particle. The retired
					// particle stays in the active list until it stops being Used.
					this.RetireParticle(part);
					++i;
				}
				else
				{
					++i;
				}
			}
			base.Update(gameTime);
		}

		public override void Render()
		{
			base.Render();
				// Particles are drawn only when the RenderChildren flag is set in
				// RenderUpdateBehavior.
				if ((RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderChildren) == SceneItemRenderUpdateBehavior.RenderChildren)
		{
			for (int i = 0; i < _activeParticles.Count; ++i)
			{
				Particle part = _activeParticles[i];
				part.Render();
			}
		}
		}

		public virtual void KillParticles()
		{
			int i = 0;
			// i stays 0 because each KillParticle call removes the first element, so the loop ends
			// when the list is empty.
			while (i < _activeParticles.Count)
			{
				Particle part = _activeParticles[i];

				this.KillParticle(part);
			}
		}

		public override void LoadContent()
		{
			base.LoadContent();
		}

		protected override void Dispose(bool all)
		{
			base.Dispose(all);
		}

		public Particle GetParticle()
		{
			Particle part;
			// Pooled particles are reused first. New ones are created only while the pool is empty
			// and the active count is under MaxParticles, so at most MaxParticles are ever
			// created. Once that cap is reached, null is returned and nothing is added.
			if (_particlePool.Count > 0)
			{
				part = _particlePool.Pop();
			}
			else if (_activeParticles.Count < _maxParticles)
			{
				part = this.CreateParticle();
			}
			else
			{
				part = null;
			}

			if (part != null)
			{
				_activeParticles.Add(part);
			}

			return part;
		}

		private void RetireParticle(Particle particle)
		{
			particle.Retire();
		}

		private void KillParticle(Particle particle)
		{
			// Kill is skipped for a particle whose Age has already reached 1.
			if (particle.Age < 1.0f)
			{
				particle.Kill();
			}

			_particlePool.Push(particle);
			_activeParticles.Remove(particle);
			this.DeadParticleCleanUp(particle);
		}

		public virtual void DeadParticleCleanUp(Particle particle)
		{}

		public virtual void PreloadPool()
		{}
	}
}
