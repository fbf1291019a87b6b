/*
 * Effect wrapper for rockets. It caches handles to the lighting, texture, material and transform
 * parameters, looked up by name, so scene code can set them each frame without repeating string
 * lookups.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Effects
{
    public class RocketFx : Fx
    {
        public EffectParameter WorldParam;
        public EffectParameter InverseWorldParam;
        public EffectParameter WorldViewProjectionParam;
        public EffectParameter ViewPositionParam;
        public EffectParameter SkinTextureParam;
        public EffectParameter NormalTextureParam;
        public EffectParameter ReflectionTextureParam;
        public EffectParameter AmbientParam;
        public EffectParameter DirectionalDirectionParam;
        public EffectParameter DirectionalColorParam;
        public EffectParameter PointPositionParam;
        public EffectParameter PointColorParam;
        public EffectParameter PointFactorParam;
        public EffectParameter MaterialParam;

        public RocketFx()
        {
        }

        public override void InitEffect()
        {
            // The base call has to run first because every lookup below reads from Effect.
            base.InitEffect();
            WorldParam = Effect.Parameters["world"];
            InverseWorldParam = Effect.Parameters["inverseWorld"];
            WorldViewProjectionParam = Effect.Parameters["worldViewProjection"];
            ViewPositionParam = Effect.Parameters["viewPosition"];
            // The names used here are case-sensitive, and this file mixes lower-case keys such as
            // "world" with capitalised ones such as "SkinTexture".
            SkinTextureParam = Effect.Parameters["SkinTexture"];
            NormalTextureParam = Effect.Parameters["NormalMapTexture"];
            ReflectionTextureParam = Effect.Parameters["ReflectionTexture"];
            AmbientParam = Effect.Parameters["Ambient"];
            DirectionalDirectionParam = Effect.Parameters["DirectionalDirection"];
            DirectionalColorParam = Effect.Parameters["DirectionalColor"];
            PointPositionParam = Effect.Parameters["PointPosition"];
            PointColorParam = Effect.Parameters["PointColor"];
            PointFactorParam = Effect.Parameters["PointFactor"];
            MaterialParam = Effect.Parameters["Material"];
        }

    }
}
