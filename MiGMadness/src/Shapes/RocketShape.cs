/*
 * Loads a model, a diffuse texture and a cube map, then draws each mesh with BasicEffect lighting
 * taken from the lighting rig for the current RenderStyle. GetBoundingParts hands fixed
 * bounding-sphere arrays to the base class and delegates to it. Preload loads the same three
 * assets ahead of time, so the later loads in OnCreateDevice come from ContentManager's cache.
 * Render never assigns SpecularColor, so each effect keeps whatever specular colour it last held.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;

namespace MiGMadness.Shapes
{
    public class RocketShape : ModelShape
    {
        private Color[] material;
        private TextureCube reflection1;
        private Texture2D texture;

        #region Shape Info

        private static Color colourBody = colourWhite;
        private static Color colourCockpit = new Color(160, 160, 160, 5);
        private static Color colourEngines = new Color(235, 134, 255, 0);
        private static Color colourPipes = colourWhite;
        private static Color colourWhite = Color.White;
        /// <summary>
        /// A single group of three Vector4 entries. The outer array has one element, matching the
        /// single entry in boundingSphereColours and boundingSphereNames.
        /// </summary>
        private Vector4[][] boundingSpherePieces = {new[] {new Vector4(0.5f, 0.5f, 1.0f, 0.8f), new Vector4(0.5f, 0.5f, 0.5f, 0.65f), new Vector4(0.5f, 0.5f, 0.0f, 0.5f)}
		 };
        private Color[] boundingSphereColours = {Color.YellowGreen};
        private string[] boundingSphereNames = {"Body"};
        /// <summary>
        /// An instance field initialised at construction, after the static fields are set, so it
        /// holds Color.White.
        /// </summary>
        private Color[] materialColours = {colourWhite};
        private static string reflectionFileName = "Content/Textures/reflection_cubemap";
        private static string meshFileName = "Content/Meshes/rocket";
        private static string diffuseFileName = "Content/Textures/rocket";

        #endregion

        #region Ctor

        public RocketShape()
        {
        }

        #endregion

        public override void Create()
        {
            base.Create();
        }

        public override void OnCreateDevice()
        {
            Model = MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
            texture = MiGMadnessGame.ContentManager.Load<Texture2D>(diffuseFileName);
            reflection1 = MiGMadnessGame.ContentManager.Load<TextureCube>(reflectionFileName);
            // Arrays are reference types, so material and materialColours point to the same array.
            material = materialColours;
            base.OnCreateDevice();
        }

        public override void Render()
        {
            base.Render();
            MiGMadnessGame.Instance.GraphicsDevice.BlendState = BlendState.Opaque;
            MiGMadnessGame.Instance.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ContentTypes.ILightingRig lightingRig = MiGMadnessGame.EnvironmentManager[RenderStyle];
            for (int j = 0; j < Model.Meshes.Count; j++)
            {
                ModelMesh current = Model.Meshes[j];
                // The parent bone's transform applies before the shape's world matrix, in XNA's
                // row-vector order.
                Matrix mworld = BoneTransforms[current.ParentBone.Index] * WorldMatrix;
                for (int meshPartIndex = 0; meshPartIndex < current.Effects.Count; meshPartIndex++)
                {
                    // The cast throws if a mesh was built with an effect other than BasicEffect.
                    var currentEffect = (BasicEffect) current.Effects[meshPartIndex];

                    currentEffect.LightingEnabled = true;
                    currentEffect.AmbientLightColor = lightingRig.AmbientLightColor;
                    currentEffect.Alpha = lightingRig.Alpha;
                    currentEffect.DiffuseColor = lightingRig.DiffuseColor;
                    currentEffect.EmissiveColor = lightingRig.EmissiveColor;
                    currentEffect.DirectionalLight0.Enabled = lightingRig.DirectionalLight0.Enabled;
                    currentEffect.DirectionalLight0.Direction = lightingRig.DirectionalLight0.Direction;
                    currentEffect.DirectionalLight0.DiffuseColor = lightingRig.DirectionalLight0.DiffuseColor;
                    currentEffect.DirectionalLight0.SpecularColor = lightingRig.DirectionalLight0.SpecularColor;
                    currentEffect.DirectionalLight1.Enabled = lightingRig.DirectionalLight1.Enabled;
                    currentEffect.DirectionalLight1.Direction = lightingRig.DirectionalLight1.Direction;
                    currentEffect.DirectionalLight1.DiffuseColor = lightingRig.DirectionalLight1.DiffuseColor;
                    currentEffect.DirectionalLight1.SpecularColor = lightingRig.DirectionalLight1.SpecularColor;
                    currentEffect.DirectionalLight2.Enabled = lightingRig.DirectionalLight2.Enabled;
                    currentEffect.DirectionalLight2.Direction = lightingRig.DirectionalLight2.Direction;
                    currentEffect.DirectionalLight2.DiffuseColor = lightingRig.DirectionalLight2.DiffuseColor;
                    currentEffect.DirectionalLight2.SpecularColor = lightingRig.DirectionalLight2.SpecularColor;
                    // Example: rig SpecularPower 20 with Desaturation 0.25 gives 15, and full
                    // desaturation gives 0.
                    currentEffect.SpecularPower = lightingRig.SpecularPower*(1 - Desaturation);
                    currentEffect.View = MiGMadnessGame.PlayerManager.Camera.View;
                    currentEffect.Projection = MiGMadnessGame.PlayerManager.Camera.Projection;
                    // The texture loaded in OnCreateDevice is used, not whatever texture the model
                    // brought with it, so OnCreateDevice must have run first.
                    currentEffect.Texture = texture;
                    currentEffect.TextureEnabled = true;
                    currentEffect.World = mworld;
                }
                current.Draw();
            }
        }

        public override BoundingPartList GetBoundingParts()
        {
			// The three properties are set on every call, right before delegating, so the base
			// implementation is handed this shape's instance arrays.
			BoundingSphereColours = boundingSphereColours;
			BoundingPartNames = boundingSphereNames;
            BoundingSpherePieces = boundingSpherePieces;
            return base.GetBoundingParts();
        }

        /// <summary>
        /// Return values are discarded; the point is to fill ContentManager's cache under the same
        /// asset names that OnCreateDevice loads.
        /// </summary>
        public static void Preload()
        {
            MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
            MiGMadnessGame.ContentManager.Load<Texture2D>(diffuseFileName);
            MiGMadnessGame.ContentManager.Load<TextureCube>(reflectionFileName);
        }
    }
}
