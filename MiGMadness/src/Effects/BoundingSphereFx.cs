/*
 * Extends the base effect wrapper by caching its "worldViewProjection" parameter after base
 * initialization runs, so callers can set that matrix directly.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Effects
{
    public class BoundingSphereFx : Fx
    {
		public EffectParameter WorldViewProjectionParam;

		public BoundingSphereFx() : base()
        {
        }

        public override void InitEffect()
        {
            base.InitEffect();
            WorldViewProjectionParam = Effect.Parameters["worldViewProjection"];
        }
    }
}
