/*
 * Event data that carries a single Particle to the handlers of a particle event.
 */
using System;
using Microsoft.Xna.Framework;
using MiGMadness.Common;

namespace MiGMadness
{
	public class ParticleEventArgs : EventArgs
	{
		private Particle _particle;

		public ParticleEventArgs(Particle particle)
		{
			_particle = particle;
		}
		public Particle Particle { get { return _particle; } }
	}
}
