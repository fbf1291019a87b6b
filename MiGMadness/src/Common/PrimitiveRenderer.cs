/*
 * Draws single coloured line segments in 3D through a PrimitiveBatch built on the game's graphics
 * device. The batch is created at construction and can be rebuilt by calling OnCreateDevice again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Common
{
    public class PrimitiveRenderer
    {
        private PrimitiveBatch _primitiveBatch;

        public PrimitiveRenderer()
        {
            OnCreateDevice();
        }

        /// <summary>
        /// Free and re-allocate per-device resources.
        /// </summary>
        public void OnCreateDevice()
        {
            // Reads MiGMadnessGame.Instance.GraphicsDevice, so the game instance and its device
            // must exist before this runs.
            _primitiveBatch = new PrimitiveBatch(MiGMadnessGame.Instance.GraphicsDevice);
        }

        /// <summary>
        /// Draw a wire frame line.
        /// </summary>
        public void DrawLine(Vector3 startPos, Vector3 endPos, Color color)
        {
            // Each call opens and closes its own batch holding exactly two vertices, which makes
            // one line.
            _primitiveBatch.Begin(PrimitiveType.LineList);
            _primitiveBatch.AddVertex(startPos, color);
            _primitiveBatch.AddVertex(endPos, color);
            _primitiveBatch.End();
        }
    }
}
