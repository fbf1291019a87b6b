/*
 * Computes an AI pilot's control outputs once per frame from the aircraft's single highest-ranked
 * threat: a turn-to heading, a throttle setting, and primary and secondary fire flags, all exposed
 * through the IPilot properties. Update first resets the per-frame outputs to their defaults.
 * Then, only when the randomised direction-change timer has run out, it picks a new heading by
 * threat type and zone; between changes the last heading is kept. Bullet-like proximity threats
 * cause dodges, aircraft on a collision course cause a break-away or an attack, and enemies are
 * evaded from behind or engaged from the front. The interval between decisions gets shorter as the
 * aircraft's speed modifier grows.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using MiGMadness.Common;
using MiGMadness.Common.Extensions;

namespace MiGMadness
{
    public class AIPilot : IPilot
    {
        public const float PROXIMITY_RANGE = 30f;
        public const float PROXIMITY_RANGE_FRIENDLY_FACTOR = 0.1f;
        public const float TARGET_RANGE = 300f;

        public const float FORWARD_CONE_ANGLE = 0.589048641f * 2f;
        public const float REAR_CONE_ANGLE = 0.589048641f * 2f;
        public const float ABOVE_CONE_ANGLE = 0.589048641f * 2f;
        public const float BELOW_CONE_ANGLE = 0.589048641f * 2f;

        public static float AvoidBulletHitDontManeuverChance = 0.5f;
        public float AvoidAircraftCollisionDontManeuverChance { get; set; }

        /// <summary>
        /// Static, so changing it changes every AIPilot at once. Update multiplies the pursuer's
        /// own gun MaxRange by it (200 × 1.25 = 250) to decide when a threat behind is close enough
        /// for DodgeThrottle or full throttle.
        /// </summary>
        public static float EvadeThrottleMaxRangeScaleThreatBehind = 1.25f;
        /// <summary>
        /// Multiplier on our own gun MaxRange beyond which a threat ahead is approached at throttle
        /// 1; with MaxRange 200 and a factor of 2, anything past 400 gets full throttle.
        /// </summary>
        public float FullThrottleMaxRangeScaleThreatFront { get; set; }

        /// <summary>
        /// Multiplier on our own gun MaxRange beyond which a frontal target is only chased at full
        /// throttle without firing; inside it the pilot may shoot.
        /// </summary>
        public float ShootMaxRangeScaleThreatFront { get; set; }
        /// <summary>
        /// Default throttle, restored at the start of every Update before any branch changes it.
        /// </summary>
        public float CruiseThrottle { get; set; }
        /// <summary>
        /// Throttle used when an enemy sits behind-above or behind-below within reach of its own
        /// guns.
        /// </summary>
        public float DodgeThrottle { get; set; }

        private bool _enabled = true;
        private bool _changeView;
        private bool _maneuver;
        private Vector2 _freeLookDirection;
        private bool _shoot;
        private bool _shootSecondary;
        private float _secondaryShotChance = 0.50f;

        /// <summary>
        /// Game time in milliseconds of the last heading decision; Update measures the interval
        /// since then from this value.
        /// </summary>
        private double _timeOfLastDirectionChange;
        /// <summary>
        /// Milliseconds that must pass before a new heading is chosen; 0 means decide again next
        /// frame. Starting it with GetRandomInt(100, 500) gives each pilot its own random first
        /// delay.
        /// </summary>
        private int _timeToNextDirectionChange = MiGMadness.Common.RandomHelper.GetRandomInt(100, 500);
        /// <summary>
        /// Heading in degrees to turn to. It is kept between frames, rewritten only when a decision
        /// is made, and then wrapped into 0 up to 360.
        /// </summary>
        private float _turnToAngle;
        private float _throttle;

        /// <summary>
        /// Starts every tuning value at its Normal constant; the settable properties let callers
        /// change them per pilot afterwards.
        /// </summary>
        public AIPilot()
        {
            FullThrottleMaxRangeScaleThreatFront = Constants.AIFullThrottleMaxRangeScaleThreatFrontNormal; //start flying at max speed if threat on front
            AvoidAircraftCollisionDontManeuverChance = Constants.AIAvoidAircraftCollisionDontManeuverChanceNormal; //percent chance to do nothing if plane is on collision course
            ShootMaxRangeScaleThreatFront = Constants.AIShootMaxRangeScaleThreatFrontNormal; 
            CruiseThrottle = Constants.AICruiseThrottleNormal;
            DodgeThrottle = Constants.AIDodgeThrottleNormal;
        }

        public float TurnToAngle { get { return _turnToAngle; } set { _turnToAngle = value; } }
        public bool Shoot { get { return _shoot; } set { _shoot = value; } }
        public bool ShootSecondary { get { return _shootSecondary; } set { _shootSecondary = value; } }
        public bool Maneuver { get { return _maneuver; } set { _maneuver = value; } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; } }
        public bool ChangeView { get { return _changeView; } set { _changeView = value; } }
        /// <summary>
        /// Always reports false and ignores assignments, so an AI pilot never requests a powerup
        /// drop through this interface.
        /// </summary>
        public bool DropPowerup { get { return false; } set { } }
        public Vector2 FreeLookDirection { get { return _freeLookDirection; } set { _freeLookDirection = value; } }
        public float Throttle { get { return _throttle; } set { _throttle = value; } }

        /// <summary>
        /// Outputs are rebuilt on each call, so this must run every frame; skipped frames leave the
        /// previous shoot and throttle values in place.
        /// </summary>
        public void Update(GameTime gameTime, AircraftInGame aircraft)
        {
            _changeView = false;
            _freeLookDirection = Vector2.Zero;

            // Measured once before any branch runs, so every decision in this call compares
            // against the previous decision time.
            double timePassed = gameTime.TotalGameTime.TotalMilliseconds - _timeOfLastDirectionChange;
            // Fire and maneuver flags default to off, so they are on only during frames in which a
            // frontal engagement sets them.
            _shoot = false;
            _shootSecondary = false;
            _maneuver = false;
            _throttle = CruiseThrottle;

            // With no threat the whole block is skipped: the heading stays as last set, and only
            // the defaults and the maneuver override below apply.
            ThreatInfo? tempThreat = aircraft.Threats.HighestThreat;
            if (tempThreat.HasValue)
            {
                Vector3 offset = tempThreat.Value.Offset;
                float range = tempThreat.Value.Range;

                AircraftInGame threatAircraft = null;
                // A threat need not be an aircraft. For other entities threatAircraft stays null,
                // which the friendly test treats as friendly and the gun-range checks skip.
                if (tempThreat.Value.Entity is AircraftInGame)
                {
                    threatAircraft = tempThreat.Value.Entity as AircraftInGame;
                }

                float degrees = 0f;

                switch (tempThreat.Value.Type)
                {
                    // Proximity threats split on ProximityDamage: below 0.5 is dodged like an
                    // incoming bullet, while 0.5 and above is handled as an entity on a collision
                    // course.
                    case ThreatTypes.Proximity:
                        //if proximity shot, don't try to evade
                        if (tempThreat.Value.ProximityDamage < 0.5f)
                        {
                            //if bullet, evade to any side away from centre of threat
                            if (timePassed > _timeToNextDirectionChange)
                            {
                                // Threats above push the dodge positive and threats below push it
                                // negative; straight behind or straight ahead picks a side at
                                // random. Zones with no case leave degrees at 0, so the new
                                // heading equals the current one.
                                switch (tempThreat.Value.Zone)
                                {
                                    case ThreatZones.BehindAndAbove:
                                        // PROXIMITY_RANGE (30) serves as the lower bound here,
                                        // giving a turn of 30 to 45 degrees.
                                        degrees = RandomHelper.GetRandomFloat(AIPilot.PROXIMITY_RANGE, 45f);
                                        break;
                                    case ThreatZones.Behind:
                                        degrees = RandomHelper.GetRandomFloat(45f, 90f);
                                        if(RandomHelper.GetRandomFloat(0f, 1f) > 0.50f)
                                        {
                                            degrees = -degrees;
                                        }
                                        break;
                                    case ThreatZones.BehindAndBelow:
                                        degrees = -RandomHelper.GetRandomFloat(AIPilot.PROXIMITY_RANGE, 45f);
                                        break;
                                    case ThreatZones.FrontAndAbove:
                                        degrees = RandomHelper.GetRandomFloat(10f, 45f);
                                        break;
                                    case ThreatZones.Front:
                                        degrees = RandomHelper.GetRandomFloat(90f, 135f);
                                        if (RandomHelper.GetRandomFloat(0f, 1f) > 0.50f)
                                        {
                                            degrees = -degrees;
                                        }
                                        break;
                                    case ThreatZones.FrontAndBelow:
                                        degrees = -RandomHelper.GetRandomFloat(10f, 45f);
                                        break;
                                }
                                // Scales the dodge by health clamped to 0.5..1. At Life 0.3, a
                                // 120-degree front dodge becomes 60; at Life 1 or more it stays
                                // whole.
                                degrees *= MathHelper.Clamp(aircraft.Life, 0.5f, 1f);
                                _turnToAngle = aircraft.Angle + degrees;
                                _timeOfLastDirectionChange = gameTime.TotalGameTime.TotalMilliseconds;
                                // The next dodge is allowed after a random 500 to 1000 ms divided
                                // by the speed modifier.
                                _timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
                            }
                        }
                        else
                        {
                            if (timePassed > _timeToNextDirectionChange)
                            {
                                //collision course with friendly, evade randomly
                                bool friendly = (threatAircraft == null || threatAircraft.Team == aircraft.Team);
                                
                                if (friendly)
                                {
                                    // A chance of exactly 0 always turns away. Otherwise the pilot
                                    // turns only when the roll exceeds the chance, so 0.3 turns
                                    // about 70% of the time. A skipped turn leaves the timer
                                    // untouched, so the roll repeats next frame.
                                    if (AvoidAircraftCollisionDontManeuverChance == 0f ||
                                        (RandomHelper.GetRandomFloat(0f, 1f) > AvoidAircraftCollisionDontManeuverChance))
                                    {
                                        // Turns 170 degrees multiplied by the GetNegate result,
                                        // then holds that heading for a fixed 1000 ms.
                                        _turnToAngle = aircraft.Angle + (170 * RandomHelper.GetNegate());
                                        _timeOfLastDirectionChange = gameTime.TotalGameTime.TotalMilliseconds;
                                        _timeToNextDirectionChange = 1000;
                                    }
                                }
                                else
                                {
                                    // Aims at the predicted position: current position plus
                                    // velocity scaled by a random 0.8 to 1.2, so the lead varies
                                    // per decision. Zeroing Z means the bearing uses only X and Y.
                                    Vector3 target = tempThreat.Value.Entity.WorldPosition + 
                                        (tempThreat.Value.Entity.Velocity * RandomHelper.GetRandomFloat(0.8f, 1.2f)); //random factor
                                    Vector3 vecToTarget = target - aircraft.WorldPosition;
                                    vecToTarget.Z = 0;
                                    float difAngle = MathHelperExtended.DegreesFromVector(vecToTarget);
                          
                                    switch (tempThreat.Value.Zone)
                                    {
                                        case ThreatZones.FrontAndAbove:
                                            // Turns straight at the predicted position. Setting
                                            // the timer to 0 without updating the decision time
                                            // means the aim is redone every frame while the threat
                                            // stays in this zone.
                                            degrees = (difAngle - aircraft.Angle);
                                            _turnToAngle = aircraft.Angle + degrees;
                                            _timeToNextDirectionChange = 0;
                                            if (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront)
                                            {
                                              _throttle = 1.0f;
                                            }
                                            break;
                                        case ThreatZones.Front:
                                            degrees = (difAngle - aircraft.Angle);
                                            _turnToAngle = aircraft.Angle + degrees;
                                            _timeToNextDirectionChange = 0;
                                            //if too far away, don't turn and shoot
                                            if (range > aircraft.ShootSystem.MaxRange * ShootMaxRangeScaleThreatFront)
                                            {
                                                _shoot = false;
                                                _maneuver = false;
                                                _throttle = 1.0f;
                                            }
                                            else
                                            {
                                                // Unlike the Enemy branch, a target inside the
                                                // full-throttle distance drops throttle to 0 here
                                                // rather than to CruiseThrottle.
                                                _throttle = (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront) ? 1.0f : 0f; //start flying at max speed if distance from plane is large
                                                // Guns fire freely below temperature 0.9. Above
                                                // that, the roll must reach the temperature, so at
                                                // 0.95 only about 5% of frames fire.
                                                _shoot = (aircraft.GunTemperature < 0.9f ||
                                                    (RandomHelper.GetRandomFloat(0, 1f) >= aircraft.GunTemperature));
                                                // The secondary weapon is considered only beyond its
                                                // minimum range, against an aircraft in normal
                                                // flight, with ammo left. A 50% roll then picks it,
                                                // and picking it silences the guns for this frame.
                                                if ((range > aircraft.ShootSecondarySystem.MinRange) && (threatAircraft != null) &&
                                                    (threatAircraft.AircraftState == AircraftState.NormalFlight) && 
                                                    (aircraft.SecondaryAmmo > 0))
                                                {
                                                    _shootSecondary = (RandomHelper.GetRandomFloat(0, 1f) >= _secondaryShotChance);
                                                    if (_shootSecondary)
                                                    {
                                                        _shoot = false;
                                                    }
                                                }
                                            }
                                            break;
                                        case ThreatZones.FrontAndBelow:
                                            degrees = (difAngle - aircraft.Angle);
                                            _turnToAngle = aircraft.Angle + degrees;
                                            _timeToNextDirectionChange = 0;
                                            if (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront)
                                            {
                                                _throttle = 1.0f;
                                            }
                                            break;
                                        default:
                                            // Any hostile collision threat that is not ahead gets
                                            // a fixed 170-degree turn away from the current
                                            // heading, held for 1000 ms.
                                            _turnToAngle = 170 + aircraft.Angle;
                                            _timeOfLastDirectionChange = gameTime.TotalGameTime.TotalMilliseconds;
                                            _timeToNextDirectionChange = 1000;
                                            break;
                                    }
                                }
                            }
                        }
                        break; //end ThreatTypes.Proximity
                    case ThreatTypes.Enemy:
                        // Enemies are re-evaluated only when the timer has run out. Front zones
                        // set it to 0 so the aim tracks every frame, while rear, above and below
                        // zones hold a heading for a random interval.
                        if (timePassed > _timeToNextDirectionChange)
                        {
                            //find next direction to fly
                            Vector3 target = tempThreat.Value.Entity.WorldPosition + 
                                (tempThreat.Value.Entity.Velocity * RandomHelper.GetRandomFloat(0.8f, 1.2f)); //random factor
                            Vector3 vecToTarget = target - aircraft.WorldPosition;
                            vecToTarget.Z = 0;
                            float difAngle = MathHelperExtended.DegreesFromVector(vecToTarget);
                          
                            switch (tempThreat.Value.Zone)
                            {
                                case ThreatZones.BehindAndAbove:
                                    // The signs are the reverse of the bullet dodge: a pursuer
                                    // behind and above gives a negative turn of 30 to 45 degrees.
                                    degrees = -RandomHelper.GetRandomFloat(AIPilot.PROXIMITY_RANGE, 45f);
                                    _timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
                                    // Only an aircraft pursuer within 1.25 times its own gun range
                                    // (250 for a range of 200) switches the throttle to
                                    // DodgeThrottle.
                                    if (threatAircraft != null && range < threatAircraft.ShootSystem.MaxRange * EvadeThrottleMaxRangeScaleThreatBehind)
                                    {
                                        _throttle = DodgeThrottle;
                                    }
                                    break;
                                case ThreatZones.Behind:
                                    //turn either way depending on our present positions
                                    degrees = MyExtensions.GetShortestDeltaToAngleDegrees(aircraft.Angle, difAngle);
                                    _throttle = CruiseThrottle;
                                    if (threatAircraft != null && range < threatAircraft.ShootSystem.MaxRange * EvadeThrottleMaxRangeScaleThreatBehind)
                                    {
                                        _throttle = 1.0f;
                                    }
                                    _timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1250, aircraft.AircraftCharacteristics.ModifierSpeed);
                                    break;
                                case ThreatZones.BehindAndBelow:
                                    degrees = RandomHelper.GetRandomFloat(AIPilot.PROXIMITY_RANGE, 45f);
                                    _timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
                                    if (threatAircraft != null && range < threatAircraft.ShootSystem.MaxRange * EvadeThrottleMaxRangeScaleThreatBehind)
                                    {
                                        _throttle = DodgeThrottle;
                                    }
                                    break;
                                case ThreatZones.FrontAndAbove:
                                    degrees = (difAngle - aircraft.Angle);
                                    _timeToNextDirectionChange = 0;
                                    if (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront)
                                    {
                                        _throttle = 1.0f;
                                    }
                                    break;
                                case ThreatZones.Front:
                                    degrees = (difAngle - aircraft.Angle);
                                    _timeToNextDirectionChange = 0;
                                    //if too far away, don't turn and shoot
                                    if (range > aircraft.ShootSystem.MaxRange * ShootMaxRangeScaleThreatFront)
                                    {
                                        _shoot = false;
                                        _maneuver = false;
                                        _throttle = 1.0f;
                                    }
                                    else
                                    {
                                        //if we're going to fly towards target, only fly at max speed if the target is far away
                                        _throttle = (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront) ? 1.0f : CruiseThrottle;
                                        _shoot = (aircraft.GunTemperature < 0.9f || 
                                            (RandomHelper.GetRandomFloat(0, 1f) >= aircraft.GunTemperature));
                                        if ((range > aircraft.ShootSecondarySystem.MinRange) && (threatAircraft != null) &&
                                            (threatAircraft.AircraftState == AircraftState.NormalFlight) && 
                                            (aircraft.SecondaryAmmo > 0))
                                        {
                                            _shootSecondary = (RandomHelper.GetRandomFloat(0, 1f) >= _secondaryShotChance);
                                            if (_shootSecondary)
                                            {
                                                _shoot = false;
                                            }
                                        }
                                    }
                                    break;
                                case ThreatZones.FrontAndBelow:
                                    degrees = (difAngle - aircraft.Angle);
                                    _timeToNextDirectionChange = 0;
                                    if (range > aircraft.ShootSystem.MaxRange * FullThrottleMaxRangeScaleThreatFront)
                                    {
                                        _throttle = 1.0f;
                                    }
                                    break;
                                case ThreatZones.Above:
                                    // Threats directly above or below get a 45 to 90 degree turn,
                                    // positive for above and negative for below, at cruise
                                    // throttle.
                                    degrees = RandomHelper.GetRandomFloat(45f, 90f);
                                    _timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
                                    _throttle = CruiseThrottle;
                                    break;
                                case ThreatZones.Below:
                                    degrees = -RandomHelper.GetRandomFloat(45f, 90f);
                                    _timeToNextDirectionChange = GetTimeToNextDirectionChange(500, 1000, aircraft.AircraftCharacteristics.ModifierSpeed);
                                    _throttle = CruiseThrottle;
                                    break;
                            }
                            
                            // Applied for every zone; an unmatched zone leaves degrees at 0 and
                            // just records the current heading with a fresh decision time.
                            _turnToAngle = aircraft.Angle + degrees;
                            _timeOfLastDirectionChange = gameTime.TotalGameTime.TotalMilliseconds;
                        }
                        break; //end ThreatTypes.Enemy
                }

                // A single wrap into 0 up to 360: 350 + 120 = 470 becomes 110, and 20 − 120 = −100
                // becomes 260. This assumes the sum lies within one turn of that range.
                if (_turnToAngle >= 360)
                {
                    _turnToAngle -= 360;
                }
                else if (_turnToAngle < 0)
                {
                    _turnToAngle = 360 + _turnToAngle;
                }
            }

            // Runs after every decision, even with no threat: while the aircraft performs any
            // maneuver, throttle is forced to 0, overriding all choices above.
            if (aircraft.AircraftManeuver != AircraftManeuver.None)
            {
                _throttle = 0f;
            }
        }

        /// <summary>
        /// Unscaled form that divides by a modifier of 1.
        /// </summary>
        private int GetTimeToNextDirectionChange(int minTime, int maxTime)
        {
            return GetTimeToNextDirectionChange(minTime, maxTime, 1f);
        }

        /// <summary>
        /// Divides the random interval by the modifier and truncates to int: 800 with modifier 1.6
        /// gives 500, so a higher modifier means the pilot reconsiders sooner.
        /// </summary>
        private int GetTimeToNextDirectionChange(int minTime, int maxTime, float modifier)
        {
            int value = RandomHelper.GetRandomInt(minTime, maxTime);
            return (int)(value / modifier);
        }
    }
}
