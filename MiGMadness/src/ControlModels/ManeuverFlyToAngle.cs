/*
 * Steers one aircraft toward a target heading as a small state machine that advances one step per
 * Update. The constructor calls Begin, which enters LeadIn. LeadIn turns at throttle 0 until the
 * heading is within 0.25 of the target and then switches to Perform. Perform turns at throttle 1
 * until the duration elapses, or, with a non-positive duration, until the heading matches. It then
 * passes through LeadOut to End, which returns the phase to None. Each turning step takes the next
 * angle from the aircraft's control model and rebuilds Rotation from it, leaving Angle, Rotation
 * and Throttle for other code to read.
 */
using System;
using Microsoft.Xna.Framework;
using MiGMadness.Common;

namespace MiGMadness.ControlModels
{
	class ManeuverFlyToAngle:IManeuver
	{
		AircraftInGame _aircraft = null;
		float _angle = 180;
		float _targetAngle=180;
		AircraftManeuverPhase _aircraftManeuverPhase = AircraftManeuverPhase.None;
		Vector3 _rotation;
		/// <summary>
		/// Null until the first turning step sets it; End sets it to 0.
		/// </summary>
		Nullable<float> _throttle = null;
		float _turnToAngle = 180;
		float _timeInManeuver = 0;
		float _duration = 1;

		public ManeuverFlyToAngle(
			AircraftInGame aircraft,
			float angle,
			Vector3 rotation,
			float targetAngle,
			float duration
			)
		{
			_aircraft = aircraft;
			_targetAngle = targetAngle;
			_turnToAngle = targetAngle;
			_angle = angle;
			_rotation = rotation;
			_duration = duration;
			Begin();
		}

		public float TurnToAngle
		{
			get{ return _turnToAngle; }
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
		public Nullable<float> Throttle
		{
			get {return _throttle;}
			set {_throttle = value;}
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
			float rotationZ = _rotation.Z;
			float rotationY = _rotation.Y;
			float rotationX = _rotation.X;
			switch (_aircraftManeuverPhase)
			{
				case AircraftManeuverPhase.None:
					break;
				case AircraftManeuverPhase.LeadIn:
					// Turn to the direction we are about to perform the maneuver in.
					if (MathHelperExtended.EqualFuzzy(_angle, _targetAngle, 0.25f))
					{
						Perform();
					}
					else
					{
						// The control model's result replaces _angle, so the next frame's fuzzy
						// comparison sees the progress made this frame.
						_angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle(
							_aircraft.AircraftCharacteristics.ModifierRotation,
							gameTime,
							_angle, 
							_turnToAngle);
						// Heading in degrees maps to radians via (540 - angle) % 360: angle 90
						// gives 90°, angle 270 gives 270°, and angle 0 gives 180°. X and Z get the
						// same value, and Y is zeroed.
						rotationZ = MathHelper.ToRadians((540f - _angle) % 360f);
						rotationX = MathHelper.ToRadians((540f - _angle) % 360f);
						rotationY = 0;
						_rotation.Y = rotationY;
						_rotation.X = rotationX;
						_rotation.Z = rotationZ;
						// The aircraft is held at zero throttle while it lines up on the target
						// heading.
						_throttle = 0;
					}
					break;
				case AircraftManeuverPhase.Perform:
				// Abort shares Perform's handling, so an aborted maneuver keeps turning and still
				// ends through the same timer or angle test.
				case AircraftManeuverPhase.Abort:
					_timeInManeuver += (float)gameTime.ElapsedGameTime.TotalSeconds;
					// With a positive duration only time ends the phase, for example duration 2 at
					// 60 frames per second ends after about 120 frames; otherwise only reaching
					// the target within 0.25 does.
					if ((_duration > 0 && _timeInManeuver >= _duration)
						||
						(_duration <= 0 && MathHelperExtended.EqualFuzzy(_angle, _targetAngle, 0.25f))
						)
					{
						LeadOut();
					}
					else
					{
						_angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle(
							_aircraft.AircraftCharacteristics.ModifierRotation,
							gameTime,
							_angle,
							_turnToAngle);
						rotationZ = MathHelper.ToRadians((540f - _angle) % 360f);
						rotationX = MathHelper.ToRadians((540f - _angle) % 360f);
						rotationY = 0;
						_rotation.Y = rotationY;
						_rotation.X = rotationX;
						_rotation.Z = rotationZ;
						_throttle = 1;
					}
					break;
				// LeadOut lasts exactly one Update before End resets the phase, target and
				// throttle.
				case AircraftManeuverPhase.LeadOut:
					End();
					break;
			}
		}
		public virtual void Begin()
		{
			_timeInManeuver = 0;
			LeadIn();
		}
		public virtual void LeadIn()
		{
			_turnToAngle = _targetAngle;
			_aircraftManeuverPhase = AircraftManeuverPhase.LeadIn;
		}
		public virtual void Perform()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.Perform;
			// Restarting the timer measures the duration from the start of Perform, not from
			// Begin, so LeadIn time does not count against it.
			_timeInManeuver = 0;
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
			// The turn target is pinned to the heading actually reached, so TurnToAngle and Angle
			// agree after the maneuver.
			_turnToAngle = _angle;
			_throttle = 0;
		}

	}
}
