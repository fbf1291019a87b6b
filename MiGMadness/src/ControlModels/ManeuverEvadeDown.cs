/*
 * Drives a scripted evasive maneuver as a phase machine. Lead-in turns the direction angle to 90,
 * the Perform and Abort phases turn it to 270 with a fixed pitch, and lead-out pins it at 270 and
 * ends. Each Update asks the aircraft's control model to step the angle toward the current target,
 * then rebuilds Rotation from the result, with heading in X, pitch in Y and roll in Z. The
 * constructor calls Begin, so the maneuver starts in LeadIn.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.ControlModels
{
	public class ManeuverEvadeDown : IManeuver
	{
		AircraftInGame _aircraft;
		AircraftManeuverPhase _aircraftManeuverPhase;
		Vector3 _rotation;

		float _angle = 180;
		float? _throttle = null;

		float _turnToAngle = 180;

		#region Public Constructors
		public ManeuverEvadeDown(AircraftInGame aircraft, float angle, Vector3 rotation)
		{
			_aircraft = aircraft;
			_angle = angle;
			_rotation = rotation;
			this.Begin();
		}
		#endregion Public Constructors


		#region Public Properties
		public float TurnToAngle { get { return _turnToAngle; } set { _turnToAngle = value; } }

		public float Angle { get { return _angle; } set { _angle = value; } }

		public Vector3 Rotation { get { return _rotation; } set { _rotation = value; } }

		public float? Throttle { get { return _throttle; } set { _throttle = value; } }

		public AircraftManeuverPhase Phase { get { return _aircraftManeuverPhase; } set { _aircraftManeuverPhase = value; } }

		public AircraftInGame Aircraft { get { return _aircraft; } set { _aircraft = value; } }
		#endregion Public Properties


		#region Public Methods
		public void Update(GameTime gameTime)
		{
			float roll = _rotation.Z;
			float pitch = _rotation.Y;
			float heading = _rotation.X;

			switch (_aircraftManeuverPhase)
			{

				case (AircraftManeuverPhase.LeadIn):
					// Lead in
					_turnToAngle = 90;

					// The phase only advances once the angle equals 90 exactly, so it depends on
					// TryDirectionAngle landing on the target value; the switch to Perform takes
					// effect on the next Update.
					if (_angle == 90)
					{
						this.Perform();
					}
					else
					{
						// Turn back towards target angle
						_angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle(_aircraft.AircraftCharacteristics.ModifierRotation, gameTime, _angle, _turnToAngle);

                        // Angles are mirrored around 180: an angle of 180 gives (540 - 180) % 360
                        // = 0 degrees, and an angle of 120 gives 60 degrees.
                        roll = MathHelper.ToRadians((540 - _angle) % 360);
                        heading = MathHelper.ToRadians((540 - _angle) % 360);
                        pitch = 0;

						_rotation.Y = pitch;
						_rotation.X = heading;
						_rotation.Z = roll;		
					}
					break;

				// Intentional fallthrough
				case (AircraftManeuverPhase.Perform):
				case (AircraftManeuverPhase.Abort):

					_turnToAngle = 270;

					// Perform
					if (_angle % 360 == 270)
					{
						// Reaching 270 after % 360 (so 630 also counts) moves to LeadOut, which
						// runs on the next Update.
						this.LeadOut();
					}
					else
					{
						_angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle(_aircraft.AircraftCharacteristics.ModifierRotation, gameTime, _angle, _turnToAngle);

						roll = MathHelper.ToRadians(0);
                        heading = MathHelper.ToRadians((540 - _angle) % 360);
						// Pitch is held at 90 degrees and roll at 0 through this phase; heading
						// uses the same mirroring, so an angle of 90 gives 90 degrees.
						pitch = MathHelper.ToRadians(90);
						
						_rotation.Y = pitch;
						_rotation.X = heading;
						_rotation.Z = roll;

					}
					break;

				case (AircraftManeuverPhase.LeadOut):
					_turnToAngle = 270;

					// Lead out
					_angle = 270;
					
					// End leaves the phase at None, which no case handles, so later Update calls
					// change nothing.
					this.End();

					break;
			}
		}


        /// <summary>
		/// Begin Maneuver
		/// </summary>
		public virtual void Begin()
		{
			this.LeadIn();
		}

		/// <summary>
		/// Lead in of Maneuver
		/// </summary>
		public virtual void LeadIn()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.LeadIn;
		}

		/// <summary>
		/// Maneuver performance
		/// </summary>
		public virtual void Perform()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.Perform;
		}

		/// <summary>
		/// Perform lead out
		/// </summary>
		public virtual void LeadOut()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.LeadOut;
		}

		/// <summary>
		/// Aborts the manuever
		/// </summary>
		public virtual void Abort()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.Abort;
		}

		/// <summary>
		/// End the maneuver
		/// </summary>
		public virtual void End()
		{
			_aircraftManeuverPhase = AircraftManeuverPhase.None;
			// The turn target is left at the final angle, which is 270 after lead-out.
			this._turnToAngle = this._angle;
		}
		#endregion Public Methods


	}
}
