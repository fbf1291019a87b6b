/*
 * Lifts a Vector2 into a Vector3 on the XY plane, with Z set to 0.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public static class XnaHelper
    {
        public static Vector3 Vector2ToVector3(Vector2 vector2)
        {
            return new Vector3(vector2.X, vector2.Y, 0);
        }
    }
}
