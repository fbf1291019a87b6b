/*
 * Loads the aircraft model and its mesh-detail asset, attaches a MeshInfo built from both to the
 * model's Tag, and draws every mesh with BasicEffect lighting copied from the lighting rig for the
 * current RenderStyle. OnCreateDevice has to run before Render or GetBoundingParts, because both
 * read Model, and GetBoundingParts also casts Model.Tag to MeshInfo. Meshes whose names end in
 * "Cockpit" get their own specular colour and power under the Default style.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;

namespace MiGMadness.Shapes
{
    public class MIG15Shape : AircraftShape
    {
        #region Ctor

        public MIG15Shape()
        {
        }
    
        #endregion

        public override void Create()
        {
            base.Create();
        }

        public override void OnCreateDevice()
        {
            // ContentManager caches assets by name, so repeated loads return the same Model
            // instance; that is why the MeshInfo is kept in Model.Tag and built only when the Tag
            // is still empty.
            Model = MiGMadnessGame.ContentManager.Load<Model>(_meshFileName);
            var mesh = MiGMadnessGame.ContentManager.Load<ContentTypes.MeshDetail>(_meshDetailFileName);
            var meshInfo = Model.Tag as MeshInfo;
            if (meshInfo == null)
            {
                meshInfo = new MeshInfo(Model, mesh);
                Model.Tag = meshInfo;
            }
            // The base call comes after Model and its Tag are set.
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
                // XNA uses row vectors, so the bone's transform applies first and then the shape's
                // world matrix. BoneTransforms is indexed by the mesh's parent bone.
                Matrix mworld = BoneTransforms[current.ParentBone.Index] * WorldMatrix;
                for (int meshPartIndex = 0; meshPartIndex < current.Effects.Count; meshPartIndex++)
                {
                    // The cast throws InvalidCastException if the loaded mesh uses any effect
                    // other than BasicEffect.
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
                    // Example: with rig SpecularPower 16 and Desaturation 0.5, a cockpit mesh gets
                    // 16*0.2*0.5 = 1.6, a lower power and so a broader highlight, while other
                    // meshes get 16*0.5 = 8. A Desaturation of 1 drives both to 0.
                    if (current.Name.EndsWith("Cockpit") && RenderStyle == MiGMadness.RenderStyle.Default)
                    {
                        currentEffect.SpecularColor = Color.Aquamarine.ToVector3();
                        currentEffect.SpecularPower = lightingRig.SpecularPower*0.2f*(1 - Desaturation);
                    }
                    else
                    {
                        currentEffect.SpecularColor = lightingRig.SpecularColor;
                        currentEffect.SpecularPower = lightingRig.SpecularPower*(1 - Desaturation);
                    }
                    // The effects belong to the cached Model, so camera matrices and texture are
                    // written on every draw rather than once at load.
                    currentEffect.View = MiGMadnessGame.PlayerManager.Camera.View;
                    currentEffect.Projection = MiGMadnessGame.PlayerManager.Camera.Projection;
                    currentEffect.Texture = Texture;
                    currentEffect.TextureEnabled = true;
                    currentEffect.World = mworld;
                }
                current.Draw();
            }
        }

        public override BoundingPartList GetBoundingParts()
        {
            // Throws if Model is still null or if Tag holds anything other than a MeshInfo.
            return ((MeshInfo) Model.Tag).ExtractBoundingParts();
        }

        private static string _meshFileName = "Content/Meshes/MIG15";
        private static string _meshDetailFileName = "Content/MeshDetail/MIG15";
        private static string _meshInfoName = "MIG15";
    }
}
