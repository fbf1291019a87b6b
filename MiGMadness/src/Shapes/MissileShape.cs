/*
 * A ModelShape for a missile. OnCreateDevice loads its mesh, diffuse texture and cubemap through
 * the shared ContentManager, then hands off to the base. Render calls the base, then sets opaque,
 * depth-tested state and copies the lighting rig chosen by RenderStyle, the camera matrices and
 * the texture into every BasicEffect of every mesh before drawing it. GetBoundingParts fills the
 * inherited bounding properties before the base builds the list. Preload loads the same three
 * assets ahead of time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Shapes
{
    public class MissileShape : ModelShape
    {
        static string diffuseFileName = @"Content/Textures/missile";
        static string meshFileName = @"Content/Meshes/missile";
        static string reflectionFileName = @"Content/Textures/reflection_cubemap";

        static Color colourBody = colourWhite;
        static Color colourCockpit = new Color(160, 160, 160, 5);
        static Color colourEngines = new Color(235, 134, 255, 0);
        static Color colourPipes = colourWhite;
        static Color colourWhite = Color.White;

        Color[] boundingSphereColours = new Color[] { Color.YellowGreen };
        string[] boundingSphereNames = new string[] { "Missile" };
        /// <summary>
        /// The colour, name and sphere-piece arrays run in parallel: one group containing one
        /// piece.
        /// </summary>
        Vector4[][] boundingSpherePieces = new Vector4[][] 
        {
            new Vector4[]{ new Vector4(0.5f,0.5f,0.5f,0.33f) } 
        };

        Color[] material;
        Color[] materialColours = new Color[] { colourWhite };

        TextureCube reflection1;

        Texture2D texture;

        public MissileShape()
        {
        }

        public override void Create()
        {
            base.Create();
        }

        public override void OnCreateDevice()
        {
            // The Model must be assigned before base.OnCreateDevice runs.
            Model = MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
            texture = MiGMadnessGame.ContentManager.Load<Texture2D>(diffuseFileName);
            reflection1 = MiGMadnessGame.ContentManager.Load<TextureCube>(reflectionFileName);

            material = materialColours;

            base.OnCreateDevice();
        }

        public override void Render()
        {
            base.Render();
            // Drawing forces opaque blending and normal depth testing so that state left by
            // earlier draws does not carry over to the missile.
            MiGMadnessGame.Instance.GraphicsDevice.BlendState = BlendState.Opaque;
            MiGMadnessGame.Instance.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // The lighting rig is picked per RenderStyle, so the same missile is lit differently
            // in each style.
            var lightingRig = MiGMadnessGame.EnvironmentManager[RenderStyle];

            for (int m = 0; m < Model.Meshes.Count; m++)
            {
                ModelMesh mesh = Model.Meshes[m];
                // The mesh's bone transform is applied before the shape's world placement.
                Matrix world = BoneTransforms[mesh.ParentBone.Index] * WorldMatrix;

                for (int i = 0; i < mesh.Effects.Count; i++)
                {
                    // Every effect on the model is assumed to be a BasicEffect, and any other type
                    // would throw InvalidCastException here.
                    BasicEffect effect = (BasicEffect)mesh.Effects[i];
                    effect.LightingEnabled = true;

                    effect.AmbientLightColor = lightingRig.AmbientLightColor;
                    effect.Alpha = lightingRig.Alpha;
                    effect.DiffuseColor = lightingRig.DiffuseColor;
                    effect.EmissiveColor = lightingRig.EmissiveColor;

                    effect.DirectionalLight0.Enabled = lightingRig.DirectionalLight0.Enabled;
                    effect.DirectionalLight0.Direction = lightingRig.DirectionalLight0.Direction;
                    effect.DirectionalLight0.DiffuseColor = lightingRig.DirectionalLight0.DiffuseColor;
                    effect.DirectionalLight0.SpecularColor = lightingRig.DirectionalLight0.SpecularColor;

                    effect.DirectionalLight1.Enabled = lightingRig.DirectionalLight1.Enabled;
                    effect.DirectionalLight1.Direction = lightingRig.DirectionalLight1.Direction;
                    effect.DirectionalLight1.DiffuseColor = lightingRig.DirectionalLight1.DiffuseColor;
                    effect.DirectionalLight1.SpecularColor = lightingRig.DirectionalLight1.SpecularColor;

                    effect.DirectionalLight2.Enabled = lightingRig.DirectionalLight2.Enabled;
                    effect.DirectionalLight2.Direction = lightingRig.DirectionalLight2.Direction;
                    effect.DirectionalLight2.DiffuseColor = lightingRig.DirectionalLight2.DiffuseColor;
                    effect.DirectionalLight2.SpecularColor = lightingRig.DirectionalLight2.SpecularColor;

                    // Desaturation scales the specular power down: a rig power of 16 with
                    // Desaturation 0.5 gives 8, and Desaturation 1 gives 0.
                    effect.SpecularPower = lightingRig.SpecularPower  * (1.0f - Desaturation);

                    effect.View = MiGMadnessGame.PlayerManager.Camera.View;
                    effect.Projection = MiGMadnessGame.PlayerManager.Camera.Projection;
                    effect.Texture = texture;
                    effect.TextureEnabled = true;
                    effect.World = world;
                }

                // The mesh is drawn only after all its effects have been set up.
                mesh.Draw();
            }            
        }

        public override BoundingPartList GetBoundingParts()
        {
            // These must be set before base.GetBoundingParts, which builds the parts from them.
            BoundingSphereColours = boundingSphereColours;
            BoundingPartNames = boundingSphereNames;
            BoundingSpherePieces = boundingSpherePieces;
            return base.GetBoundingParts();
        }

        /// <summary>
        /// Loading early lets the later loads in OnCreateDevice reuse the assets the ContentManager
        /// has already cached under the same names.
        /// </summary>
        public static void Preload()
        {
            MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
            MiGMadnessGame.ContentManager.Load<Texture2D>(diffuseFileName);
            MiGMadnessGame.ContentManager.Load<TextureCube>(reflectionFileName);
        }
    }
}
