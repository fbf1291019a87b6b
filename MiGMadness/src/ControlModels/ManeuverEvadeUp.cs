/*
 * Phased maneuver for one aircraft. Each Update checks the phase, steers the heading angle in
 * degrees toward a target through the aircraft's control model, and writes a new rotation into
 * _rotation, which callers read back through Rotation. LeadIn turns the heading to 270. Perform,
 * and Abort with the same code, turns it on to 90 with Y fixed at 90 degrees. LeadOut snaps the
 * angle to 90 and sets the phase to None, after which Update does nothing. A phase changes only
 * when the angle exactly equals its target, and the call that switches phase writes no rotation.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.ControlModels
{
    public class ManeuverEvadeUp : IManeuver
    {
        private AircraftInGame _aircraft;
        private AircraftManeuverPhase _aircraftManeuverPhase;
        private Vector3 _rotation;
        /// <summary>
        /// Angles are in degrees (the code converts them with ToRadians). The constructor
        /// overwrites this default.
        /// </summary>
        private float _angle = 180;
        private float? _throttle = null;
        private float _turnToAngle = 180;

        public ManeuverEvadeUp(AircraftInGame aircraft, float angle, Vector3 rotation)
        {
            _aircraft = aircraft;
            _angle = angle;
            _rotation = rotation;

            // Begin is virtual and called from the constructor, so an override in a derived class
            // runs before that class's constructor body.
            Begin();
        }

        #region IManeuver implementation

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

            float rotationZ = _rotation.Z;
            float rotationY = _rotation.Y;
            float rotationX = _rotation.X;

            // Phase None, or any unlisted phase, returns without touching the rotation.
            switch (_aircraftManeuverPhase)
            {
                default:
                    return;

                case AircraftManeuverPhase.LeadIn:
                    _turnToAngle = 270;

                    // Are we set up on Emelmann start?
                    if (_angle == 270)
                    {
                        // Perform the maneuver
                        Perform();
                    }
                    else
                    {
                        _angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle(
                            _aircraft.AircraftCharacteristics.ModifierRotation, gameTime, _angle, _turnToAngle);

                        // Proceed with the flightpath code as normal          
                        rotationZ = MathHelper.ToRadians((540 - _angle) % 360);
                        rotationX = MathHelper.ToRadians((540 - _angle) % 360);
                        rotationY = 0;

                        _rotation.Y = rotationY;
                        _rotation.X = rotationX;
                        _rotation.Z = rotationZ;
                    }
                    break;

                case AircraftManeuverPhase.Perform:
                case AircraftManeuverPhase.Abort:

                    _turnToAngle = 90;

                    // Are we at the end of the maneuver?
                    if (_angle % 360 == 90)
                    {
                        // Begin maneuver lead out
                        LeadOut();
                    }
                    else
                    {
                        _angle = _aircraft.AircraftCharacteristics.ControlModel.TryDirectionAngle(
                            _aircraft.AircraftCharacteristics.ModifierRotation, gameTime, _angle, _turnToAngle);

                        // Proceed with the flightpath code as normal          
                        rotationZ = MathHelper.ToRadians(0);
                        rotationX = MathHelper.ToRadians((540 - _angle) % 360);
                        rotationY = MathHelper.ToRadians(90);

                        _rotation.Y = rotationY;
                        _rotation.X = rotationX;
                        _rotation.Z = rotationZ;
                    }

                    break;

                case AircraftManeuverPhase.LeadOut:

                    // Lead-out snaps the angle and ends within the same Update, so it lasts a
                    // single call.
                    _turnToAngle = 90;
                    _angle = 90;

                    // Maneuver complete
                    End();
                    break;
            }
        }

        public virtual void Begin()
        {
            // Begin lead in
            LeadIn();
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

        /// <summary>
        /// Abort shares the Perform branch in Update, so an aborted maneuver still flies to 90 and
        /// leads out as usual.
        /// </summary>
        public virtual void Abort()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.Abort;
        }

        /// <summary>
        /// Setting the turn target to the current angle lets the aircraft hold its heading
        /// afterward. Phase None makes later Update calls do nothing.
        /// </summary>
        public virtual void End()
        {
            _aircraftManeuverPhase = AircraftManeuverPhase.None;

            _turnToAngle = _angle;

            // Don't hand off to player just yet, wait for updates to end
        }
        #endregion
    }
}
