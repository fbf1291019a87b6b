/*
 * Animates an aircraft model shown in the menu backdrop. Each Update decays a pulse value toward
 * zero and blends a target scale between a resting size and a pulse size. A spring model then
 * moves the actual scale toward that target. The yaw either spins continuously or turns toward
 * TurnToAngle when LockOnTurnToAngle is set. The yaw and the RollDegrees roll are turned into an
 * orientation matrix, velocity is derived from Speed along that orientation, and the base Aircraft
 * update runs last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.Common;
using MiGMadness.SceneGraph;

namespace MiGMadness
{
    /// <summary>
    /// Aircraft displayed and rotated in the menu backdrop
    /// </summary>
    public class AircraftInMenu : Aircraft
    {
        #region constants

        private const float MENU_ITEM_LEFT = 422f;
        private const float MENU_ITEM_SPACING = 128f;
        private const float MENU_ITEM_TOP_PERCENT = 0.5f;

        #endregion

        #region configurables

        /// <summary>
        /// Multiplier to base movement speed.  Used to speed up / slow down entity animations
        /// </summary>
        private float _speed;

        private bool _lockOnTurnToAngle;

        private float _angle = 180f;

        #endregion

        #region properties

        public float RollDegrees
        {
            get { return _rollDegrees; }
            set { _rollDegrees = value; }
        }

        /// <summary>
        /// Setting Pulse to 1 or more snaps the current scale straight to the pulse scale, so the
        /// spring starts enlarged and eases back as Update decays the pulse; smaller values leave
        /// the current scale alone.
        /// </summary>
        public float Pulse
        {
            get { return _pulse; }
            set
            {
                _pulse = value;
                if (_pulse >= 1f)
                {
                    _currentScale = _pulseScale;
                }
            }
        }

        public float RestingScale
        {
            get { return _restingScale; }
            set { _restingScale = value; }
        }

        public float PulseScale
        {
            get { return _pulseScale; }
            set { _pulseScale = value; }
        }
        
        private float _restingScale = 1.75f;
        private float _pulseScale = 1.8f;

        /// <summary>
        /// Starts equal to the default resting scale, so the spring has no gap to close on the
        /// first frame.
        /// </summary>
        private float _currentScale = 1.75f; //current scale.  should eventually seek desired scale
        private float _desiredScale;
        private float _scaleVelocity = 0f;
        /// <summary>
        /// Stiffness, damping and mass are passed to the spring helper on every Update; the
        /// velocity it returns is integrated into _currentScale.
        /// </summary>
        private float _scaleStiffness = 200f;
        private float _scaleDamping = 25f;
        private float _scaleMass = 300f;

        private float _rollDegrees;
        private float _pulse;

        #endregion

        private MenuEnvironment _selectedPlayMode = MenuEnvironment.Sunny;
        /// <summary>
        /// Matches the initial _angle of 180, so turning on LockOnTurnToAngle causes no turn until
        /// TurnToAngle changes.
        /// </summary>
        private float _turnToAngle = 180f;//left facing profile in backdrop
        
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="playerVehicle"></param>
        /// <param name="initialPosition"></param>
        public AircraftInMenu(PlayerVehicle playerVehicle, Vector3 initialPosition)
            : base(null, playerVehicle, initialPosition)
        {
            this.Stopped = true;
        }

        #region Properties

        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public bool LockOnTurnToAngle
        {
            get { return _lockOnTurnToAngle; }
            set { _lockOnTurnToAngle = value; }
        }

        public float TurnToAngle
        {
            get { return _turnToAngle; }
            set { _turnToAngle = value; }
        }

        public float Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public MenuEnvironment SelectedPlayMode
        {
            get { return _selectedPlayMode; }
            set { _selectedPlayMode = value; }
        }
        #endregion

        #region helpers

		/// <summary>
		/// Steps currentAngle toward desiredAngle by at most 180 degrees per second of elapsed
		/// time, taking the shorter way round. For example, at 60 fps turnRate is 3: from 350 to 10
		/// the difference is 360-350+10 = 20, which is under 180, so the angle rises to 353; from
		/// 10 to 350 the difference is 340, so it turns left by min(20, 3) to 7.
		/// </summary>
		private float TryDirectionAngle(GameTime gameTime, float currentAngle, float desiredAngle)
		{
			var angle = currentAngle;
			var turnRate = 180f*(float) gameTime.ElapsedGameTime.TotalSeconds;


			var direction = currentAngle.CompareTo(desiredAngle);

			if (direction != 0)
			{
				var difference = 0f;
				if (direction < 0)
				{
					difference = desiredAngle - angle;
				}
				else
				{
					difference = 360f - angle + desiredAngle;
				}
				difference %= 360;

				// Snaps to the target when the remaining rightward gap is smaller than one frame's
				// turn.
				if (difference < turnRate)
				{
					angle = desiredAngle;
				}
				else if (difference > 180f)
				{
					//left
					var leftDifference = 360f - difference;
					// The Min clamp stops a left turn from overshooting; for example, 10 toward 9
					// gives a left gap of 1, so the result is exactly 9.
					angle -= System.Math.Min(leftDifference, turnRate);
					if (angle < 0f)
					{
						angle += 360f;
					}
				}
				else
				{
					//right
					angle += System.Math.Min(difference, turnRate);
					if (angle > 360f)
					{
						angle -= 360f;
					}
				}
			}

			return angle;
		}

        #endregion

        #region SceneItem Overrides

        public override void Update(GameTime gameTime)
        {
            //animate onto screen
            if (_pulse > 0f)
            {
                // Decays the pulse at 2.5 per second, so a full pulse of 1 lasts 0.4 seconds.
                _pulse -= (float)gameTime.ElapsedGameTime.TotalSeconds * 2.5f;
                if (_pulse < 0f) { _pulse = 0f; }

                // SmoothStep eases the target scale between the two sizes by the pulse; a pulse of
                // 0.5 gives 1.775 with the default 1.75 and 1.8.
                _desiredScale = MathHelper.SmoothStep(_restingScale, _pulseScale, _pulse);
            }
            else
            {
                _desiredScale = _restingScale;
            }

            _scaleVelocity = MathHelperExtended.ApplySpringPhysicsToVelocity(gameTime, _scaleVelocity, _currentScale, _desiredScale, _scaleStiffness, _scaleDamping, _scaleMass);

            // Integrates the spring velocity over the frame to move the actual scale.
            _currentScale += _scaleVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            Scale = new Vector3(_currentScale, _currentScale, _currentScale);
            
            float rotationZ = MathHelper.ToRadians(0f); //opposing turn rate
            float rotationX = MathHelper.ToRadians(_rollDegrees); //bank rate

            if (_lockOnTurnToAngle)
            {
				_angle = TryDirectionAngle(gameTime, _angle, _turnToAngle);
            }
            else
            {
                // Free spin at 45 degrees per second, one full turn every 8 seconds; the modulo
                // keeps the angle below 360.
                _angle += 45f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                _angle = _angle % 360;
            }
            float rotationY = MathHelper.ToRadians(_angle);
            Rotation.Y = rotationY;

            Rotation.X = rotationX;
            Rotation.Z = rotationZ;
            // Rebuilt after all three rotation components are set, because the velocity below is
            // derived from this matrix.
            OrientationMatrix = CalcOrientationMatrix();

            if (_speed == 0)
            {
                Velocity = Vector3.Zero;
            }
            else
            {
                Velocity = CalcOrientedVelocity(OrientationMatrix, _speed);
            }

            // Runs last so the base update sees this frame's scale, rotation and velocity.
            base.Update(gameTime);
        }

        public override void Render()
        {
            // Set on every draw so the model is drawn opaque and depth-tested, whatever states
            // earlier drawing left on the shared device.
            MiGMadnessGame.Instance.GraphicsDevice.BlendState = BlendState.Opaque;
            MiGMadnessGame.Instance.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            base.Render();
        }

        /// <summary>
        /// Multiplies the item index by the spacing; index 2 gives 256.
        /// </summary>
        private float CalcMenuItemTopOffsetUnscaled(int itemIndex)
        {
            return (itemIndex) * MENU_ITEM_SPACING;
        }
        #endregion

        public override void LoadContent()
        {
            base.LoadContent();
        }
    }


}
