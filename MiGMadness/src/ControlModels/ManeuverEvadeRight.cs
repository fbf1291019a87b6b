/*
 * Flies an evade maneuver by stepping a small phase machine that rewrites the aircraft's heading
 * and rotation vector. The constructor calls Begin, which enters LeadIn. Each Update acts on the
 * current phase. LeadIn steers _angle toward 180 through the control model until it lands exactly
 * on 180, then switches to Perform. Perform and Abort share one path: it advances a 0..1 position
 * and adds rotation in four timed slices, and once the position reaches 1 it switches to LeadOut.
 * The next update in LeadOut sets the heading to 0 and calls End, which leaves the phase at None.
 */
using Microsoft.Xna.Framework;
using MiGMadness.Common;

namespace MiGMadness.ControlModels
{
	public class ManeuverEvadeRight : IManeuver
	{
		private AircraftInGame _aircraft;
		private AircraftManeuverPhase _aircraftManeuverPhase;
		private Vector3 _leadOutStartRotation;
		private Vector3 _leadOutTargetRotation;
		/// <summary>
		/// Fraction of the Perform phase already done, from 0 to 1. Begin and Perform reset it, and
		/// so does reaching 1.
		/// </summary>
		private float _performPosition = 0f;
		/// <summary>
		/// Heading in degrees. LeadIn moves it toward _turnToAngle, and it is converted to X and Z
		/// rotation with (540 - angle) % 360.
		/// </summary>
		private float _angle = 180f;
		private Vector3 _rotation;
		private float? _throttle = null;

		// Perform phase duration stuff
		private float _performDurationSeconds = 4f;
		private float _performLeadOutSeconds = .5f;
		/// <summary>
		/// Each phase vector is the total X, Y and Z rotation in radians added over that phase's
		/// share of the duration. The shares are 0.2, 0.3, 0.3 and 0.2, which sum to 1, so a full
		/// Perform adds -180° on X, 0° on Y and 180° on Z.
		/// </summary>
		private Vector3 _performRotationPhase1 = new Vector3(MathHelper.ToRadians(-90), MathHelper.ToRadians(0), MathHelper.ToRadians(0));
		private float _performRotationPhase1DurationPercent = .2f;
		private Vector3 _performRotationPhase2 = new Vector3(MathHelper.ToRadians(-90), MathHelper.ToRadians(45), MathHelper.ToRadians(90));
		private float _performRotationPhase2DurationPercent = .3f;
		private Vector3 _performRotationPhase3 = new Vector3(MathHelper.ToRadians(-90), MathHelper.ToRadians(-45), MathHelper.ToRadians(90));
		private float _performRotationPhase3DurationPercent = .3f;
		private Vector3 _performRotationPhase4 = new Vector3(MathHelper.ToRadians(90), MathHelper.ToRadians(0), MathHelper.ToRadians(0));
		private float _performRotationPhase4DurationPercent = .2f;
		/// <summary>
		/// Target heading used by LeadIn. It is set to 180 in LeadIn, to 0 in Perform and LeadOut,
		/// and to Angle in End.
		/// </summary>
		private float _turnToAngle = 180f;


		/// <summary>
		/// Begin runs here, so a new maneuver is already in LeadIn with its position cleared.
		/// </summary>
		public ManeuverEvadeRight(AircraftInGame aircraft, float angle, Vector3 rotation)
		{
			_aircraft = aircraft;
			_angle = angle;
			_rotation = rotation;
			Begin();
		}

		public float PerformDurationSeconds
		{
			get { return _performDurationSeconds; }
			set { _performDurationSeconds = value; }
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

		public Vector3 Rotation
		{
			get { return _rotation; }
			set { _rotation = value; }
		}

		public float? Throttle
		{
			get { return _throttle; }
			set { _throttle = value; }
		}

		public AircraftManeuverPhase Phase
		{
			get { return _aircraftManeuverPhase; }
			set { _aircraftManeuverPhase = value; }
		}

		public AircraftInGame Aircraft
		{
			get { return _aircraft; }
			set { _aircraft = value; }
		}

		public void Update(GameTime gameTime)
		{
			float elapsedTotalSeconds;
			// The locals start from the current rotation but are written back only in the LeadIn
			// case.
			float zRotation = _rotation.Z;
			float yRotation = _rotation.Y;
			float xRotation = _rotation.X;
			switch (_aircraftManeuverPhase)
			{
				case AircraftManeuverPhase.LeadIn:
					//NOTE - rotation Z is for turning LEFT/RIGHT
					//NOTE - rotation X is for turning UP/DOWN
					//NOTE - rotation Y is for spinning Left/Right

					_turnToAngle = 180;
					// This is an exact float comparison, so Perform starts only once
					// TryDirectionAngle returns exactly 180. The break skips steering for that
					// frame.
					if (_angle == 180)
					{
						Perform();
						break;
					}
					_angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle(_aircraft.AircraftCharacteristics.ModifierRotation, gameTime, _angle, _turnToAngle);
					// Worked example: an angle of 90 gives (540 - 90) % 360 = 90°, and 180 gives
					// 0°. X gets the same value and Y is zeroed.
					zRotation = MathHelper.ToRadians((540 - _angle) % 360);
					xRotation = MathHelper.ToRadians((540 - _angle) % 360);
					yRotation = 0;
					_rotation.Y = yRotation;
					_rotation.X = xRotation;
					_rotation.Z = zRotation;
					break;

				case AircraftManeuverPhase.Perform:
				case AircraftManeuverPhase.Abort:
					//NOTE - rotation Z is for turning LEFT/RIGHT
					//NOTE - rotation X is for turning UP/DOWN
					//NOTE - rotation Y is for spinning Left/Right

					float performDurationSeconds = _performDurationSeconds;
					// Only modifiers above 1 shorten the phase, so 4 s with a modifier of 2
					// becomes 2 s. Smaller modifiers keep the base time.
					if (_aircraft.AircraftCharacteristics.ModifierRotation > 1)
					{
						performDurationSeconds /= _aircraft.AircraftCharacteristics.ModifierRotation;
					}
					// This is the share of the whole phase that passes this frame. For example,
					// 1/60 s over 4 s adds about 0.0042.
					elapsedTotalSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds / performDurationSeconds;

					_performPosition += elapsedTotalSeconds;
					_turnToAngle = 0f;

					// On completion the lead-out target uses heading 0, so (540 - 0) % 360 = 180°
					// gives π on X and Z and 0 on Y.
					if (_performPosition >= 1)
					{
						_performPosition = 0;

						// Start the lead out
						_leadOutStartRotation = _rotation;

						_angle = 0;
						zRotation = MathHelper.ToRadians((540 - _angle) % 360);
						xRotation = MathHelper.ToRadians((540 - _angle) % 360);
						yRotation = 0;
						_leadOutTargetRotation = new Vector3(xRotation, yRotation, zRotation);
						// A target component more than π above the current one is lowered by 2π,
						// so the move toward it goes the short way round.
						if ((_leadOutTargetRotation.X - _rotation.X) > MathHelper.Pi)
						{
							_leadOutTargetRotation.X -= 2 * MathHelper.Pi;
						}
						if ((_leadOutTargetRotation.Y - _rotation.Y) > MathHelper.Pi)
						{
							_leadOutTargetRotation.Y -= 2 * MathHelper.Pi;
						}
						if ((_leadOutTargetRotation.Z - _rotation.Z) > MathHelper.Pi)
						{
							_leadOutTargetRotation.Z -= 2 * MathHelper.Pi;
						}

						LeadOut();
					}
					else
					{
						// The slices split at positions 0.2, 0.5 and 0.8. Each step scales the
						// phase vector by elapsed/share, so a slice adds its whole vector over its
						// share. For example, a 0.0042 step in phase 2 adds 0.0042/0.3 ≈ 1.4% of
						// that vector.
						if (_performPosition <= _performRotationPhase1DurationPercent)
						{
							// In the first percentage of duration, rotate like this
							_rotation += _performRotationPhase1 * elapsedTotalSeconds / _performRotationPhase1DurationPercent;
						}
						else if (_performPosition <= _performRotationPhase1DurationPercent + _performRotationPhase2DurationPercent)
						{
							// In the second percentage of duration, rotate like this
							_rotation += _performRotationPhase2 * elapsedTotalSeconds / _performRotationPhase2DurationPercent;
						}
						else if (_performPosition <= _performRotationPhase1DurationPercent + _performRotationPhase2DurationPercent + _performRotationPhase3DurationPercent)
						{
							// In the third percentage of duration, rotate like this
							_rotation += _performRotationPhase3 * elapsedTotalSeconds / _performRotationPhase3DurationPercent;
						}
						else
						{
							// In the last phase of duration, rotate like this
							_rotation += _performRotationPhase4 * elapsedTotalSeconds / _performRotationPhase4DurationPercent;
						}
					}

					// This runs on every Perform or Abort frame, including the one that switches
					// to LeadOut.
					_rotation = MathHelperExtended.FixRotationVector3(_rotation);
					break;
				// LeadOut lasts a single update: the heading goes to 0 and End runs at once.
				case AircraftManeuverPhase.LeadOut:
					_turnToAngle = 0f;
					_angle = 0;
					End();
					break;
			}
		}

		public virtual void Begin()
		{
			_performPosition = 0;
			LeadIn();
		}

		public virtual void LeadIn()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.LeadIn;
		}

		/// <summary>
		/// The position is reset so Perform always starts in the first slice.
		/// </summary>
		public virtual void Perform()
		{
			_performPosition = 0;
			_aircraftManeuverPhase = AircraftManeuverPhase.Perform;
		}

		public virtual void LeadOut()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.LeadOut;
		}

		/// <summary>
		/// Update handles Abort exactly like Perform, so the rotation program keeps running through
		/// to LeadOut.
		/// </summary>
		public virtual void Abort()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.Abort;
		}

		/// <summary>
		/// Update has no case for None, so later updates do nothing. When reached from LeadOut,
		/// Angle is 0 by this point.
		/// </summary>
		public virtual void End()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.None;

			// Reset the "turn to angle" so they don't do what it was doing before the evade.
			_turnToAngle = Angle;
		}
	}
}
