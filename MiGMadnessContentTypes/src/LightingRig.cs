/*
 * Holds the material colors, alpha, specular power and three directional lights of a lighting rig,
 * and offers static helpers to blend or copy rigs. Properties pass straight through to backing
 * fields, so a rig is just mutable state. Lerp blends every numeric value of two ILightingRig
 * sources by one amount, while Clone copies them unchanged. Both write into the light objects the
 * target already holds instead of replacing them, so each target light must be non-null. The
 * three-argument Lerp allocates a fresh rig and delegates to the four-argument one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.ContentTypes
{
    /// <summary>
    /// Lighting rig complete with ambient lighting and 3 directional lights.
    /// </summary>
    public class LightingRig : ILightingRig
    {
        /// <summary>
        /// Scalar and color fields start at their zero defaults, so a new rig has black colors,
        /// Alpha 0 and SpecularPower 0 until a caller sets them.
        /// </summary>
        private Vector3 _ambientLightColor;
        private Vector3 _specularColor;
        private Vector3 _diffuseColor;
        private Vector3 _emissiveColor;
        private float _specularPower;
        private float _alpha;
        /// <summary>
        /// Each light is created up front, so a freshly built rig can serve as the result of Lerp
        /// or the target of Clone, which set fields on these objects rather than assigning new
        /// ones.
        /// </summary>
        private LightingRigDirectionalLight _directionalLight0 = new LightingRigDirectionalLight();
        private LightingRigDirectionalLight _directionalLight1 = new LightingRigDirectionalLight();
        private LightingRigDirectionalLight _directionalLight2 = new LightingRigDirectionalLight();

        #region ILightingRig Members

        /// <summary>
        /// Specular power (shininess).
        /// </summary>
        public float SpecularPower
        {
            get { return _specularPower; }
            set { _specularPower = value; }
        }

        /// <summary>
        /// Ambient light color.
        /// </summary>
        public Vector3 AmbientLightColor
        {
            get { return _ambientLightColor; }
            set { _ambientLightColor = value; }
        }

        /// <summary>
        /// Specular color.
        /// </summary>
        public Vector3 SpecularColor
        {
            get { return _specularColor; }
            set { _specularColor = value; }
        }

        /// <summary>
        /// Diffuse color.
        /// </summary>
        public Vector3 DiffuseColor
        {
            get { return _diffuseColor; }
            set { _diffuseColor = value; }
        }

        /// <summary>
        /// Emissive color.
        /// </summary>
        public Vector3 EmissiveColor
        {
            get { return _emissiveColor; }
            set { _emissiveColor = value; }
        }

        /// <summary>
        /// Alpha transparency.
        /// </summary>
        public float Alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }

        /// <summary>
        /// First directional light.
        /// </summary>
        public LightingRigDirectionalLight DirectionalLight0
        {
            // Returns the held object itself, so changes made through it, as Lerp and Clone make,
            // change this rig.
            get { return _directionalLight0; }
            // Assigning one light object to two rigs makes them share it, so a later Clone or Lerp
            // into either rig changes both; a null here makes a later Lerp or Clone into this rig
            // throw.
            set { _directionalLight0 = value; }
        }

        /// <summary>
        /// Second directional light.
        /// </summary>
        public LightingRigDirectionalLight DirectionalLight1
        {
            get { return _directionalLight1; }
            set { _directionalLight1 = value; }
        }

        /// <summary>
        /// Third directional light.
        /// </summary>
        public LightingRigDirectionalLight DirectionalLight2
        {
            get { return _directionalLight2; }
            set { _directionalLight2 = value; }
        }

        #endregion

        /// <summary>
        /// Linearly interpolates between two lights.
        /// </summary>
        /// <param name="lighting1">Source lighting one.</param>
        /// <param name="lighting2">Source lighting two.</param>
        /// <param name="amount">Interpolation amount.</param>
        /// <returns>Returns a lighting rig that is the linear interpolation of two source lighting rigs.</returns>
        public static LightingRig Lerp(ILightingRig lighting1, ILightingRig lighting2, float amount)
        {
            // A new rig is used because the other overload writes into the result's existing light
            // objects, which the field initializers supply.
            LightingRig rigOut = new LightingRig();
            Lerp(lighting1, lighting2, amount, rigOut);
            return rigOut;
        }

        /// <summary>
        /// Linearly interpolates between two lights and supplies the light in the result lighting rig.
        /// </summary>
        /// <param name="lighting1">Source lighting one.</param>
        /// <param name="lighting2">Source lighting two.</param>
        /// <param name="amount">Interpolation amount.</param>
        /// <param name="result">Lighting rig to receive result.</param>
        public static void Lerp(ILightingRig lighting1, ILightingRig lighting2, float amount, LightingRig result)
        {
            // MathHelper.Lerp computes value1 + (value2 - value1) * amount without clamping, so
            // amount 0 gives lighting1, 1 gives lighting2 and values outside 0..1 extrapolate; for
            // example SpecularPower 8 and 16 at 0.25 give 10, and Vector3.Lerp does the same per
            // component.
            result.SpecularPower = MathHelper.Lerp(lighting1.SpecularPower, lighting2.SpecularPower, amount);
            result.Alpha = MathHelper.Lerp(lighting1.Alpha, lighting2.Alpha, amount);
            // Every property is read from both sources just before it is written, and no step
            // reads a property written earlier, so passing lighting1 or lighting2 itself as result
            // still gives the correct blend.
            result.AmbientLightColor = Vector3.Lerp(lighting1.AmbientLightColor, lighting2.AmbientLightColor, amount);
            result.DiffuseColor = Vector3.Lerp(lighting1.DiffuseColor, lighting2.DiffuseColor, amount);
            result.EmissiveColor = Vector3.Lerp(lighting1.EmissiveColor, lighting2.EmissiveColor, amount);
            result.SpecularColor = Vector3.Lerp(lighting1.SpecularColor, lighting2.SpecularColor, amount);

            // Enabled is a bool and is not blended, so it is taken from lighting1 alone whatever
            // amount is; a light enabled only in lighting2 stays off even at amount 1.
            result.DirectionalLight0.Enabled = lighting1.DirectionalLight0.Enabled;
            result.DirectionalLight0.DiffuseColor = Vector3.Lerp(lighting1.DirectionalLight0.DiffuseColor, lighting2.DirectionalLight0.DiffuseColor, amount);
            result.DirectionalLight0.SpecularColor = Vector3.Lerp(lighting1.DirectionalLight0.SpecularColor, lighting2.DirectionalLight0.SpecularColor, amount);
            // Direction is blended per component with no renormalization, so its length can
            // shrink: (1,0,0) and (0,1,0) at 0.5 give (0.5,0.5,0), length about 0.71, and opposite
            // directions at 0.5 give the zero vector.
            result.DirectionalLight0.Direction = Vector3.Lerp(lighting1.DirectionalLight0.Direction, lighting2.DirectionalLight0.Direction, amount);

            // The same four steps repeat for the second and third lights; each result light must
            // already exist or the call throws a NullReferenceException.
            result.DirectionalLight1.Enabled = lighting1.DirectionalLight1.Enabled;
            result.DirectionalLight1.DiffuseColor = Vector3.Lerp(lighting1.DirectionalLight1.DiffuseColor, lighting2.DirectionalLight1.DiffuseColor, amount);
            result.DirectionalLight1.SpecularColor = Vector3.Lerp(lighting1.DirectionalLight1.SpecularColor, lighting2.DirectionalLight1.SpecularColor, amount);
            result.DirectionalLight1.Direction = Vector3.Lerp(lighting1.DirectionalLight1.Direction, lighting2.DirectionalLight1.Direction, amount);

            result.DirectionalLight2.Enabled = lighting1.DirectionalLight2.Enabled;
            result.DirectionalLight2.DiffuseColor = Vector3.Lerp(lighting1.DirectionalLight2.DiffuseColor, lighting2.DirectionalLight2.DiffuseColor, amount);
            result.DirectionalLight2.SpecularColor = Vector3.Lerp(lighting1.DirectionalLight2.SpecularColor, lighting2.DirectionalLight2.SpecularColor, amount);
            result.DirectionalLight2.Direction = Vector3.Lerp(lighting1.DirectionalLight2.Direction, lighting2.DirectionalLight2.Direction, amount);
        }

        /// <summary>
        /// Copy from one lighting rig to another.
        /// </summary>
        /// <param name="source">Source lighting rig.</param>
        /// <param name="target">Target lighting rig.</param>
        public static void Clone(ILightingRig source, ILightingRig target)
        {
            // Vector3 and float are value types, so the target receives independent copies and
            // later changes to source do not reach it.
            target.SpecularPower = source.SpecularPower;
            target.Alpha = source.Alpha;
            target.AmbientLightColor = source.AmbientLightColor;
            target.DiffuseColor = source.DiffuseColor;
            target.EmissiveColor = source.EmissiveColor;
            target.SpecularColor = source.SpecularColor;

            // Light settings are copied field by field into the target's own light objects rather
            // than sharing the source's instances, so the two rigs stay independent unless they
            // already hold the same light object.
            target.DirectionalLight0.Enabled = source.DirectionalLight0.Enabled;
            target.DirectionalLight0.DiffuseColor = source.DirectionalLight0.DiffuseColor;
            target.DirectionalLight0.SpecularColor = source.DirectionalLight0.SpecularColor;
            target.DirectionalLight0.Direction = source.DirectionalLight0.Direction;

            target.DirectionalLight1.Enabled = source.DirectionalLight1.Enabled;
            target.DirectionalLight1.DiffuseColor = source.DirectionalLight1.DiffuseColor;
            target.DirectionalLight1.SpecularColor = source.DirectionalLight1.SpecularColor;
            target.DirectionalLight1.Direction = source.DirectionalLight1.Direction;

            target.DirectionalLight2.Enabled = source.DirectionalLight2.Enabled;
            target.DirectionalLight2.DiffuseColor = source.DirectionalLight2.DiffuseColor;
            target.DirectionalLight2.SpecularColor = source.DirectionalLight2.SpecularColor;
            target.DirectionalLight2.Direction = source.DirectionalLight2.Direction;
        }
    }

    /// <summary>
    /// Directional light source.
    /// </summary>
    public class LightingRigDirectionalLight
    {
        /// <summary>
        /// New lights start disabled with zero colors and a zero Direction vector.
        /// </summary>
        private bool _enabled;
        private Vector3 _specularColor;
        private Vector3 _diffuseColor;
        private Vector3 _direction;

        /// <summary>
        /// Enabled switch for directional light.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Specular color.
        /// </summary>
        public Vector3 SpecularColor
        {
            get { return _specularColor; }
            set { _specularColor = value; }
        }

        /// <summary>
        /// Diffuse color.
        /// </summary>
        public Vector3 DiffuseColor
        {
            get { return _diffuseColor; }
            set { _diffuseColor = value; }
        }

        /// <summary>
        /// Direction of light.
        /// </summary>
        public Vector3 Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }
    }
}
