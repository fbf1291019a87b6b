/*
 * Effect wrapper for the skybox. It caches the transform parameter, two sky texture parameters and
 * a ratio parameter after base initialization, as public fields that scene items set directly.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Effects
{
    public class SkyboxFx : Fx
    {
        #region fields

        // these parameters are public because they need to be easily accessible from SceneItem classes
        public EffectParameter SkyTexture1Param;
        public EffectParameter SkyTexture2Param;
        public EffectParameter RatioParam;

        public EffectParameter WorldViewProjectionParam;

        #endregion
        #region constructors

        public SkyboxFx()
        {
        }

        #endregion
        #region public methods

        public override void InitEffect()
        {
            // Effect must be set up by the base call before the named parameters can be read from
            // it.
            base.InitEffect();
            WorldViewProjectionParam = Effect.Parameters["worldViewProjection"];
            SkyTexture1Param = Effect.Parameters["SkyTexture1"];
            SkyTexture2Param = Effect.Parameters["SkyTexture2"];
            RatioParam = Effect.Parameters["Ratio"];
        }

        #endregion
    }
}
