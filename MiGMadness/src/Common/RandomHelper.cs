/*
 * Wraps one shared static Random behind helpers for ranged ints and floats, random sign flips, and
 * random unit-direction or ranged vectors. Every method draws from the same generator, so
 * replacing it through Rand changes all later results.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness.Common
{
    public class RandomHelper
    {
        #region Private Fields
        private static Random _rand;
        #endregion Private Fields


        #region Constructors
        /// <summary>
        /// Static constructor
        /// </summary>
        static RandomHelper()
        {
            DateTime now = DateTime.Now;
            // The seed is the current second plus the current hour, so it falls in the range 0 to
            // 82.
            _rand = new Random(Convert.ToInt32(now.Second + DateTime.Now.Hour));
        }
        #endregion Constructors


        #region Public Properties

        public static Random Rand
        {
            get { return RandomHelper._rand; }
            set { RandomHelper._rand = value; }
        }

        #endregion Properties


        #region Public Methods
        public static int GetRandomInt(int min, int max)
        {
            // Random.Next excludes max, so GetRandomInt(1, 4) returns 1, 2 or 3.
            return _rand.Next(min, max);
        }

        public static float GetRandomFloat(float min, float max)
        {

            // NextDouble is in [0, 1), so the result lies in [min, max); for example, min 2, max 6
            // and a draw of 0.25 give 3.
            return (float)_rand.NextDouble() * (max - min) + min;
        }

        public static float GetNegate()
        {
            return GetNegate(0.5f);
        }

        public static int GetNegate(float chanceOfNegative)
        {
            int negate = 1;

            // The draw is in [0, 1), so a chance of 0 never negates and a chance of 1 always does;
            // 0.25 gives -1 about a quarter of the time.
            if (GetRandomFloat(0, 1f) < chanceOfNegative)
            {
                negate = -1;
            }

            return negate;
        }

        public static Vector3 GetRandomVector3()
        {
            Vector3 output = new Vector3();

            output.X = GetRandomFloat(-1f, 1);
            output.Y = GetRandomFloat(-1f, 1);
            output.Z = GetRandomFloat(-1f, 1);

            // An exactly zero vector cannot be normalized, so it is redrawn; otherwise the result
            // has length 1.
            if (output == Vector3.Zero)
            {
                output = GetRandomVector3();
            }
            else
            {
                output.Normalize();
            }

            return output;
        }

        public static Vector2 GetRandomVector2()
        {
            Vector2 output = new Vector2();

            output.X = GetRandomFloat(-1f, 1);
            output.Y = GetRandomFloat(-1f, 1);

            if (output == Vector2.Zero)
            {
                output = GetRandomVector2();
            }
            else
            {
                output.Normalize();
            }

            return output;
        }

        public static Vector3 GetRandomVector3(Vector3 minParts, Vector3 maxParts, bool preventZero)
        {
            Vector3 output = new Vector3();

            output.X = GetRandomFloat(minParts.X, maxParts.X);
            output.Y = GetRandomFloat(minParts.Y, maxParts.Y);
            output.Z = GetRandomFloat(minParts.Z, maxParts.Z);

            // Components are not normalized here; with preventZero, an all-zero result is redrawn
            // with the same bounds.
            if ((preventZero == true) && output == Vector3.Zero)
            {
                output = GetRandomVector3(minParts, maxParts, true);
            }
            return output;
        }
        #endregion Public Methods
    }
}
