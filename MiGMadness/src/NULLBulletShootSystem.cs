/*
 * A do-nothing bullet shoot system that satisfies IShootSystem: setters discard their values and
 * getters return fixed results, so it reports no projectiles, never reads as shooting and has zero
 * range. Style is the only member that keeps what is assigned to it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness
{
	public class NULLBulletShootSystem : SceneItem, IShootSystem<BulletStyles>
	{
		public event EventHandler OnFired;

		public float ProjectileDamageScale
		{
			get { return 1; }
			set { }
		}

		public BulletStyles Style { get; set; }

		public int ProjectilesPerShot
		{
			get { return 0; }
			set { }
		}

		public int SingleShotsFiredPerSecond
		{
			get { return 0; }
			set { }
		}

		public SceneItem SceneItem
		{
			get { return this; }
		}


		public float AgePerSecond
		{
			get { return 1f; }
			set { }
		}

		public bool Shoot
		{
			get { return false; }
			set { }
		}


		public PlayerIndex? Player
		{
			get { return null; }
			set { }
		}

		public World World
		{
			get { return null; }
			set { }
		}

		public Teams Team
		{
			get { return Teams.Neutral; }
			set { }
		}

		public IEntity Owner2
		{
			get { return null; }
			set { }
		}

		public void KillParticles()
		{
		}

		/// <summary>
		/// Both ranges are 0, so a test of the form range &gt; MaxRange * scale passes for any
		/// positive range.
		/// </summary>
		public float MinRange
		{
			get { return 0; }
		}
		public float MaxRange
		{
			get { return 0; }
		}

		public void PreloadPool()
		{
		}
	}
}
