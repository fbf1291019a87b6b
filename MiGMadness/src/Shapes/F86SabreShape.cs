/*
 * An aircraft shape that loads its model and mesh detail from content, attaches a MeshInfo to the
 * model once, and draws every mesh with the lighting of the environment rig chosen by its render
 * style. OnCreateDevice must run before Render or GetBoundingParts, because both read Model and
 * the MeshInfo stored in its Tag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Shapes
{
	public class F86SabreShape : AircraftShape
	{
		private static string _meshFileName = "Content/Meshes/F86Sabre";
		private static string _meshDetailFileName = "Content/MeshDetail/F86Sabre";
		private static string _meshInfoName = "F86Sabre";

		public F86SabreShape ()
		{
		}

		public override void Create ()
		{
			base.Create ();
		}

		public override void OnCreateDevice ()
		{
			base.Model = MiGMadnessGame.ContentManager.Load<Model> (_meshFileName);
			var meshDetail = MiGMadnessGame.ContentManager.Load<ContentTypes.MeshDetail> (_meshDetailFileName);
			// The content manager caches loaded assets, so a MeshInfo already in the Tag is reused
			// rather than rebuilt for each shape.
			var meshInfo = Model.Tag as MeshInfo;
			if (meshInfo == null) {
				meshInfo = new MeshInfo (Model, meshDetail);
				Model.Tag = meshInfo;
			}

			base.OnCreateDevice ();
		}

		public override void Render ()
		{
			base.Render ();
			// These are set after base.Render, so the model draws opaque with depth testing
			// whatever state earlier draws left.
			MiGMadnessGame.Instance.GraphicsDevice.BlendState = BlendState.Opaque;
			MiGMadnessGame.Instance.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

			var rig = MiGMadnessGame.EnvironmentManager [this.RenderStyle];

			for (int i = 0; i < Model.Meshes.Count; i++) {
				ModelMesh mesh = Model.Meshes [i];
				// Each mesh is placed by its parent bone's transform and then by the shape's world
				// matrix.
				Matrix worldTransforms = BoneTransforms [mesh.ParentBone.Index] * WorldMatrix;
				for (int j = 0; j < mesh.Effects.Count; j++) {
					// The cast requires every effect in the model to be a BasicEffect.
					BasicEffect effect = (BasicEffect)mesh.Effects [j];
					effect.LightingEnabled = true;
					effect.AmbientLightColor = rig.AmbientLightColor;
					effect.Alpha = rig.Alpha;
					effect.DiffuseColor = rig.DiffuseColor;
					effect.EmissiveColor = rig.EmissiveColor;
					effect.DirectionalLight0.Enabled = rig.DirectionalLight0.Enabled;
					effect.DirectionalLight0.Direction = rig.DirectionalLight0.Direction;
					effect.DirectionalLight0.DiffuseColor = rig.DirectionalLight0.DiffuseColor;
					effect.DirectionalLight0.SpecularColor = rig.DirectionalLight0.SpecularColor;
					effect.DirectionalLight1.Enabled = rig.DirectionalLight1.Enabled;
					effect.DirectionalLight1.Direction = rig.DirectionalLight1.Direction;
					effect.DirectionalLight1.DiffuseColor = rig.DirectionalLight1.DiffuseColor;
					effect.DirectionalLight1.SpecularColor = rig.DirectionalLight1.SpecularColor;
					effect.DirectionalLight2.Enabled = rig.DirectionalLight2.Enabled;
					effect.DirectionalLight2.Direction = rig.DirectionalLight2.Direction;
					effect.DirectionalLight2.DiffuseColor = rig.DirectionalLight2.DiffuseColor;
					effect.DirectionalLight2.SpecularColor = rig.DirectionalLight2.SpecularColor;

					// In the default style the cockpit mesh gets an aquamarine specular at a fifth
					// of the rig's power. Desaturation lowers specular power: rig power 16 with
					// desaturation 0.5 gives 8, or 1.6 for the cockpit.
					if (mesh.Name.EndsWith ("Cockpit") && this.RenderStyle == RenderStyle.Default) {
						effect.SpecularColor = Color.Aquamarine.ToVector3 ();
						effect.SpecularPower = rig.SpecularPower * 0.2f * (1 - Desaturation);
					} else {
						effect.SpecularColor = rig.SpecularColor;
						effect.SpecularPower = rig.SpecularPower * (1 - Desaturation);
					}

					effect.View = MiGMadnessGame.PlayerManager.Camera.View;
					effect.Projection = MiGMadnessGame.PlayerManager.Camera.Projection;
					effect.Texture = this.Texture;
					effect.TextureEnabled = true;
					effect.World = worldTransforms;
				}
				mesh.Draw ();
			}
		}

		public override BoundingPartList GetBoundingParts ()
		{
			// Reads the MeshInfo that OnCreateDevice stored in Model.Tag.
			return ((MeshInfo)this.Model.Tag).ExtractBoundingParts ();
		}
	}
}
