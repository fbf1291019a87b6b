/*
 * Looks up, by name, the fireball shader's parameters for world-view-projection, opacity, texture
 * and the diffuse and directional colors, and keeps them in public fields so drawing code can set
 * them directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Effects
{
    public class FireballFx : Fx
    {
        public EffectParameter DiffuseColorParam;
        public EffectParameter DirectionalColorParam;
        public EffectParameter OpacityParam;
        public EffectParameter Tex0Param;
        public EffectParameter WorldViewProjectionParam;

        public FireballFx()
        {
        }

        /// <summary>
        /// base.InitEffect runs before the lookups, which read Effect.Parameters by names that must
        /// match the shader exactly.
        /// </summary>
        public override void InitEffect()
        {
            base.InitEffect();

            WorldViewProjectionParam = Effect.Parameters["worldViewProjection"];
            OpacityParam = Effect.Parameters["opacity"];
            Tex0Param = Effect.Parameters["tex0"];
            DiffuseColorParam = Effect.Parameters["DiffuseColor"];
            DirectionalColorParam = Effect.Parameters["DirectionalColor"];
        }
    }
}
