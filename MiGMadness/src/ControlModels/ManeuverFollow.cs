/*
 * A manoeuvre that steers an aircraft toward another entity in the X–Y plane at full throttle
 * until it comes within Constants.MaxCoopSeperation, then ends with throttle 0. The first Update
 * after construction moves from lead-in to perform. Each later Update in the perform phase turns
 * the direction angle through the aircraft's control model. Once lead-out is set, End closes the
 * manoeuvre on the following Update.
 */
using Microsoft.Xna.Framework;
using MiGMadness.Common;

namespace MiGMadness.ControlModels
{
	public class ManeuverFollow : IManeuver
	{
		private AircraftInGame _aircraft;
		private AircraftManeuverPhase _aircraftManeuverPhase;
		private float _angle = 180;
		private Vector3 _rotation;
		private float? _throttle = null;

		private float _turnToAngle = 180;
		private IEntity _followEntity;

		public ManeuverFollow (AircraftInGame aircraft, float angle, Vector3 rotation, IEntity followEntity)
		{
			_aircraft = aircraft;
			_angle = angle;
			_rotation = rotation;
			_followEntity = followEntity;
		
		Begin ();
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

			switch (_aircraftManeuverPhase) {
				case AircraftManeuverPhase.LeadIn:
					Perform();
					break;


				case AircraftManeuverPhase.Perform:
				case AircraftManeuverPhase.Abort:
					// The range uses the full 3D offset, while the target heading uses only its X
					// and Y parts.
					Vector3 offset = _followEntity.WorldPosition - _aircraft.Position;

					float range = offset.Length();
					Vector2 offset2D = new Vector2 (offset.X, offset.Y);
					_turnToAngle = MathHelperExtended.DegreesFromVector(offset2D);
					if (range < Constants.MaxCoopSeperation ) {
						LeadOut();
						// Breaking here skips the throttle assignment, so on this frame the
						// throttle keeps its previous value.
						break;
					} else {
						_angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle (_aircraft.AircraftCharacteristics.ModifierRotation, gameTime, _angle, _turnToAngle);
						// The same mapping as the evade manoeuvre: angle 180 gives 0 rad and 90
						// gives π/2; tilt copies heading.
						heading = MathHelper.ToRadians ((540 - _angle) % 360);
						tilt = MathHelper.ToRadians ((540 - _angle) % 360);
						pitch = 0;

						_rotation.Y = pitch;
						_rotation.X = tilt;
						_rotation.Z = heading;
					}
					_throttle = 1.0f;
					break;


				case AircraftManeuverPhase.LeadOut:
					End ();
					break;
			}
		}

		public virtual void Begin()
		{
			LeadIn ();
		}

		public virtual void LeadIn()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.LeadIn;
		}

		public virtual void Perform()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.Perform;
		}

		public virtual void LeadOut()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.LeadOut;
		}

		public virtual void Abort()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.Abort;
		}

		public virtual void End()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.None;
			_turnToAngle = _angle;
			// The manoeuvre ends with a throttle of 0 rather than null.
			_throttle = 0;
		}
	}
}
