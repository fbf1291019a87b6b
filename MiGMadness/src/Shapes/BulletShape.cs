/*
 * Model shape for a bullet: assets are loaded from the shared ContentManager, and Render draws
 * every mesh with lighting turned off, using environment settings for the current RenderStyle. The
 * texture follows BulletStyle, with the cannon styles using their own texture. Preload loads the
 * same assets in advance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Shapes
{
	public class BulletShape : ModelShape
	{
		private static Color colourBody = colourWhite;
		private static Color colourCockpit = new Color(160, 160, 160, 5);
		private static Color colourEngines = new Color(235, 134, 255, 0);
		private static Color colourPipes = colourWhite;
		private static Color colourWhite = Color.White;
		private Color[] material;
		private static string meshFileName = @"Content/Meshes/bullet";
		private static string reflectionFileName = @"Content/Textures/reflection_cubemap";
		private TextureCube reflection1;
		private Texture2D texture;
		public BulletStyles BulletStyle { get; set; }
		public static string BulletDiffuseFileName = @"Content/Textures/bullet";
		public static string CannonDiffuseFileName = @"Content/Textures/bullet-cannon";

		private Texture2D _cannonBulletTexture;

		public BulletShape()
		{
		}

		private Color[] boundingSphereColours = new[] { Color.YellowGreen };
		private string[] boundingSphereNames = new[] { "Bullet" };

		private Vector4[][] boundingSpherePieces = new[]
		{
			new[]
			{
				new Vector4(+0.5f, +0.5f, +0.5f, 2),
			},
		};

		/// <summary>
		/// Assigned to material in OnCreateDevice.
		/// </summary>
		private Color[] materialColours = { colourWhite };

		public override void Create()
		{
			base.Create();
		}

		public override void OnCreateDevice()
		{
			Model = MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
			texture = MiGMadnessGame.ContentManager.Load<Texture2D>(BulletDiffuseFileName);
		    _cannonBulletTexture = MiGMadnessGame.ContentManager.Load<Texture2D>(CannonDiffuseFileName);
			reflection1 = MiGMadnessGame.ContentManager.Load<TextureCube>(reflectionFileName);
			// The shape's model, textures and cube map are all loaded here, so Render depends on
			// this having run first.
			material = materialColours;
			base.OnCreateDevice();
		}

		public override void Render()
		{
			base.Render();
			// Set after base.Render so the bullet is drawn opaque with normal depth testing,
			// whatever state the base left.
			MiGMadnessGame.Instance.GraphicsDevice.BlendState = BlendState.Opaque;
			MiGMadnessGame.Instance.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

			// The environment rig for this shape's RenderStyle supplies alpha, emissive colour and
			// specular power.
			var lightingRig = MiGMadnessGame.EnvironmentManager[RenderStyle];

			for (int i = 0; i < Model.Meshes.Count; i++)
			{
				var mesh = Model.Meshes[i];
				var worldMatrix = WorldMatrix;

				for (int j = 0; j < mesh.Effects.Count; j++)
				{
					// The cast requires every mesh effect in the bullet model to be a BasicEffect;
					// any other type throws here.
					var effect = (BasicEffect)mesh.Effects[j];

					effect.LightingEnabled = false;

					effect.AmbientLightColor = ColorWhiteV3;
					effect.Alpha = lightingRig.Alpha;
                    effect.DiffuseColor = ColorWhiteV3;
					effect.EmissiveColor = lightingRig.EmissiveColor;
					effect.DirectionalLight0.Enabled = false;
					effect.DirectionalLight1.Enabled = false;
					effect.DirectionalLight2.Enabled = false;
					// Desaturation scales the specular power down, e.g. 0.25 keeps 75 percent of
					// the rig value.
					effect.SpecularPower = lightingRig.SpecularPower * (1 - Desaturation);

					effect.View = MiGMadnessGame.PlayerManager.Camera.View;
					effect.Projection = MiGMadnessGame.PlayerManager.Camera.Projection;

				    // Only the two cannon styles take the cannon texture; every other style gets
				    // the default bullet texture.
				    switch (BulletStyle)
				    {
                        case BulletStyles.CannonX1:
				        case BulletStyles.CannonX5:
                            effect.Texture = _cannonBulletTexture;
				            break;
                        default:
                            effect.Texture = texture;
				            break;
				    }

					effect.TextureEnabled = true;

					effect.World = worldMatrix;
				}

				mesh.Draw();
			}
		}

		public override BoundingPartList GetBoundingParts()
		{
			// Hands this shape's single named bounding sphere set to the base properties before
			// the base builds the part list from them.
			BoundingSphereColours = boundingSphereColours;
			BoundingPartNames = boundingSphereNames;
			BoundingSpherePieces = boundingSpherePieces;

			return base.GetBoundingParts();
		}

		/// <summary>
		/// Loads the same four assets as OnCreateDevice; ContentManager caches loads by name, so a
		/// later OnCreateDevice gets them from the cache.
		/// </summary>
		public static void Preload()
		{
			MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
			MiGMadnessGame.ContentManager.Load<Texture2D>(BulletDiffuseFileName);
            MiGMadnessGame.ContentManager.Load<Texture2D>(CannonDiffuseFileName);
			MiGMadnessGame.ContentManager.Load<TextureCube>(reflectionFileName);
		}
	}
}
