/*
 * A scripted evade manoeuvre that drives an aircraft's rotation through three phases, and Update
 * must run every frame to advance whichever phase is current. Construction starts the lead-in, in
 * which the aircraft turns through its control model until its direction angle reaches 0. Perform
 * then adds four fixed rotation steps spread over a set duration. When those finish it records the
 * lead-out rotations and sets Angle to 180. The next Update calls End, which sets the phase to
 * None and TurnToAngle to Angle.
 */
using Microsoft.Xna.Framework;
using MiGMadness.Common;

namespace MiGMadness.ControlModels
{
	public class ManeuverEvadeLeft : IManeuver
	{
		private AircraftInGame _aircraft;
		private AircraftManeuverPhase _aircraftManeuverPhase;
		/// <summary>
		/// Direction angle in degrees; the lead-in turns it toward 0, and the end of Perform sets
		/// it to 180.
		/// </summary>
		private float _angle = 180;
		/// <summary>
		/// Fraction of the perform time that has elapsed, from 0 to 1.
		/// </summary>
		private float _performPosition;
		private Vector3 _rotation;
		private float? _throttle = null;

		private float _performDurationSeconds = 4.0f;
		private float _performLeadOutSeconds = 0.5f;
		private float _turnToAngle = 180;
		private Vector3 _leadOutStartRotation;
		private Vector3 _leadOutTargetRotation;

		/// <summary>
		/// Each phase vector is the total rotation in radians (X tilt, Y pitch, Z heading) added
		/// over that phase. The four duration fractions sum to 1, so the phases end at 20%, 50%,
		/// 80% and 100%. Together the four add 180° to X and Z and nothing to Y.
		/// </summary>
		private Vector3 _performRotationPhase1
			 = new Vector3 (
				  MathHelper.ToRadians (-90),
				  MathHelper.ToRadians (0),
				  MathHelper.ToRadians (0)
			);

		private float _performRotationPhase1DurationPercent = 0.20f;
		private Vector3 _performRotationPhase2
			 = new Vector3 (
				  MathHelper.ToRadians (90),
				  MathHelper.ToRadians (-45),
				  MathHelper.ToRadians (90)
			);

		private float _performRotationPhase2DurationPercent = 0.30f;

		private Vector3 _performRotationPhase3
			 = new Vector3 (
				  MathHelper.ToRadians (90),
				  MathHelper.ToRadians (45),
				  MathHelper.ToRadians (90)
			);

		private float _performRotationPhase3DurationPercent = 0.30f;
		private Vector3 _performRotationPhase4
			 = new Vector3 (
				  MathHelper.ToRadians (90),
				  MathHelper.ToRadians (0),
				  MathHelper.ToRadians (0)
			);

		private float _performRotationPhase4DurationPercent = 0.20f;

		public ManeuverEvadeLeft (AircraftInGame aircraft, float angle, Vector3 rotation)
		{
			_aircraft = aircraft;
			_angle = angle;
			_rotation = rotation;
			Begin ();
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

		public void Update (GameTime gameTime)
		{
			float heading = _rotation.Z;
			float pitch = _rotation.Y;
			float tilt = _rotation.X;
			float perform_position_factor = 0;

			switch (_aircraftManeuverPhase) {
				case AircraftManeuverPhase.LeadIn:
					_turnToAngle = 0;
					if (_angle == 0) {
						Perform ();
					} else {
						_angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle (_aircraft.AircraftCharacteristics.ModifierRotation, gameTime, _angle, _turnToAngle);
						// (540 - angle) % 360 maps angle 180 to 0 rad, 90 to π/2 and 0 to π; tilt
						// takes the same value as heading.
						heading = MathHelper.ToRadians ((540 - _angle) % 360);
						tilt = MathHelper.ToRadians ((540 - _angle) % 360);
						pitch = 0;

						_rotation.Y = pitch;
						_rotation.X = tilt;
						_rotation.Z = heading;
					}
					break;

				case AircraftManeuverPhase.Perform:
				case AircraftManeuverPhase.Abort:
					float performDuration = _performDurationSeconds;
					// A rotation modifier above 1 shortens the manoeuvre: 4 s with modifier 2
					// takes 2 s, while modifiers of 1 or less leave the duration unchanged.
					if (_aircraft.AircraftCharacteristics.ModifierRotation > 1) {
						performDuration /= _aircraft.AircraftCharacteristics.ModifierRotation;
					}
					// Each frame adds its share of the whole, so a 0.02 s frame over 4 s adds
					// 0.005.
					perform_position_factor = (float)gameTime.ElapsedGameTime.TotalSeconds
						 / performDuration;
					_performPosition += perform_position_factor;
					_turnToAngle = 0;
					// Each rotation step is divided by its phase fraction, so over a whole phase
					// the added rotation totals that phase's vector. Abort runs this same branch,
					// so the manoeuvre keeps going.
					if (_performPosition >= 1.0f) {
						_performPosition = 0;
						_leadOutStartRotation = _rotation;
						_angle = 180;
						heading = MathHelper.ToRadians ((540 - _angle) % 360);
						tilt = MathHelper.ToRadians ((540 - _angle) % 360);
						pitch = 0;
						_leadOutTargetRotation = new Vector3 (tilt, pitch, heading);

						// Raising a target component by 2π when it lies more than π below the
						// current one brings their difference above -π.
						if (_leadOutTargetRotation.X - _rotation.X < -MathHelper.Pi) {
							_leadOutTargetRotation.X += MathHelper.TwoPi;
						}
						if (_leadOutTargetRotation.Y - _rotation.Y < -MathHelper.Pi) {
							_leadOutTargetRotation.Y += MathHelper.TwoPi;
						}
						if (_leadOutTargetRotation.Z - _rotation.Z < -MathHelper.Pi) {
							_leadOutTargetRotation.Z += MathHelper.TwoPi;
						}

						LeadOut ();
					} else if (_performPosition <= _performRotationPhase1DurationPercent) {
						// phase 1
						_rotation += _performRotationPhase1 * perform_position_factor
							 / _performRotationPhase1DurationPercent;
					} else if (_performPosition <= _performRotationPhase1DurationPercent
						 + _performRotationPhase2DurationPercent) {
						// phase 2
						_rotation += _performRotationPhase2 * perform_position_factor
							 / _performRotationPhase2DurationPercent;
					} else if (_performPosition <= _performRotationPhase1DurationPercent
						 + _performRotationPhase2DurationPercent
						 + _performRotationPhase3DurationPercent) {
						// phase 3
						_rotation += _performRotationPhase3 * perform_position_factor
							 / _performRotationPhase3DurationPercent;
					} else {
						// phase 4
						_rotation += _performRotationPhase4 * perform_position_factor
							 / _performRotationPhase4DurationPercent;
					}
					_rotation = MathHelperExtended.FixRotationVector3 (_rotation);
					break;

				case AircraftManeuverPhase.LeadOut:
					// The lead-out finishes at once: End copies Angle, now 180, into TurnToAngle.
					_turnToAngle = 180;
					_angle = 180;
					End ();
					break;
			}
		}

		public virtual void Begin ()
		{
			_performPosition = 0;
			LeadIn ();
		}

		public virtual void LeadIn ()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.LeadIn;
		}

		public virtual void Perform ()
		{
			_performPosition = 0;
			_aircraftManeuverPhase = AircraftManeuverPhase.Perform;
		}

		public virtual void LeadOut ()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.LeadOut;
		}

		public virtual void Abort ()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.Abort;
		}

		public virtual void End ()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.None;
			_turnToAngle = Angle;
		}
	}
}
