/*
 * Effect wrapper for smoke. After the base class sets up the Effect, it caches the transform,
 * opacity, texture and two colour parameters, as public fields that scene items write to.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Effects
{
    public class SmokeFx : Fx
    {
        #region fields
        public EffectParameter DiffuseColorParam;

        public EffectParameter DirectionalColorParam;

        public EffectParameter OpacityParam;

        // these parameters are public because they need to be easily accessible from SceneItem classes

        public EffectParameter Tex0Param;
        public EffectParameter WorldViewProjectionParam;

        #endregion
        #region constructors

        public SmokeFx()
        {
        }

        #endregion
        #region public methods
        public override void InitEffect()
        {
            // Runs first because each lookup below reads Effect.Parameters.
            base.InitEffect();
            WorldViewProjectionParam = Effect.Parameters["worldViewProjection"];
            OpacityParam = Effect.Parameters["opacity"];
            Tex0Param = Effect.Parameters["tex0"];
            DiffuseColorParam = Effect.Parameters["DiffuseColor"];
            DirectionalColorParam = Effect.Parameters["DirectionalColor"];
        }
        #endregion
    }
}
