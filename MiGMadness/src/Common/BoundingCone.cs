/*
 * Holds a cone as origin, axis, angle and length, and answers point containment by passing all
 * four fields to MathHelperExtended.PointInsideCone.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.Common
{
    public struct BoundingCone
    {
        public Vector3 Origin;
        public Vector3 Axis;
        public float Angle;
        public float Length;

        public BoundingCone(Vector3 origin, Vector3 axis, float angle, float length)
        {
            Origin = origin;
            Axis = axis;
            Angle = angle;
            Length = length;
        }

        /// <summary>
        /// Leaves Length at 0; what a zero length means is decided by PointInsideCone.
        /// </summary>
        public BoundingCone(Vector3 origin, Vector3 axis, float angle)
            : this(origin, axis, angle, 0)
        { }

        public bool Intersects(Vector3 point)
        {
            return MathHelperExtended.PointInsideCone(point, Origin, Axis, Angle, Length);
        }
    }
}
