/*
 * Satisfies the rocket shoot-system contract without ever firing. Getters return fixed neutral
 * values: no shots, zero damage and range, no world, player or owner, and a neutral team. Setters
 * other than Style discard their input, and the pool and particle methods do nothing. Style is the
 * only property that keeps a value, and SceneItem returns the instance itself.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public class NULLRocketShootSystem : SceneItem, IShootSystem<RocketStyles>
    {
        #region IShootSystem<RocketStyles> Members

        public float ProjectileDamageScale { get { return 1f; } set { } }
        public RocketStyles Style { get; set; }
        public int ProjectilesPerShot { get { return 0; } set { } }
        public int SingleShotsFiredPerSecond { get { return 0; } set { } }
        public float ProjectileDamageMin { get { return 0; } set { } }
        public float ProjectileDamageMax { get { return 0; } set { } }
        public SceneItem SceneItem { get { return this; } }
        public float AgePerSecond { get { return 1.0f; } set { } }
        public bool Shoot { get { return false; } set { } }
        public PlayerIndex? Player { get { return null; } set { } }
        public World World { get { return null; } set { } }
        public Teams Team { get { return Teams.Neutral; } set { } }
        public IEntity Owner2 { get { return null; } set { } }

        public event EventHandler OnFired;

        public void KillParticles()
        {
        }

        public float MinRange { get { return 0f; } }
        public float MaxRange { get { return 0f; } }

        public void PreloadPool()
        {
        }

        #endregion
    }
}
