/*
 * Draws a textured ground model and supplies its collision-sphere layout. OnCreateDevice loads the
 * mesh, diffuse texture and reflection cube through the game's content manager and assigns Model
 * before calling the base handler. For every mesh, Render sets opaque blending and default depth,
 * then copies the current lighting rig, camera view and projection into each BasicEffect before
 * drawing. Preload loads the same three assets ahead of time. GetBoundingParts gives the base
 * class this shape's single sphere description before the base builds its list.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Common;
using MiGMadness.ContentTypes;

namespace MiGMadness.Shapes
{
	/// <summary>
	/// Represents a mortar ground object (parked mortar, mortar emplacement, artillery).
	/// </summary>
    public class MortarShape : ModelShape
	{
		private static string meshFileName = @"Content/Meshes/mortar";
		private static string diffuseFileName = @"Content/Textures/mortar";
		private static string reflectionFileName = @"Content/Textures/reflection_cubemap";
		private static Color colourWhite = Color.White;

		// Colour set 0
		private static Color colourBody = colourWhite;
		private static Color colourCockpit = new Color(160,160,160,5);
		private static Color colourEngines = new Color(235,134,255,0);
		private static Color colourPipes = colourWhite;

		/// <summary>
		/// This array and the two below are parallel: one colour, one name and one set of pieces
		/// for the single bounding part.
		/// </summary>
		private Color[] boundingSphereColours = new Color[] {
            Color.YellowGreen
        };
		private string[] boundingSphereNames = new string[] {
            "Mortar"
        };

		private Vector4[][] boundingSpherePieces = new Vector4[][] {
			new Vector4[] {
				new Vector4(0.5f,0.5f,0.5f,0.33f)          //Ground
			}
		};

		private Color[] materialColours = new Color[] {
			colourWhite
		};

		private Color[] material; // Current material colour set
		private TextureCube reflection1;
		private Texture2D texture;

		public MortarShape()
		{
		}

		public override void Create() 
        {
 			base.Create();
        }
		public override void OnCreateDevice()
		{
            #region Content Loading
            Model = MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
			// Direct texture
			texture = MiGMadnessGame.ContentManager.Load<Texture2D>(diffuseFileName);
            reflection1 = MiGMadnessGame.ContentManager.Load<TextureCube>(reflectionFileName);
            #endregion

            // The field refers to the shared static-initialized array rather than a copy.
            this.material = materialColours;
			base.OnCreateDevice();
		}


public override void Render() 
        {
            base.Render();

            // Set explicitly so the model draws solid and depth-tested whatever state earlier
            // draws left on the device.
            MiGMadnessGame.Instance.GraphicsDevice.BlendState = BlendState.Opaque;
            MiGMadnessGame.Instance.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // Draw the model. A model can have multiple meshes, so loop.
			ILightingRig lightingRig = MiGMadnessGame.EnvironmentManager[this.RenderStyle];
			for (int index = 0; index < Model.Meshes.Count; index++)
            {
                ModelMesh mesh = Model.Meshes[index]; // mesh is like an individual model

                // The bone transform places the mesh within the model and WorldMatrix places the
                // model in the scene; matrix products are order-dependent, so the order must stay
                // bone then world.
                Matrix transformation = BoneTransforms[mesh.ParentBone.Index] * this.WorldMatrix;
                
                // This is where the mesh orientation is set, as well 
                // as our camera and projection.
				for (int effectIndex = 0; effectIndex < mesh.Effects.Count; effectIndex++)
				{
					// Multiples of "effects" in model meshes only appear when trying to apply 
					// different textures to each side of a mesh. And for our models, this is 
					// never the case.
					BasicEffect effect = (BasicEffect)mesh.Effects[effectIndex];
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

					// Specular power drops as Desaturation rises: at 0.25 it is three quarters of
					// the rig's value, and at 1 it is zero.
					effect.SpecularPower = lightingRig.SpecularPower * (1 - Desaturation);

					effect.View = MiGMadnessGame.PlayerManager.Camera.View;
					effect.Projection = MiGMadnessGame.PlayerManager.Camera.Projection;
					effect.Texture = texture;
					effect.TextureEnabled = true;
					effect.World = transformation;
				}
				
				// This draws out mesh once we've oriented it.
				mesh.Draw();
			}
		} // end render

		#region ISpawnable Members



		/// <summary>
		/// The base class's sphere data is replaced just before the base call, so the list the base
		/// builds reflects this shape's one sphere.
		/// </summary>
		public override BoundingPartList GetBoundingParts()
		{
			this.BoundingSphereColours = boundingSphereColours;
			this.BoundingPartNames = boundingSphereNames;
			this.BoundingSpherePieces = boundingSpherePieces;
			return base.GetBoundingParts();
		}

		#endregion


		/// <summary>
		/// Loads the same three assets as OnCreateDevice without keeping them, so that
		/// ContentManager's cache already holds them when a shape is created.
		/// </summary>
		public static void Preload()
		{
			MiGMadnessGame.ContentManager.Load<Model>(meshFileName);
			// Direct texture
			MiGMadnessGame.ContentManager.Load<Texture2D>(diffuseFileName);
			MiGMadnessGame.ContentManager.Load<TextureCube>(reflectionFileName);
		}
    }
}
