/*
 * Collects colored 3D line vertices between Begin and End and draws them in batches with a
 * BasicEffect that uses the camera's view and projection. Begin fixes the primitive type and reads
 * the camera matrices. AddVertex writes into one fixed-size array and flushes it when the next
 * primitive would not fit, and End flushes whatever remains. Calls must run Begin, then AddVertex
 * any number of times, then End; calling AddVertex or End without Begin, or Begin twice, throws
 * InvalidOperationException.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Common
{
    /// <summary>
    /// Batch of primitives . 
    /// </summary>
    public class PrimitiveBatch : IDisposable
    {
        /// <summary>
        /// Vertex capacity of the array; with two vertices per line a flush starts once 498
        /// vertices are stored, so one draw holds at most 249 lines.
        /// </summary>
        const int DefaultBufferSize = 500;

        VertexPositionColor[] vertices = new VertexPositionColor[DefaultBufferSize];

        /// <summary>
        /// Index of the next free slot in vertices, reset to zero by each flush.
        /// </summary>
        int positionInBuffer;

        VertexDeclaration vertexDeclaration;

        BasicEffect _basicEffect;

        GraphicsDevice device;

        PrimitiveType primitiveType;
        int numVertsPerPrimitive;
        bool hasBegun;
        bool isDisposed;

        public PrimitiveBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }

            device = graphicsDevice;
            vertexDeclaration = VertexPositionColor.VertexDeclaration;
            // Create a basic effect to use with the PrimitiveBatch vertex types.
            _basicEffect = new BasicEffect(graphicsDevice);
            // Per-vertex color must be enabled, or the effect ignores the Color of each
            // VertexPositionColor.
            _basicEffect.VertexColorEnabled = true;
        }




        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// The declaration reference is only dropped while the effect is disposed; the isDisposed
        /// flag makes a second call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !isDisposed)
            {
                if (vertexDeclaration != null)
                {
                    vertexDeclaration = null;
                }
                if (_basicEffect != null)
                {
                    _basicEffect.Dispose();
                }

                isDisposed = true;
            }
        }


        public void Begin(PrimitiveType primitiveType)
        {
            if (hasBegun)
            {
                throw new InvalidOperationException("End must be called before Begin can be called again.");
            }

            // With these three rejected, LineList is the only type NumVertsPerPrimitive accepts;
            // any other value throws InvalidOperationException there.
            if ((primitiveType == PrimitiveType.LineStrip) ||
                (primitiveType == PrimitiveType.TriangleList) ||
                (primitiveType == PrimitiveType.TriangleStrip))
            {
                throw new NotSupportedException("The specified primitiveType is not supported by PrimitiveBatch.");
            }

            this.primitiveType = primitiveType;
            this.numVertsPerPrimitive = NumVertsPerPrimitive(primitiveType);
            // The camera matrices are copied once per Begin, so camera changes made between Begin
            // and End do not affect lines drawn in that batch.
            this._basicEffect.Projection = MiGMadnessGame.PlayerManager.Camera.Projection;
            this._basicEffect.View = MiGMadnessGame.PlayerManager.Camera.View;
            hasBegun = true;
        }



        public void AddVertex(Vector3 vertex, Color color)
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException("Begin must be called before AddVertex can be called.");
            }



            // are we starting a new primitive?
            bool beginsNewPrimitive = (positionInBuffer % numVertsPerPrimitive) == 0;

            // Checked only at the start of a primitive, so a line's two vertices never straddle a
            // flush: at positionInBuffer 498, 498 + 2 >= 500 flushes first.
            if (beginsNewPrimitive && (positionInBuffer + numVertsPerPrimitive >= vertices.Length))
            {
                // we don't have enough room in our buffer for the whole primitive, so flush the buffer
                Flush();
            }

            vertices[positionInBuffer].Position = vertex;
            vertices[positionInBuffer].Color = color;
            positionInBuffer++;
        }


        public void End()
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException("Begin must be called before End can be called.");
            }

            // Draw whatever the user wanted us to draw
            Flush();

            hasBegun = false;
        }


        private void Flush()
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException("Begin must be called before Flush can be called.");
            }

            // Nothing has been stored, so no draw call is issued.
            if (positionInBuffer == 0)
            {
                return;
            }

                // How many complete primitives are stored in the current buffer?
                int primitiveCount = positionInBuffer / numVertsPerPrimitive;


                // Applying the pass binds the effect's matrices and vertex coloring to the device
                // before the draw.
                _basicEffect.CurrentTechnique.Passes[0].Apply();
                // primitiveCount is positionInBuffer / 2, so an odd leftover vertex is not drawn
                // and is discarded when the position resets to zero.
                device.DrawUserPrimitives(primitiveType, vertices, 0, primitiveCount);

            positionInBuffer = 0;
        }


        /// <summary>
        /// Maps a primitive type to its vertex count; only LineList (2) is mapped.
        /// </summary>
        static int NumVertsPerPrimitive(PrimitiveType primitive)
        {
            int numVertsPerPrimitive;
            switch (primitive)
            {
            case PrimitiveType.LineList:
                numVertsPerPrimitive = 2;
                break;
            default:
                throw new InvalidOperationException("primitive is not valid");
            }
            return numVertsPerPrimitive;
        }
    }
}
