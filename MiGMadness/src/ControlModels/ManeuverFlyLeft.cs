/*
 * Runs a timed roll maneuver as a phase state machine driven by Update. The constructor calls
 * Begin, which enters LeadIn, and each Update then advances at most one phase. LeadIn moves to
 * Perform; Perform and Abort steer the angle toward TurnToAngle until the duration passes; LeadOut
 * calls End; None does nothing. While the maneuver is performing, the angle is turned into the
 * Rotation and Throttle values it exposes.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.ControlModels
{
    internal class ManeuverFlyLeft : IManeuver
    {
        private AircraftInGame _aircraft;
        private AircraftManeuverPhase _aircraftManeuverPhase;
        private float _angle = 180;
        private Vector3 _rotation;
        /// <summary>
        /// Stays null until the first Perform frame sets it.
        /// </summary>
        private float? _throttle = null;
        private float _turnToAngle = 180;
        private float _timeInManeuver = 0f;
        /// <summary>
        /// Seconds of game time, compared against the elapsed time accumulated in the Perform
        /// branch.
        /// </summary>
        private float _duration = 1;

        public ManeuverFlyLeft(AircraftInGame aircraft, float angle, Vector3 rotation, float duration)
        {
            _aircraft = aircraft;
            _angle = angle;
            _rotation = rotation;
            _duration = duration;

            Begin();
        }

        public float TurnToAngle
        {
            get { return _turnToAngle; }
            set { _turnToAngle = value; }
        }

        public AircraftManeuverPhase Phase
        {
            get { return _aircraftManeuverPhase; }
            set { _aircraftManeuverPhase = value; }
        }

        #region IManeuver Members
        public AircraftInGame Aircraft
        {
            get { return _aircraft; }
            set { _aircraft = value; }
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

        public void Update(GameTime gameTime)
        {
            var rZ = _rotation.Z; // roll 
            var rY = _rotation.Y;
            var rX = _rotation.X; // pitch
            switch (_aircraftManeuverPhase)
            {
                case AircraftManeuverPhase.None:
                    break;

                // LeadIn lasts exactly one Update before Perform takes over.
                case AircraftManeuverPhase.LeadIn:
                    Perform();
                    break;

                case AircraftManeuverPhase.Perform:
                case AircraftManeuverPhase.Abort:
                    // Abort shares this branch, so an aborted maneuver keeps steering and still
                    // ends when the duration runs out.
                    _timeInManeuver += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (_timeInManeuver >= _duration)
                        LeadOut();
                    else
                    {
                        // Update the aircraft's roll angle
                        _angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle(
                            (_aircraft.AircraftCharacteristics).ModifierRotation,
                            gameTime, _angle, _turnToAngle);
                        // Angle 180 gives 0, 90 gives 90, 270 gives 270 and 0 gives 180. An angle
                        // above 540 yields a negative remainder, because C# % keeps the sign of
                        // the dividend, so 600 gives -60 degrees.
                        rZ = MathHelper.ToRadians((540 - _angle) % 360f);
                        rX = MathHelper.ToRadians((540 - _angle) % 360f);
                        // X and Z get the same value, and Y is zeroed on every frame.
                        rY = 0;
                        _rotation.Y = rY;
                        _rotation.X = rX;
                        _rotation.Z = rZ;
                        _throttle = 1f;
                    }
                    break;
                case AircraftManeuverPhase.LeadOut:
                    End();
                    break;
            }
        }
        #endregion

        #region Maneuver Steps
        /// <summary>
        /// Start the maneuver.
        /// </summary>
        public virtual void Begin()
        {
            _timeInManeuver = 0f;
            LeadIn();
        }

        /// <summary>
        /// Prepare for the maneuver.
        /// </summary>
        public virtual void LeadIn()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.LeadIn;
        }

        /// <summary>
        /// Perform the maneuver.
        /// </summary>
        public virtual void Perform()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.Perform;
            // Restarting the timer lets Perform be re-entered with a full duration.
            _timeInManeuver = 0f;
        }

        /// <summary>
        /// Get ready to end the maneuver.
        /// </summary>
        public virtual void LeadOut()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.LeadOut;
        }

        /// <summary>
        /// Stop the current maneuver because something more important is happening.
        /// </summary>
        public virtual void Abort()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.Abort;
        }

        /// <summary>
        /// End the maneuver normally.
        /// </summary>
        public virtual void End()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.None;
            // The reached angle becomes the new target, and the throttle is set to 0 rather than
            // back to null.
            _turnToAngle = _angle;
            _throttle = 0;
        }
        #endregion
    }
}
