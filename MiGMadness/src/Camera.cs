/*
 * A spring-driven 3D camera. Callers set a desired look-at point, position and zoom through the
 * SetView overloads, and each Update advances three springs (zoom, look-at, position) with
 * MathHelperExtended.ApplySpringPhysicsToVelocity, then rebuilds the view matrix and bounding
 * frustum. Zoom is a distance subtracted from the base Z of -100, and it is pushed into the
 * desired position only while the zoom component is enabled. Two projections are kept: one for the
 * full screen and one with a doubled aspect ratio for the top and bottom halves, chosen by
 * RenderCameraMode. SetProjections must run before any zoom distance is computed, because
 * DistanceToFillScreen reads the field of view it stores.
 */
#region Using Statements

using System;
using MiGMadness.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace MiGMadness
{
	public class Camera
	{
		#region Constants

		public const float ZOOM_MAX_DISTANCE = 200f;
		public const float DefaultPositionY = 0;
		/// <summary>
		/// Base Z for desired positions; zoom pulls the camera further back, so a zoom of 50 gives
		/// Z = -150.
		/// </summary>
		public const float DefaultPositionZ = -100;
        
		#endregion

		/// <summary>
		/// Rebuilt from the current view and the mode-selected projection on every UpdateMatrices
		/// call.
		/// </summary>
		private BoundingFrustum _boundingFrustrum;

		private CameraStyle _cameraStyle;

		#region Fields 

		private Vector3 _lookAt = Vector3.Zero;

		/// <summary>
		/// _zoomOut is the spring-smoothed distance behind the base Z, and _desiredZoomOut is the
		/// target the spring pulls it toward.
		/// </summary>
		private float _zoomOut;
		private float _desiredZoomOut;

		protected Matrix _projection;

		protected Matrix _projectionSplitScreen;
		protected Matrix _view;

		/// <summary>
		/// When false, the position spring leaves the desired Z as SetView left it instead of
		/// deriving it from zoom.
		/// </summary>
		private bool _zoomComponentEnabled = true;

		#endregion

		#region Variables

		private float _zoomVelocity;

		/// <summary>
		/// Field of view in radians, kept by SetProjections for the fill-screen distance
		/// calculation.
		/// </summary>
		private float _fieldOfView;

		private Vector3 _desiredLookAt = Vector3.Zero;

		private Vector3 _desiredPosition = Vector3.Zero;

		private Vector3 _position = new Vector3(0, DefaultPositionY, DefaultPositionZ);

		protected Vector3 _right = new Vector3(1, 0, 0);

		private Vector3 _up = Vector3.Up;



		/// <summary>
		/// Look-at spring constants, passed with the current velocity and target to
		/// ApplySpringPhysicsToVelocity each Update.
		/// </summary>
		private float _lookAtStiffness = 5;
		private float _lookAtDamping = 1;
		private float _lookAtMass = 1;
		private Vector3 _lookAtVelocity = Vector3.Zero;



		private float _positionStiffness = 5;
		private float _positionDamping = 1;
		private float _positionMass = 1;
		private Vector3 _positionVelocity = Vector3.Zero;

		/// <summary>
		/// Zoom spring constants; no method changes them, so they stay at 5, 1 and 1.
		/// </summary>
		private float _zoomStiffness = 5;
		private float _zoomDamping = 1;
		private float _zoomMass = 1;

		private CameraManagerRenderMode _renderCameraMode;

		#endregion

		#region Readonly properties

		/// <summary>
		/// Ratio of the current zoom to Constants.MaxZoomOut, e.g. half the maximum gives 0.5; a
		/// spring overshoot can briefly push it outside 0 to 1.
		/// </summary>
		public float ScaleFactor
		{
			get
			{
				float factor = _zoomOut / Constants.MaxZoomOut;

				return factor;
			}
		}

		private float LookAtStiffness
		{
			get
			{
				return _lookAtStiffness;
			}
			set
			{
				_lookAtStiffness = value;
			}
		}
		private float LookAtDamping
		{
			get
			{
				return _lookAtDamping;
			}
			set
			{
				_lookAtDamping = value;
			}
		}
		private float LookAtMass
		{
			get
			{
				return _lookAtMass;
			}
			set
			{
				_lookAtMass = value;
			}
		}
		private Vector3 LookAtVelocity
		{
			get
			{
				return _lookAtVelocity;
			}
		}



		private float PositionStiffness
		{
			get
			{
				return _positionStiffness;
			}
			set
			{
				_positionStiffness = value;
			}
		}
		private float PositionDamping
		{
			get
			{
				return _positionDamping;
			}
			set
			{
				_positionDamping = value;
			}
		}
		private float PositionMass
		{
			get
			{
				return _positionMass;
			}
			set
			{
				_positionMass = value;
			}
		}
		public Vector3 PositionVelocity
		{
			get
			{
				return _positionVelocity;
			}
		}

		public CameraManagerRenderMode RenderCameraMode
		{
			get
			{
				return _renderCameraMode;
			}
			set
			{
				_renderCameraMode = value;
			}
		}



		#endregion

		#region Constructor(s)

		public Camera(float fov, float aspectRatio, float nearPlane, float farPlane, bool zoomComponentEnabled)
		{
			_zoomComponentEnabled = zoomComponentEnabled;

			SetCameraPositionPhysicsDefault();

			SetProjections(fov, aspectRatio, nearPlane, farPlane);

			UpdateMatrices();
		}

		#endregion


		#region Public Properties

		public bool ZoomComponentEnabled
		{
			get
			{
				return _zoomComponentEnabled;
			}
			set
			{
				_zoomComponentEnabled = value;
			}
		}

		public CameraStyle CameraStyle
		{
			get
			{
				return _cameraStyle;
			}
			set
			{
				_cameraStyle = value;
			}
		}

		public Vector3 Up
		{
			get
			{
				return _up;
			}
			set
			{
				_up = value;
			}
		}

		public Vector3 LookAt
		{
			get { return _lookAt; }
		}

		/// <summary>
		/// Always the +Z unit vector, whatever the look-at point; from the base Z of -100 this
		/// points toward the Z = 0 plane.
		/// </summary>
		public Vector3 Forward
		{
			get { return Vector3.Backward; }
		}

		public BoundingFrustum BoundingFrustrum
		{
			get { return _boundingFrustrum; }
		}

		public Vector3 Position
		{
			get { return _position; }
		}

		public Matrix View
		{
			get { return _view; }
		}

		/// <summary>
		/// EntireViewport gets the full-screen projection; the top and bottom viewports, and any
		/// other value, get the split-screen one.
		/// </summary>
		public Matrix Projection
		{
			get
			{
				switch (_renderCameraMode)
				{
					case CameraManagerRenderMode.EntireViewport:
						return _projection;

					default:
					case CameraManagerRenderMode.TopViewport:
					case CameraManagerRenderMode.BottomViewport:
						return _projectionSplitScreen;
				}
			}
		}

		private Vector3 DesiredLookAt
		{
			get { return _desiredLookAt; }
		}
		private Vector3 DesiredPosition
		{
			get { return _desiredPosition; }
		}

		#endregion




		/// <summary>
		/// Uses the Projection property, so the frustum matches the render mode at the time of the
		/// call; changing RenderCameraMode has no effect on it until UpdateMatrices runs again.
		/// </summary>
		private void CalculateBoundingFrustrum()
		{
			_boundingFrustrum = new BoundingFrustum(_view * Projection);
		}

		#region Update Methods

		/// <summary>
		/// Sets projections.
		/// </summary>
		/// <param name="fieldOfView">The field of view.</param>
		/// <param name="aspectRatio">The aspect ratio.</param>
		/// <param name="nearPlane">The near plane.</param>
		/// <param name="farPlane">The far plane.</param>
		public void SetProjections(float fieldOfView, float aspectRatio, float nearPlane, float farPlane)
		{
			_fieldOfView = fieldOfView;

			_projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane);
			// Top and bottom viewports keep the full width at half the height, so their aspect
			// ratio is doubled: 16/9 becomes 32/9.
			_projectionSplitScreen = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio * 2, nearPlane, farPlane);
		}

		/// <summary>
		/// Sets the default Position physics.
		/// </summary>
		public void SetCameraPositionPhysicsDefault()
		{
			_positionStiffness = 5;
			_positionDamping = 1;
			_positionMass = 1;
		}
		/// <summary>
		/// Sets Position physics
		/// </summary>
		/// <param name="stiffness">The stiffness.</param>
		/// <param name="damping">The damping.</param>
		/// <param name="mass">The mass.</param>
		public void SetCameraPositionPhysics(float stiffness, float damping, float mass)
		{
			_positionStiffness = stiffness;
			_positionDamping = damping;
			_positionMass = mass;
		}


		/// <summary>
		/// Moves this Camera straight to the given position without zoom, looking at it.
		/// </summary>
		/// <param name="position">The position to look at.</param>
		public void SetView(Vector3 position)
		{
			_desiredLookAt = position;
			_lookAt = _desiredLookAt;
			_lookAtVelocity = Vector3.Zero;

			_zoomOut = 0f;
			_desiredZoomOut = 0;
			_zoomVelocity = 0;


			_desiredPosition = new Vector3(position.X, position.Y, DefaultPositionZ);
			_position = _desiredPosition;
			_positionVelocity = Vector3.Zero;
		}
		/// <summary>
		/// Same as SetView, without physics.
		/// </summary>
		/// <param name="position">The camera position.</param>
		/// <param name="lookAt">The point to look at.</param>
		public void SetView(Vector3 position, Vector3 lookAt)
		{
			SetView(position, lookAt, false);
		}
		/// <summary>
		/// Same as SetView, with the given zoom as target.
		/// </summary>
		/// <param name="position">The camera position.</param>
		/// <param name="lookAt">The point to look at.</param>
		/// <param name="zoomOut">The zoom out distance.</param>
		public void SetView(Vector3 position, Vector3 lookAt, float zoomOut)
		{
			_desiredLookAt = lookAt;
			_desiredZoomOut = zoomOut;

			_desiredPosition = position;
		}

		/// <summary>
		/// Same as SetView.
		/// </summary>
		/// <param name="position">The camera position.</param>
		/// <param name="lookAt">The point to look at.</param>
		/// <param name="usePhysics">Whether to move there through the spring physics.</param>
		public void SetView(Vector3 position, Vector3 lookAt, bool usePhysics)
		{
			if (usePhysics)
			{
				_desiredLookAt = lookAt;

				_desiredZoomOut = 0;

				_desiredPosition = position;
			}
			else
			{
				_desiredLookAt = lookAt;
				_lookAt = _desiredLookAt;
				_lookAtVelocity = Vector3.Zero;

				_desiredZoomOut = 0;
				_zoomOut = _desiredZoomOut;
				_zoomVelocity = 0;

				_desiredPosition = position;
				_position = _desiredPosition;
				_positionVelocity = Vector3.Zero;
			}
		}
		
		/// <summary>
		/// Centres on the players and zooms out far enough to keep them on screen.
		/// </summary>
		/// <param name="centerOfPlayers">The center of the players.</param>
		/// <param name="boundingRadiusOfPlayers">The bounding radius of the players.</param>
		/// <param name="targetPosition">The target position.</param>
		public void SetView(Vector3 centerOfPlayers, float? boundingRadiusOfPlayers, Vector3 targetPosition)
		{
			float boundingRadius = 0;
			if (boundingRadiusOfPlayers != null) { boundingRadius = (float)boundingRadiusOfPlayers; }

			Vector3 axisPosition = Vector3.Zero;
			if (targetPosition != centerOfPlayers)
			{
				axisPosition = targetPosition - centerOfPlayers;

				axisPosition.Z = 0;
				float seperation = axisPosition.Length();

				// A distant target widens the framing radius to one fifteenth of the planar
				// separation, e.g. a separation of 300 gives a radius of at least 20.
				boundingRadius = Math.Max(boundingRadius, seperation / 15);

				float length = Math.Min(seperation, 15);
				axisPosition = MathHelperExtended.NormalizeZeroSafe(axisPosition) * length;
			}


			axisPosition = Vector3.Zero;


			_desiredLookAt = centerOfPlayers + axisPosition;


			// Zoom target is the distance at which the radius fills the view, clamped to 0 through
			// MaxZoomOut, e.g. radius 20 with a 45-degree field of view gives 20 / sin(22.5°) ≈
			// 52.3.
			_desiredZoomOut = MathHelper.Clamp(DistanceToFillScreen(boundingRadius), 0, Constants.MaxZoomOut);


			// Desired position sits over the players' centre; while zoom is enabled, Update
			// replaces its Z from the current zoom.
			_desiredPosition = new Vector3(centerOfPlayers.X, centerOfPlayers.Y, DefaultPositionZ);
		}

		/// <summary>
		/// Treats the separation as a diameter, so a 40-unit gap becomes a radius of 20.
		/// </summary>
		private float DistanceToFillScreen(Vector3 seperation)
		{
			float radius = seperation.Length() / 2;

			return DistanceToFillScreen(radius);
		}

		private float DistanceToFillScreen(float radius)
		{
			float halfFov = _fieldOfView / 2;

			return DistanceToFillScreen(radius, halfFov);
		}
		/// <summary>
		/// Distance from which a sphere of this radius just touches the edges of the view cone; a
		/// zero field of view makes the sine zero and the result infinite, which the clamp in
		/// SetView caps at MaxZoomOut.
		/// </summary>
		private static float DistanceToFillScreen(float radius, float halfFov)
		{
			return radius / (float)Math.Sin(halfFov);
		}


		#endregion

		#region Various Update methods


		/// <summary>
		/// Advances the zoom, lookAt and position springs and updates the matrices.
		/// </summary>
		/// <param name="gameTime"></param>
		public void Update(GameTime gameTime)
		{
			UpdateZoomPhysicsSpring(gameTime);
			UpdateLookAtPhysicsSpring(gameTime);
			UpdatePositionPhysicsSpring(gameTime);

			UpdateMatrices();
		}

		private void UpdateZoomPhysicsNone(GameTime gameTime)
		{
			_zoomOut = _desiredZoomOut;
			_zoomVelocity = 0;
		}
		private void UpdateLookAtPhysicsNone(GameTime gameTime)
		{
			_lookAt = _desiredLookAt;
			_lookAtVelocity = Vector3.Zero;
		}
		private void UpdatePositionPhysicsNone(GameTime gameTime)
		{
			float nextZ = DefaultPositionZ - _zoomOut;

			_desiredPosition.Z = nextZ;
			_position = _desiredPosition;
			_positionVelocity = Vector3.Zero;
		}

		/// <summary>
		/// The velocity is updated first and then the value is advanced by that new velocity, e.g.
		/// a velocity of 10 over a 0.016-second frame moves the zoom by 0.16.
		/// </summary>
		private void UpdateZoomPhysicsSpring(GameTime gameTime)
		{
			_zoomVelocity = MathHelperExtended.ApplySpringPhysicsToVelocity(gameTime, _zoomVelocity, _zoomOut, _desiredZoomOut, _zoomStiffness, _zoomDamping, _zoomMass);
			_zoomOut = _zoomOut + _zoomVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
		}
		private void UpdateLookAtPhysicsSpring(GameTime gameTime)
		{
			_lookAtVelocity = MathHelperExtended.ApplySpringPhysicsToVelocity(gameTime, _lookAtVelocity, _lookAt, _desiredLookAt, _lookAtStiffness, _lookAtDamping, _lookAtMass);
			_lookAt = _lookAt + _lookAtVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
		}
		private void UpdatePositionPhysicsSpring(GameTime gameTime)
		{
			// Recomputes the desired Z every frame from the current zoom, e.g. a zoom of 40 gives
			// -140, so the position spring trails the zoom spring.
			if (_zoomComponentEnabled)
			{
				_desiredPosition.Z = DefaultPositionZ - _zoomOut;
			}
			_positionVelocity = MathHelperExtended.ApplySpringPhysicsToVelocity(gameTime, _positionVelocity, _position, _desiredPosition, _positionStiffness, _positionDamping, _positionMass);
			_position = _position + _positionVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
		}
		
		
		#endregion


		#region Matrix update methods



		/// <summary>
		/// The view is built from the current position, look-at and up vectors; the frustum is
		/// computed after it because it reads _view. Call this after changing Up or
		/// RenderCameraMode to bring both up to date.
		/// </summary>
		public void UpdateMatrices()
		{
			_view = Matrix.CreateLookAt(_position, _lookAt, _up);

			CalculateBoundingFrustrum();
		}

		#endregion
	}

}
