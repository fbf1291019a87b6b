/*
 * Fills in typed handles to the aircraft effect's shader parameters. Fx.LoadEffect calls
 * InitEffect once the effect is loaded, and this override looks up each parameter by name. Later
 * drawing code can then set values through the public fields without repeating the string lookups.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Effects
{
    public class AircraftFx : Fx
    {
        /// <summary>
        /// These fields stay null until InitEffect runs.
        /// </summary>
        public EffectParameter DesaturationParam;
        public EffectParameter AmbientParam;
        public EffectParameter DirectionalColorParam;
        public EffectParameter DirectionalDirectionParam;
        public EffectParameter InverseWorldParam;
        public EffectParameter MaterialParam;
        public EffectParameter NormalTextureParam;
        public EffectParameter PointColorParam;
        public EffectParameter PointFactorParam;
        public EffectParameter PointPositionParam;
        public EffectParameter ReflectionTextureParam;
        public EffectParameter SkinTextureParam;
        public EffectParameter ViewPositionParam;
        public EffectParameter WorldParam;
        public EffectParameter WorldViewProjectionParam;

        public AircraftFx()
        {
        }

        public override void InitEffect()
        {
            base.InitEffect();

            // Effect must be non-null here, so LoadEffect needs a non-empty file name; each string
            // must match a parameter name declared in the effect file.
            WorldParam = Effect.Parameters["world"];
            InverseWorldParam = Effect.Parameters["inverseWorld"];
            WorldViewProjectionParam = Effect.Parameters["worldViewProjection"];
            ViewPositionParam = Effect.Parameters["viewPosition"];
            SkinTextureParam = Effect.Parameters["SkinTexture"];
            NormalTextureParam = Effect.Parameters["NormalMapTexture"];
            ReflectionTextureParam = Effect.Parameters["ReflectionTexture"];
            DesaturationParam = Effect.Parameters["Desaturation"];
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
