using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Screens;
using MiGMadness.Common;


namespace MiGMadness.ControlModels
{
    /// <summary>
    /// USE: 
    /// 
    /// The gesture input allows positive or negative values. Neg values mean opposite direction from x.
    /// In this game we specify such things in degrees of turn when adjusting the x value of such input.
    /// 
    /// Because all gesture values: DragVector and Flick have an X and Y component and in this game, 
    /// and the Y component's Z value is fixed, we can forfeit the Y component in this methods to
    /// make implementing integration easier. Vector3's currently need to be derived from Vector2's.
    /// A quick way to do this is with a facing algorithm for rotation on the Z. There is a design
    /// decision to be made whether to allow for turning around, going left or right, afterall. At the
    /// moment I'm going to assume not.
    /// 
    /// After making this decision, we ignore any Z influence. We need extra functionality such as
    /// returning both a vector and its normal.
    /// 
    /// 1. The sprite comes to aquiring rotation on Z because of its initial aim to motions and the face
    ///     motion.
    /// 
    /// NOTES ON FINER DETAIL:
    /// http://www.box2d.org/forum/viewtopic.php?f=8&t=796
    /// 
    /// 1.  Constantly turning and Banking when turning - becomes an evasive maneuver.
    /// 2.  Rolls are often performed when close ot the ground and the aircraft is way off center.
    /// 3.  Banking actually means it accelerates its rotation left or right. 
    /// 4.  Low flying aircraft appear to roll themselves upright when the aircraft performs banking
    ///         and rolling maneuvers.
    /// 5.  Perform a straight line to a destination when ground targer is some distance away.
    /// 6.  Maneuvers should be performed when the target is a distance away - so midway from the
    ///         player's camera center column
    /// 7.  Midway actually from each side - the position that a maneuver Has to be performed.
    ///     So when it gets to the certain x position in the data rather than the player x position
    ///     then it performs the 'y-rot-Banking-then-roll-levelupright-OR-if-far-away-then-perform-standard'
    /// 8.  Entryway angle As Well. We might prep the y-90 rotation and prepare the roll and x.
    /// 8a. One way to go will probably be 
    ///     1. Start Rotations and Y Flying.
    ///         1. Rember Angles.
    ///     2. Stop Rotations.
    ///     3. Set X=40deg, Z += 45deg
    ///     4. Start Rotations and Flying.
    /// 9.  Remember to derive this aircraft control model from the separate scripts in Afterburner.
    ///     You might need to use squash & stretch - although it isn't really used in flying sims.
    ///     You can derive other control models too. It is absolutely sufficient to just use orientation and
    ///     position with a derived 1D or 2D controller.
    /// 10. Formations have are comprised of a few prefabbed aircraft that are turned on and off at 
    ///     different times. 
    /// 11. In the reference script, formations have logic that line aircraft up in a bunch of successive
    ///     left or right lines. Flight plans can be written that itterate upon a list of aircraft
    ///     that can be turned on and off each with a lifetime/flag and in this logic only those active
    ///     aircraft are ever under consideration.
    /// 12. Higher planes also lead numbers: Player scores, lead aircraft needs to be combined with:
    ///     Evading missiles - so movement pattern needs to be erratic all over the place.
    ///     Directly at and away from space
    ///     Shaking vertically to 'create space'
    /// 13. Separate Square object.
    /// 14. Separate Sphere Object with which the white shadow circle (for control reference) is drawn with (and not the Sprite)
    /// 15. A meteor field - perhaps 5 to each side of where the player will fly - randomly determined.
    /// 16. When waving the aircraft left and right we need to use speed = maxSpeedLimit but when just stationary we don't really need to do that.
    /// 17. Banking when it turns and it does a walk to the right/left roll. - acceleration on a rotation
    /// 18. Dynamic camera easing going toward target point - so: dot product, animation over a period of time.
    /// 19. I HAVE TO INCLUDE COLOUR IN VERTICES.
    ///
    /// </summary>
    public class AircraftControlModel2D : IControlModel, IDisposable
    {
        /// <summary>
        /// Angles in this model are in degrees, from 0 to 360.
        /// </summary>
        float _extraRevsAdjustmentPerSecond = 0.01f;
        float _turnAccelerationPerSecond = 2f;
        float _maxMoveSpeedPerSecond = 22.75f;
        float _moveSpeedPerSecond = 13f;
        /// <summary>
        /// Turn rates are in degrees per second.
        /// </summary>
        float _turnVelocityMaxPerSecond = 90;

        #region Public Methods

        public AircraftControlModel2D()
        {
        }

        public AircraftControlModel2D(float turnVelocityMaxPerSecond, float moveSpeedPerSecond, float maxMoveSpeedPerSecond, float extraRevsAdjustmentPerSecond, float turnAccelerationPerSecond)
        {
            _turnVelocityMaxPerSecond = turnVelocityMaxPerSecond;
            _moveSpeedPerSecond = moveSpeedPerSecond;
            _maxMoveSpeedPerSecond = maxMoveSpeedPerSecond;
            _extraRevsAdjustmentPerSecond = extraRevsAdjustmentPerSecond;
            _turnAccelerationPerSecond = turnAccelerationPerSecond;
        }

        public float TurnVelocityMaxPerSecond
        {
            get
            {
                return _turnVelocityMaxPerSecond;
            }
            set
            {
                _turnVelocityMaxPerSecond = value;
            }
        }

        public float MoveSpeedPerSecond
        {
            get
            {
                return _moveSpeedPerSecond;
            }
            set
            {
                _moveSpeedPerSecond = value;
            }
        }

        public float MaxMoveSpeedPerSecond
        {
            get
            {
                return _maxMoveSpeedPerSecond;
            }
            set
            {
                _maxMoveSpeedPerSecond = value;
            }
        }

        public float ExtraRevsAdjustmentPerSecond
        {
            get
            {
                return _extraRevsAdjustmentPerSecond;
            }
            set
            {
                _extraRevsAdjustmentPerSecond = value;
            }
        }

        public float TurnAccelerationPerSecond
        {
            get
            {
                return _turnAccelerationPerSecond;
            }
            set
            {
                _turnAccelerationPerSecond = value;
            }
        }

        /// <summary>
        /// Returns +1 to turn by increasing angle, -1 to turn by decreasing angle, or 0 when
        /// already facing the target. For example, 350 to 10 gives a delta of 20, so +1. And 10 to
        /// 350 gives a delta of 340, so -1.
        /// </summary>
        public int GetTurnDirection(float currentAngle, float desiredAngle)
        {
            int ret = 0;

            int spin = currentAngle.CompareTo(desiredAngle);
            if (spin != 0)
            {
                float delta = 0;

                if (spin < 0)
                {
                    delta = desiredAngle - currentAngle;
                }
                else
                {
                    // Measured going up through 360. The % 360 below brings an overlarge result
                    // back into range.
                    delta = (360f - currentAngle) + desiredAngle;
                }

                delta = delta % 360f;

                // If the difference in radians is greater than Pi radians which is 180 degrees
                // then going the other way will be faster
                if (delta > 180f)
                {
                    ret = -1;
                }
                else
                {
                    ret = 1;
                }
            }

            return ret;
        }

        /// <summary>
        /// Wraps only once, so the turn rate must stay under 360. Exactly 360 is returned as 360,
        /// not 0.
        /// </summary>
        public float GetAngle(float currentAngle, float turnRate)
        {
            float newAngle = currentAngle;

            newAngle += turnRate;

            if (newAngle < 0)
            {
                newAngle = 360f + newAngle;
            }
            else if (newAngle > 360f)
            {
                newAngle = newAngle - 360f;
            }

            return newAngle;
        }

        public float GetAngle(float currentAngle, int turnDirection, float turnRate)
        {
            float newAngle = currentAngle;

            newAngle += (turnDirection * turnRate);

            if (newAngle < 0)
            {
                newAngle = 360f + newAngle;
            }
            else if (newAngle > 360f)
            {
                newAngle = newAngle - 360f;
            }

            return newAngle;
        }

        public float TryDirectionAngle(float modifier, GameTime gameTime, float currentAngle, float desiredAngle)
        {
            float newAngle = currentAngle;

            // Degrees to turn this frame. For example, a modifier of 1 at 90 degrees per second
            // over a 1/60 s frame is 1.5 degrees.
            float rotateAmount = modifier * _turnVelocityMaxPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;

            int spin = currentAngle.CompareTo(desiredAngle);
            if (spin != 0)
            {
                float delta = 0;

                // if spin < 0, aircraft facing bottom left and desiredAngle is facing right... it 
                // shouldn't go down to the bottom right it should go in the direction method to reduce
                // the span below 180. So that when it reaches 0 it has a span of 180 and still chooses a shortest side,
                // whereas thinking of it like it was in the bottom right when it was half way thru meant it would go back on
                // itself.
                if (spin < 0)
                {
                    delta = desiredAngle - newAngle;
                }
                else
                {
                    delta = (360f - newAngle) + desiredAngle;
                }

                // Bottom left facing = 225 
                // Right facing = 0
                // Difference = 225-360 + 0 = 135
                // span % 360f -  135 % 360 = 135

                // Right facing = 0
                // Bottom left = 225f;
                // Difference = 0 - 225 = -225
                // span % 360f - (-225 % 360) = 135

                delta = delta % 360;
                // Snaps onto the target when it is closer than one step, so the aircraft never
                // overshoots or oscillates.
                if (delta < rotateAmount)
                {
                    newAngle = desiredAngle;
                }
                else if (delta > 180)
                {
                    // The difference in degrees is greater than 180 degrees which is 3.14 Pi radians.
                    // So going the other way would be faster

                    float c = 360 - delta;
                    // Turns by decreasing angle, the short way, but never by more than the
                    // remaining gap.
                    newAngle -= Math.Min(c, rotateAmount);
                    if (newAngle < 0)
                    {
                        newAngle = 360f + newAngle;
                    }

                    // This logic performs okay and its better than the trial first idea
                }
                else
                {
                    newAngle += Math.Min(delta, rotateAmount);
                    if (newAngle > 360)
                    {
                        newAngle -= 360;
                    }
                }
            }

            return newAngle;
        }

        public float GetTurnRate(float modifier, GameTime gameTime, float currentTurnRate, int turnDirection, float attemptedTurn)
        {
            float calcTurnRate = currentTurnRate;
            float accelLimiter = (float)Math.Sign(currentTurnRate);
            
            // The rate is rebuilt each call from the modifier, the direction and the frame time
            // alone.
            float turn = modifier * turnDirection * _turnVelocityMaxPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;

            calcTurnRate = turn;

            return calcTurnRate;
        }

        public float GetExtraRevs(float modifier, float currentExtraRevs, float attemptedThrottle, GameTime gameTime)
        {
            float calcExtraRevs = currentExtraRevs;
            // Revs move toward the throttle at 1.75 per second times the modifier, and are clamped
            // to 0 to 1.
            float thrust = 1.75f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (attemptedThrottle > currentExtraRevs)
            {
                calcExtraRevs += (modifier * thrust);
            }
            else if (attemptedThrottle < currentExtraRevs)
            {
                 calcExtraRevs -= (modifier * thrust);
            }

            return MathHelper.Clamp(calcExtraRevs, 0f, 1f);
        }

        // returns the vector for the direction based on rotation in degrees.
        public Vector3 GetVectorForDirectionAngle(float angle)
        {
            Vector3 ret;

            // Turn from 0 - 360 to 0 - 6.3 radians
            float rads = MathHelper.ToRadians(angle);

            // Cosine gives the x
            float x = (float)Math.Cos(rads);
            // Sine gives the y
            float y = (float)Math.Sin(rads);

            // minus y because otherwise you will hit Y = 0 as '0' and travel as -y.
            // z is sky (Up) in this game.
            ret = new Vector3(x, -y, 0.0f);   // x = 1.0f (front of aircraft), y = 0.0f

            ret = Vector3.Normalize(ret);     // x = 1.0f, y = 0.0f (front of aircraft)

            return ret;
        }

        public float GetSpeed(float modifier, float extraRevs)
        {
            // Revs 0 gives the base speed and revs 1 gives the max. With the defaults, 0.5 gives
            // 17.875.
            float calcSpeed = modifier * MathHelper.Lerp(_moveSpeedPerSecond, _maxMoveSpeedPerSecond, extraRevs);
            return calcSpeed;
        }

        public float GetRotationDegreesPerSecond(float modifier)
        {
            return modifier * _turnVelocityMaxPerSecond;
        }

        /// <summary>
        /// Standard dispose pattern. The finalizer passes false so derived classes skip managed
        /// cleanup.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool all)
        {
        }

        ~AircraftControlModel2D()
        {
            Dispose(false);
        }

        #endregion

    }
}
