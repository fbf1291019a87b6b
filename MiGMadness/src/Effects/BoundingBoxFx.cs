/*
 * Effect wrapper that caches the "worldViewProjection" parameter once the base class has set up
 * the Effect.
 */
namespace MiGMadness.Effects
{
    public class BoundingBoxFx : Fx
    {
        #region fields
        public Microsoft.Xna.Framework.Graphics.EffectParameter WorldViewProjectionParam;

        #endregion
        #region constructors

        public BoundingBoxFx()
        {
        }

        #endregion
        #region public methods

        public override void InitEffect()
        {
            base.InitEffect();
            WorldViewProjectionParam = Effect.Parameters["worldViewProjection"];
        }

        #endregion
    }
}
