/*
 * A scene item wrapping a skybox shape, scaled evenly by Constants.SkyboxScale and kept still,
 * with its rotational center at the origin. Update refreshes the orientation matrix before the
 * base update, and CalcWorldMatrix builds the shape's world matrix when it is called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Shapes;

namespace MiGMadness
{
	public class Skybox : SceneItem
	{
		private float _moveSpeedPerSecond = 10;

		public Skybox (Vector3 initialPosition) : base (ConstructSkyboxShape(), initialPosition)
		{
			Scale = new Vector3 (Constants.SkyboxScale, Constants.SkyboxScale, Constants.SkyboxScale);
			RotationalCenter = Vector3.Zero;
			MoveSpeedPerSecond = 0;
		}

		public float MoveSpeedPerSecond
		{
			get { return _moveSpeedPerSecond; }
			set { _moveSpeedPerSecond = value; }
		}


		#region Methods

		private static Shape ConstructSkyboxShape ()
		{
			SkyboxShape shape = null;
			shape = new SkyboxShape ();
			return shape;
		}



		public override void Update (GameTime gameTime)
		{
			OrientationMatrix = CalcOrientationMatrix ();

			base.Update (gameTime);
		}

		public void CalcWorldMatrix ()
		{
			if (this.Shape != null) {
				// The order is scale, then rotations about Y, X and Z, then translation to
				// Position. The constructor sets the rotational center to zero, so the first
				// translation has no effect unless the center is changed.
				this.Shape.WorldMatrix = Matrix.CreateTranslation (-this.RotationalCenter) * Matrix.CreateScale (Scale) *
					 Matrix.CreateRotationY (this.Rotation.Y) *
					 Matrix.CreateRotationX (this.Rotation.X) *
					 Matrix.CreateRotationZ (this.Rotation.Z) *
					 Matrix.CreateTranslation (this.Position);
			}
		}


		public override void Render ()
		{
			base.Render ();
		}

		#endregion
	}
}
