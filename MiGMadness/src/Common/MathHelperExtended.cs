/*
 * Static math helpers for the game, built on XNA framework types. They snap tiny values to zero,
 * normalize vectors without dividing by a zero length, and convert between a heading in degrees
 * and a direction in the XY plane. They also wrap rotations into one turn, test whether a point
 * lies in a cone, do inclusive range checks, turn a 0 to 1 position into an alpha byte, and take
 * one step of a damped spring on a velocity. The vector overloads work per component by calling
 * the float overloads, and the one-argument NearZero overloads forward with a fixed threshold of
 * 1e-08.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness.Common
{
    public static class MathHelperExtended
    {
        /// <summary>
        /// Pi and pi/2 computed once; these are public static fields, not constants, so any caller
        /// can reassign them.
        /// </summary>
        public static float RadiansFor180Degrees = MathHelper.ToRadians(180.0f);
        public static float RadiansFor90Degrees = MathHelper.ToRadians(90.0f);

        /// <summary>
        /// Takes in a float and clamps it to zero if its within a predefined range.
        /// this is used to make things optimised
        /// </summary>
        /// <param name="value">Float value.</param>
        public static float NearZero(float value)
        {
            return NearZero(value, 1e-08f);
        }

        /// <summary>
        /// Returns the value unchanged unless its magnitude is strictly below histeresis, in which
        /// case it returns exactly 0. With histeresis 0.0001, 0.00005 becomes 0 but 0.0001 stays. A
        /// NaN fails the comparison and passes through, and a zero or negative histeresis never
        /// clamps anything.
        /// </summary>
        public static float NearZero(float value, float histeresis)
        {
            var returnValue = value;

            // Skipping exact zero only saves the Abs call; the result would be the same without
            // it.
            if (returnValue != 0.0f)
            {
                if (System.Math.Abs(returnValue) < histeresis)
                {
                    returnValue = 0.0f;
                }
            }

            return returnValue;
        }

        public static Vector3 NearZero(Vector3 vector3)
        {
            return NearZero(vector3, 1e-08f);
        }

        /// <summary>
        /// Vector3 is a struct, so only the local copy is changed and the caller's vector stays as
        /// it was.
        /// </summary>
        public static Vector3 NearZero(Vector3 vector3, float histeresis)
        {
            var clampedToZero = vector3;

            clampedToZero.X = NearZero(clampedToZero.X, histeresis);
            clampedToZero.Y = NearZero(clampedToZero.Y, histeresis);
            clampedToZero.Z = NearZero(clampedToZero.Z, histeresis);

            return clampedToZero;
        }

        public static Vector3 NormalizeZeroSafe(Vector3 vector3)
        {
            Vector3 result;

            const double zeroSafeEpsilon = 0.00000001;
            // A squared length under 1e-8 means a length under 1e-4, so very short vectors give
            // zero instead of a unit vector in an unstable direction.
            if (vector3.LengthSquared() < zeroSafeEpsilon)
            {
                // Cannot normalize a zero vector, just return a zero vector
                result = Vector3.Zero;
            }
            else
            {
                result = Vector3.Normalize(vector3);
            }

            return result;
        }

        public static Vector3 Vector3FromDegrees(float degrees)
        {
            float radians = MathHelper.ToRadians(degrees);
            Vector3 vector = Vector3FromRadians(radians);

            return vector;
        }

        /// <summary>
        /// Builds a unit vector in the XY plane with the sine negated, so 0 radians gives (1,0,0)
        /// and pi/2 gives (0,-1,0). Z is always 0, and DegreesFromVector undoes this mapping.
        /// </summary>
        public static Vector3 Vector3FromRadians(float radians)
        {
            Vector3 vector;

            // Calculate X Component
            float xComponent = (float)Math.Cos(radians);

            // Calculate Y Component
            float yComponent = (float)Math.Sin(radians);
            
            // Composite vectors into normalize vector
            vector = new Vector3(xComponent, -yComponent, 0.0f);
            // Cosine and sine already give length 1, so this only removes rounding error.
            vector.Normalize();

            return vector;
        }

        /// <summary>
        /// Returns a heading in degrees in [0, 360), negating Y the same way Vector3FromRadians
        /// does. For (-0.707, -0.707): y = 0.707, r = -1, atan gives -45, the x &lt; 0 branch adds
        /// 180, and the result is 135, which is the heading Vector3FromDegrees(135) produces. A
        /// zero vector gets no special handling.
        /// </summary>
        public static float DegreesFromVector(Vector2 vector)
        {
            float degrees = 0;

            vector.Normalize();

            float x = vector.X;
            float y = -vector.Y;

            // Atan of y/x only covers -90 to 90; when x is 0 the division gives plus or minus
            // infinity, which atan maps to plus or minus 90, so straight up and down still work.
            float r = y / x;

            degrees = MathHelper.ToDegrees((float)Math.Atan(r));

            // Check the velocity's x component to determine which direction we face
            if (x < 0)
            {
                // Moves vectors pointing to negative X into the other half-turn.
                degrees += 180;
            }

            // Headings are handled as 0-360
            if (degrees < 0)
            {
                // Maps results from -90 up to 0 into the range 270 to 360.
                degrees = 360 + degrees;
            }

            // The modulo folds a result that rounds to exactly 360 back to 0.
            return degrees % 360;
        }

        /// <summary>
        /// Z is dropped, so the heading comes from the XY projection only.
        /// </summary>
        public static float DegreesFromVector(Vector3 vector)
        {
            var vector2 = new Vector2(vector.X, vector.Y);

            return DegreesFromVector(vector2);
        }

        /// <summary>
        /// Wraps each radian angle into one turn by adding 2pi to any value at or below zero before
        /// the modulo. For example, -1 becomes about 5.283, 0 becomes 0, and 7 becomes about 0.717.
        /// Only one 2pi is added, so -7 stays negative at about -0.717.
        /// </summary>
        public static Vector3 FixRotationVector3(Vector3 rotation)
        {
            var fixedRotation = rotation;

            if (fixedRotation.X <= 0)
            {
                fixedRotation.X += MathHelper.TwoPi;
            }
            fixedRotation.X = fixedRotation.X % MathHelper.TwoPi;

            if (fixedRotation.Y <= 0)
            {
                fixedRotation.Y += MathHelper.TwoPi;
            }
            fixedRotation.Y = fixedRotation.Y % MathHelper.TwoPi;

            if (fixedRotation.Z <= 0)
            {
                fixedRotation.Z += MathHelper.TwoPi;
            }
            fixedRotation.Z = fixedRotation.Z % MathHelper.TwoPi;

            return fixedRotation;
        }

        /// <summary>
        /// True when the angle between coneDirection and the direction to the point is at most
        /// coneAngle, in radians, measured from the axis. The dot product is compared straight
        /// against the cosine, so coneDirection must be unit length for the test to mean an angle.
        /// With coneAngle pi/4 (cos about 0.707), a point 30 degrees off the axis gives 0.866 and
        /// is inside.
        /// </summary>
        public static bool PointInsideCone(Vector3 point, Vector3 coneOrigin, Vector3 coneDirection, double coneAngle, float length)
        {
            // localPoint represents the point translated as it would be if the cone's origin point was (0,0,0)
            // if we choose to use the length to determine inside the cone, first see if the distance to the point
            // is greater than our cone length parameter
            if (length > 0)
            {
                float distance = (point - coneOrigin).Length();
                if (distance > length)
                    return false;
            }
            Vector3 localPoint = Vector3.Normalize(point - coneOrigin);
            // Compute the dot product between the cone direction and the world's position
            double result = Vector3.Dot(coneDirection, localPoint);

            // Check the range to see if it's within the parameter
            return (result >= Math.Cos(coneAngle));
        }

        public static bool PointInsideCone(Vector3 point, Vector3 coneOrigin, Vector3 coneDirection, double coneAngle)
        {
            return PointInsideCone(point, coneOrigin, coneDirection, coneAngle, 0f);
        }

        /// <summary>
        /// Rounds toward zero: 2.7 gives 2 and -2.7 gives -2. Zero, and NaN (which fails both
        /// comparisons), are returned unchanged.
        /// </summary>
        public static float Truncate(float value)
        {
            if (value > 0)
            {
                return (float)Math.Floor(value);
            }
            else if (value < 0)
            {
                return (float)Math.Ceiling(value);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Inclusive at both ends; if minValue is greater than maxValue, nothing passes.
        /// </summary>
        public static bool Between(float value, float minValue, float maxValue)
        {
            return value >= minValue && value <= maxValue;
        }

        /// <summary>
        /// Inclusive tolerance test: 9.95 against a target of 10 with fuzz 0.1 passes because 9.9
        /// &lt;= 9.95 &lt;= 10.1.
        /// </summary>
        public static bool EqualFuzzy(float value, float targetValue, float fuzz)
        {
            return Between(value, targetValue - fuzz, targetValue + fuzz);
        }

        /// <summary>
        /// Over 0 to 1 this maps 0 to 255 and 1 to 0. The cast truncates, so 0.5 gives 127.5, which
        /// becomes 127.
        /// </summary>
        public static Byte TransitionFloatToAlphaByte(float position)
        {
            return (byte)(255 - (position * 255.0f));
        }

        /// <summary>
        /// Each axis is sprung on its own by the float overload, with the same stiffness, damping
        /// and mass.
        /// </summary>
        public static Vector3 ApplySpringPhysicsToVelocity(GameTime gameTime, Vector3 currentVelocity, Vector3 currentPosition, Vector3 desiredPosition, float stiffness, float damping, float mass)
        {
            var newVelocity = currentVelocity;

            newVelocity.X = ApplySpringPhysicsToVelocity(gameTime, currentVelocity.X, currentPosition.X, desiredPosition.X, stiffness, damping, mass);
            newVelocity.Y = ApplySpringPhysicsToVelocity(gameTime, currentVelocity.Y, currentPosition.Y, desiredPosition.Y, stiffness, damping, mass);
            newVelocity.Z = ApplySpringPhysicsToVelocity(gameTime, currentVelocity.Z, currentPosition.Z, desiredPosition.Z, stiffness, damping, mass);

            return newVelocity;
        }

        /// <summary>
        /// Computes -stiffness times the displacement minus damping times the velocity, divides by
        /// mass, and adds the result to the velocity. With stiffness 2, damping 0.5, mass 1,
        /// velocity 1, position 3 and target 1: distance 2, acceleration -4.5, new velocity -3.5. A
        /// mass of zero gives an infinite or NaN result.
        /// </summary>
        public static float ApplySpringPhysicsToVelocity(GameTime gameTime, float currentVelocity, float currentPosition, float desiredPosition, float stiffness, float damping, float mass)
        {
            var elapsedTimeSeconds = gameTime.ElapsedGameTime.TotalSeconds;

            // Displacements under 0.0001 count as zero, so the spring stops pulling near the
            // target while damping still slows the velocity.
            var distance = MathHelperExtended.NearZero(currentPosition - desiredPosition, 0.0001f);

            var initialAcceleration = -stiffness * distance - damping * currentVelocity;
            var acceleration = initialAcceleration / mass;

            var newVelocity = currentVelocity + acceleration;

            return newVelocity;
        }
    }
}
