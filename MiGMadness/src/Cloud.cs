/*
 * A cloud billboard whose opacity fades in and then out over a life measured by an age fraction
 * running from 0 to 1. Update advances the age, derives the opacity from it and rebuilds the
 * bounding sphere. Render fetches the shape for the cloud type from the shape factory, copies the
 * opacity into it and builds a camera-facing world matrix. It clears Shape again after drawing, so
 * the item holds a shape only while it renders.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.Shapes;

namespace MiGMadness
{
	public class Cloud : SceneItem
	{
		/// <summary>
		/// Runs from 0 at birth to 1 at death; IsAlive reads it and Update drives it.
		/// </summary>
		private float _ageFraction;
		private float _agePerSecond = 0.1f;
		private BoundingSphere _boundingSphere;
		private float _moveSpeedPerSecond = 10;

		/// <summary>
		/// At 1 the cloud ages at its normal rate; lower values speed ageing, up to four times at
		/// 0, through the lerp in Update.
		/// </summary>
		private float _relevance = 1;
		private CloudTypes _cloudType;

		/// <summary>
		/// There really is no good case for a default cloud, but here it is any way.
		/// </summary>
		public Cloud ()
			 : base (null)
		{
			_cloudType = CloudTypes.CloudMediumWhite256x256;
			// Render shifts the shape by half a unit on X and Y before scaling it.
			this.InitialCenter = new Vector3(-0.5f, -0.5f, 0);
			Scale = new Vector3(40, 40, 1);
			MoveSpeedPerSecond = 0;
		}

		public BoundingSphere BoundingSphere
		{
			get { return _boundingSphere; }
			set { _boundingSphere = value; }
		}

		public CloudTypes CloudType
		{
			get { return _cloudType; }
		}

		public float AgeFraction
		{
			get { return _ageFraction; }
			set { _ageFraction = value; }
		}

		public float Relevance
		{
			get { return _relevance; }
			set { _relevance = value; }
		}

		public float AgePerSecond
		{
			get { return _agePerSecond; }
			set { _agePerSecond = value; }
		}

		public float MoveSpeedPerSecond
		{
			get { return _moveSpeedPerSecond; }
			set { _moveSpeedPerSecond = value; }
		}

		public bool IsAlive
		{
			get { return _ageFraction < 1; }
			// Setting true restarts the life at age 0, so the cloud fades in again; setting false
			// jumps to 1, the dead state.
			set { if (value == true) _ageFraction = 0; else _ageFraction = 1; }
		}

		#region Methods

		public void SetCloudType(CloudTypes cloudType)
		{
			_cloudType = cloudType;
		}

		public override void Update (GameTime gameTime)
		{
			float opacity = 0;

			// don't bother doing any updates if it's dead
			if (IsAlive) {
				float ageModifier = 1f;
				// Young clouds age four times faster. Example: with agePerSecond 0.1 and relevance
				// 1, age grows by 0.4 per second until it reaches 0.5, which takes 1.25 s; after
				// that it grows by 0.1 per second, so fading out takes 5 s.
				if (_ageFraction < 0.5f) {
					ageModifier = 4f;
				}
				ageModifier *= MathHelper.Lerp(4f, 1f, _relevance);

				_ageFraction += (float)gameTime.ElapsedGameTime.TotalSeconds * _agePerSecond * ageModifier;
				// Opacity is a triangle that peaks at age 0.5: age 0.25 gives 0.25*2 = 0.5, and
				// age 0.75 gives 1 - 0.25*2 = 0.5.
				float lifeCurveX = _ageFraction - 0.5f;
				if (lifeCurveX < 0)
				{
					opacity = _ageFraction * 2;
				}
				else {
					opacity = 1 - lifeCurveX * 2;
				}

				// make sure the opacity is between 0 and 1
				if (opacity < 0)
					opacity = 0;
				else if (opacity > 1)
					opacity = 1;
			}

			// A dead cloud gets opacity 0.
			Opacity = opacity;

			// The radius is half the larger of the X and Y scale, so the default scale of 40 gives
			// 20.
			this._boundingSphere = new BoundingSphere(this.Position, Math.Max (this.Scale.X, this.Scale.Y) / 2f);

			base.Update(gameTime);
		}

		public override Shape GetShape()
		{
			return MiGMadnessGame.ShapeFactory.GetCloudShape(_cloudType);
		}

		public override void Render()
		{
			if (IsAlive){

				CloudShape cloudShape = (CloudShape) GetShape();
				if (cloudShape != null)
				{
					cloudShape.Opacity = this.Opacity;

					// always simulate billboard
					this.Shape = cloudShape;
					// The padlock view uses a free billboard that faces the camera. Other styles
					// use a billboard constrained to rotate about Vector3.Right, with a 90° Z turn
					// applied to the shape first.
					CameraStyle cameraStyle = MiGMadnessGame.PlayerManager.Camera.CameraStyle;
					switch(cameraStyle)
					{
						case CameraStyle.Padlock:
							this.Shape.WorldMatrix = Matrix.CreateTranslation(this.InitialCenter) * Matrix.CreateScale(this.Scale) *
								Matrix.CreateBillboard(this.Position,
														MiGMadnessGame.PlayerManager.Camera.Position,
														MiGMadnessGame.PlayerManager.Camera.Up,
														MiGMadnessGame.PlayerManager.Camera.View.Forward);
							break;
						default:
							this.Shape.WorldMatrix = Matrix.CreateTranslation(this.InitialCenter) * Matrix.CreateRotationZ(MathHelper.ToRadians(90)) * Matrix.CreateScale(this.Scale) *
								Matrix.CreateConstrainedBillboard(this.Position,
																	MiGMadnessGame.PlayerManager.Camera.Position,
																	Vector3.Right,
																	MiGMadnessGame.PlayerManager.Camera.View.Forward,
																	null);
							break;
					}
				}
				base.Render();
				// This drops the reference to the factory's shape; GetShape fetches it again on
				// the next render.
				this.Shape = null;
			}
		}
		#endregion
	}
}
