/*
 * Declares the settings of a lighting rig: three directional lights plus material colors, alpha
 * and specular power.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.ContentTypes
{
    public interface ILightingRig
    {
        /// <summary>
        /// LightingRig's Lerp and Clone read these getters and change the returned light objects in
        /// place rather than replacing them.
        /// </summary>
        LightingRigDirectionalLight DirectionalLight0 { get; set; }
        LightingRigDirectionalLight DirectionalLight1 { get; set; }
        LightingRigDirectionalLight DirectionalLight2 { get; set; }

        Vector3 AmbientLightColor { get; set; }
        Vector3 DiffuseColor { get; set; }
        Vector3 EmissiveColor { get; set; }
        Vector3 SpecularColor { get; set; }

        float Alpha { get; set; }
        float SpecularPower { get; set; }
    }
}
