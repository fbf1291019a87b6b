/*
 * Draws a skybox model with a shared custom effect that takes two of four sky textures, chosen
 * from the day-night cycle's two sky types, plus its phase position as the ratio parameter. Create
 * allocates the texture array and fetches the effect, then calls OnCreateDevice to fill the
 * textures and load the shader. Render reads both, so Create must come first. Setup loads the
 * model, both from the constructor and again from OnCreateDevice.
 */
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using Effects = MiGMadness.Effects;


namespace MiGMadness.Shapes
{
    public class SkyboxShape : Shape
    {
        #region Skybox Effect

        /// <summary>
        /// Static, so all instances share a single effect; Create on any instance replaces it for
        /// every instance.
        /// </summary>
        private static Effects.SkyboxFx _fx;
        private Model _model;
        private Color material;
        private Texture2D[] _textures;
        private static Color colourWhite = Color.White;
        private float _ratio;
        private static string meshFileName = "Content/Meshes/skybox";
        private static string textureFileNameFormat = "Content/Textures/";

        #endregion

        #region Ctor

        public SkyboxShape()
        {
            Setup();
        }
    
        #endregion

        public override void Create()
        {
            // Must be allocated before OnCreateDevice writes into it, or that call throws
            // NullReferenceException.
            _textures = new Texture2D[4];
            _fx = Effects.FxFactory.Instance.GetSkyboxFx();
            OnCreateDevice();
        }

        public override void OnCreateDevice()
        {
            // Render picks a slot as the sky type value minus one, so sky type 1 selects slot 0
            // (the Blue texture). The slot order here has to match that numbering.
            _textures[1] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatSkyboxTextureName(SkyboxTypes.SkyboxHeavy));
            _textures[0] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatSkyboxTextureName(SkyboxTypes.SkyboxBlue));
            _textures[2] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatSkyboxTextureName(SkyboxTypes.SkyboxDusk));
            _textures[3] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatSkyboxTextureName(SkyboxTypes.SkyboxNight));
            _fx.LoadEffect("Content/Shaders/skybox");
            Setup();
        }

        private void Setup()
        {
            CreateShape();
        }

        public void CreateShape()
        {
            _model = MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
            material = colourWhite;
        }

        public override void Render()
        {
            base.Render();
            MiGMadnessGame.Instance.GraphicsDevice.BlendState = BlendState.Opaque;
            // With no depth test or depth write, geometry drawn afterwards is never hidden by the
            // sky.
            MiGMadnessGame.Instance.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            _fx.Effect.CurrentTechnique = _fx.Effect.Techniques["Skybox"];
            // The product is composed in XNA's row-vector order: world, then view, then
            // projection.
            _fx.WorldViewProjectionParam.SetValue(WorldMatrix * MiGMadnessGame.PlayerManager.Camera.View * MiGMadnessGame.PlayerManager.Camera.Projection);

            Texture2D left = _textures[(int) MiGMadnessGame.EnvironmentManager.DayNightCycle.SkyType1 - 1];
            // A sky type value of 0 or less gives index -1 or lower and throws
            // IndexOutOfRangeException.
            Texture2D right = _textures[(int) MiGMadnessGame.EnvironmentManager.DayNightCycle.SkyType2 - 1];
            _fx.SkyTexture1Param.SetValue(left);
            _fx.SkyTexture2Param.SetValue(right);
            _fx.RatioParam.SetValue(MiGMadnessGame.EnvironmentManager.DayNightCycle.DayNightCyclePhasePosition);
            for (int i = 0; i < _model.Meshes.Count; i++)
            {
                ModelMesh mesh = _model.Meshes[i];
                for (int j = 0; j < mesh.MeshParts.Count; j++)
                {
                    // Each part's effect is replaced with the shared effect on every frame.
                    // Because ContentManager returns the same cached Model, anything else drawing
                    // that asset sees this effect too.
                    mesh.MeshParts[j].Effect = _fx.Effect;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Warms ContentManager's cache under the same names that OnCreateDevice and CreateShape
        /// later load.
        /// </summary>
        public static void ContentPreload()
        {
            MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatSkyboxTextureName(SkyboxTypes.SkyboxNight));
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatSkyboxTextureName(SkyboxTypes.SkyboxHeavy));
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatSkyboxTextureName(SkyboxTypes.SkyboxBlue));
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatSkyboxTextureName(SkyboxTypes.SkyboxDusk));
        }

        /// <summary>
        /// Concatenating an enum uses its name, so SkyboxTypes.SkyboxDusk becomes
        /// "Content/Textures/SkyboxDusk".
        /// </summary>
        private static string FormatSkyboxTextureName(SkyboxTypes skyboxType)
        {
            return textureFileNameFormat + skyboxType;
        }
    }
}
