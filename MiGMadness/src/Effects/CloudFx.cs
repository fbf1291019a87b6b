/*
 * Effect wrapper for clouds that, once the base effect is initialised, looks up and keeps the four
 * shader parameters by name so rendering code can set them directly.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Effects
{
	public class CloudFx : Fx
	{
		public EffectParameter DirectionalColorParam;

		public EffectParameter OpacityParam;
		public EffectParameter Tex0Param;
		public EffectParameter WorldViewProjectionParam;

		public override void InitEffect()
		{
			base.InitEffect();
			WorldViewProjectionParam = Effect.Parameters["worldViewProjection"];
			OpacityParam = Effect.Parameters["opacity"];
			Tex0Param = Effect.Parameters["tex0"];
			DirectionalColorParam = Effect.Parameters["DirectionalColor"];
		}
	}
}
