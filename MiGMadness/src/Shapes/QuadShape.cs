/*
 * Abstract shape base that owns a vertex buffer and declaration and can build a flat grid of white
 * triangles in local space. Dispose releases both fields and sets them to null, so repeated calls
 * do nothing more.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MiGMadness.Shapes
{
    /// <summary>
    /// Base class for doing basic quad drawing for a number of shapes.
    /// </summary>
    public abstract class QuadShape : Shape
    {
        #region Protected Fields
        protected VertexBuffer buffer;
        protected VertexDeclaration vertexDecl;
        #endregion Protected Fields


        #region Protected Destructors
        protected override void Dispose(bool all)
        {
            if (buffer != null)
            {
                buffer.Dispose();
                buffer = null;
            }
            if (vertexDecl != null)
            {
                vertexDecl.Dispose();
                vertexDecl = null;
            }
        }
        #endregion Protected Destructors


        #region Destructors
        ~QuadShape()
        {
            Dispose(false);
        }
        #endregion Destructors


        #region Constructors
        public QuadShape() { }
        #endregion Constructors


        #region Public Methods
        /// <summary>
        /// Creates a flat plane in local space
        /// </summary>
        public VertexBuffer Plane(int Columns, int Rows)
        {
            // This local buffer shadows the field, so it is returned to the caller instead of
            // being released by Dispose; each grid cell needs six vertices because its triangles
            // share none.
            VertexBuffer buffer = new VertexBuffer(MiGMadnessGame.Instance.GraphicsDevice, typeof(VertexPositionColor), Columns * Rows * 6, BufferUsage.WriteOnly);
            VertexPositionColor[] vertices = new VertexPositionColor[Columns * Rows * 6];

            int count = 0;
            // y walks Columns and becomes the X coordinate, and x walks Rows and becomes Y, so the
            // grid spans 0 to 1 on both axes.
            for (int y = 0; y < Columns; y++)
            {
                for (int x = 0; x < Rows; x++)
                {
                    // Each cell is two triangles, (0,0)-(1,0)-(1,1) and (0,0)-(1,1)-(0,1) in cell
                    // corners; with Columns 2 and Rows 1, the second cell's corners are (0.5,0),
                    // (1,0), (1,1) and (0.5,1).
                    vertices[count] = new VertexPositionColor(new Vector3((float)y / Columns, (float)x / Rows, 0f), Color.White);
                    vertices[count + 1] = new VertexPositionColor(new Vector3((float)(y + 1) / Columns, (float)x / Rows, 0f), Color.White);
                    vertices[count + 2] = new VertexPositionColor(new Vector3((float)(y + 1) / Columns, (float)(x + 1) / Rows, 0f), Color.White);
                    vertices[count + 3] = new VertexPositionColor(new Vector3((float)y / Columns, (float)x / Rows, 0f), Color.White);
                    vertices[count + 4] = new VertexPositionColor(new Vector3((float)(y + 1) / Columns, (float)(x + 1) / Rows, 0f), Color.White);
                    vertices[count + 5] = new VertexPositionColor(new Vector3((float)y / Columns, (float)(x + 1) / Rows, 0f), Color.White);
                    count += 6;
                }
            }

            // The buffer is WriteOnly, so the data is uploaded once, here.
            buffer.SetData(vertices);
            return buffer;
        }
        #endregion Public Methods
    }

}
