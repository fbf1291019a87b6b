/*
 * Draws a cloud as a single unit quad textured with one of seven cloud textures, using a cloud
 * effect shared by every instance. Create loads the effect and all seven textures. OnCreateDevice
 * loads the shader and builds the quad unless the type is None. Render sets blend and depth state,
 * the matrices, opacity, texture and the day-night light colour, then draws two triangles. The
 * type given to the constructor picks the texture at draw time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Common;
using MiGMadness.Effects;

namespace MiGMadness.Shapes
{
    /// <summary>
    /// Cloud shape class.
    /// </summary>
    public class CloudShape : QuadShape
    {
        #region Private member variables...
        private Texture2D[] _textures;
        /// <summary>
        /// These static fields are shared by every cloud, and each call to Create reassigns _fx.
        /// </summary>
        private static Color colourWhite = Color.White;
        private static string textureFileNameFormat = "Content/Textures/";
        private static CloudFx _fx;
        /// <summary>
        /// Render uses this value minus one as the index into _textures.
        /// </summary>
        CloudTypes _cloudType;
        #endregion

        public CloudShape()
            : this(CloudTypes.CloudMediumWhite256x256)
        { }

        #region Public properties...
        public CloudTypes CloudType
        {
            get { return _cloudType; }
            set { _cloudType = value; }
        }
        #endregion

        public CloudShape(CloudTypes cloudType)
        {
            _cloudType = cloudType;
            // This calls the base class's Create directly, so this class's own Create override is
            // not invoked from here.
            base.Create();
        }

        #region Private member variables...
        Color material;
        Color[] boundingSphereColours = { Color.Black };
        string[] boundingSphereNames = { "Cloud" };

        /// <summary>
        /// List of bone bounding sphere radii defining intersection hitboxes. Scale relative to 
        /// the radius in boundingSphereNames, resizing smaller as distance from base gets 
        /// longer respectively.
        /// </summary>
        Vector4[][] boundingSpherePieces = { 
	        new Vector4[] 
            { 
                new Vector4(0.5F, 0.5F, 0.5F, 1.0F), 
            }
        };
        #endregion

        #region Public methods...
        /// <summary>
        /// The seven slots are filled in the order Render depends on: a CloudType whose value is n
        /// uses slot n - 1, so Constants.CloudsTypesCount must be at least 7.
        /// </summary>
        public override void Create()
        {
            _fx = FxFactory.Instance.GetCloudFx();

            _textures = new Texture2D[Constants.CloudsTypesCount];
            _textures[0] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.Cloud01x256));
            _textures[1] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.Cloud02x512));
            _textures[2] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.Cloud03x512));
            _textures[3] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.Cloud04x512));
            _textures[4] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.CloudLargeWhite512x512));
            _textures[5] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.CloudMediumWhite256x256));
            _textures[6] = MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.CloudTallWhite512x512));
            
            base.Create();
        }

        /// <summary>
        /// LoadEffect is called on _fx, so Create must already have assigned it on this instance or
        /// another.
        /// </summary>
        public override void OnCreateDevice()
        {
            // Load effects...
            _fx.LoadEffect("Content/Shaders/cloud");

            // Build...
            if (_cloudType != CloudTypes.None)
                CreateShape();

            base.OnCreateDevice();
        }

        public override BoundingPartList GetBoundingParts()
        {
            return base.GetBoundingParts();
        }

        /// <summary>
        /// Plane(1, 1) builds the vertex buffer that Render draws, with vertexDecl set to the
        /// VertexPositionColor layout.
        /// </summary>
        public void CreateShape()
        {
            // Create cloud geoemtry as a flat quad...
            this.buffer = Plane(1, 1);

            // Set material colours...
            this.material = colourWhite;
            this.vertexDecl = VertexPositionColor.VertexDeclaration;
        }

        /// <summary>
        /// base.Render runs before the cloud sets its own states, so the settings below apply to
        /// this draw.
        /// </summary>
        public override void Render()
        {
            // Call base...
            base.Render();

            // Set alpha blending...
            MiGMadnessGame.Instance.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            // DepthRead tests depth without writing it, so solid geometry hides clouds, but clouds
            // do not hide each other through the depth buffer.
            MiGMadnessGame.Instance.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            // Set vertex buffer...
            MiGMadnessGame.Instance.GraphicsDevice.SetVertexBuffer(this.buffer);

            // Set shader/material parameters...
            _fx.WorldViewProjectionParam.SetValue(this.WorldMatrix * 
                MiGMadnessGame.PlayerManager.Camera.View * 
                MiGMadnessGame.PlayerManager.Camera.Projection);

            // Set parameters...
            _fx.OpacityParam.SetValue(this.Opacity);
            _fx.Tex0Param.SetValue(_textures[(int)_cloudType - 1]);
            // Tints the cloud with the current diffuse colour of the day-night cycle's first
            // directional light.
            _fx.DirectionalColorParam.SetValue(MiGMadnessGame.EnvironmentManager.DayNightCycle.DirectionalLight0.DiffuseColor);

            // Render...
            _fx.Effect.Techniques[0].Passes[0].Apply();
            // Draws two triangles starting at vertex 0, reading six vertices as a triangle list.
            MiGMadnessGame.Instance.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
        }
        #endregion

        #region Private and internal methods...
        /// <summary>
        /// Static Content preload method.
        /// </summary>
        public static void ContentPreload()
        {
            // Loads the same seven textures as Create without keeping them. The content manager
            // caches assets by name, so the later loads in Create return these same objects.
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.Cloud01x256));
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.Cloud02x512));
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.Cloud03x512));
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.Cloud04x512));
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.CloudLargeWhite512x512));
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.CloudMediumWhite256x256));
            MiGMadnessGame.ContentManager.Load<Texture2D>(FormatCloudTextureName(CloudTypes.CloudTallWhite512x512));
        }

        private static string FormatCloudTextureName(CloudTypes cloudType)
        {
            // The asset name is the prefix plus the enum name, so Cloud02x512 becomes
            // "Content/Textures/Cloud02x512".
            return textureFileNameFormat + cloudType.ToString();
        }
        #endregion
    }
}
