/*
 * Generic weapon system selected by a style of type T. It holds the firing rate, damage scale,
 * projectile age rate, range limits, owner, team and world, can preload its pool, and raises
 * OnFired.
 */
using System;

using Microsoft.Xna.Framework;

using MiGMadness.Screens;

namespace MiGMadness
{
	public interface IShootSystem<T>
	{
		T Style { get; set; }
		float ProjectileDamageScale { get; set; }
		int SingleShotsFiredPerSecond { get; set; }
		SceneItem SceneItem { get; }
		void LoadContent();
		float AgePerSecond { get; set; }
		bool Shoot { get; set; }
		PlayerIndex? Player { get; set; }
		World World { get; set; }
		Teams Team { get; set; }
		IEntity Owner2 { get; set; }

		void KillParticles();
		float MinRange { get; }
		float MaxRange { get; }

		void PreloadPool();

		event EventHandler OnFired;
	}
}
