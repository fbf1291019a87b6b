/*
 * Abstract base for drawable shapes, holding visibility, desaturation, opacity, render style and
 * world matrix settings. The constructor calls Create, which calls OnCreateDevice, which calls
 * AnalyseShape. All three are virtual, so derived overrides run from the base constructor before
 * any derived constructor body, and they must not rely on state set in those bodies. Disposal
 * follows the standard pattern: Dispose calls Dispose(true), and the finalizer calls
 * Dispose(false).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Shapes
{
    using System;

    public abstract class Shape : IDisposable
    {
        private bool _visible = true;
        private float _desaturation = 1.0f; // 100%
        private float _opacity = 1.0f;      // 100%
        private float _scaleModifier = 1.0f;

        private RenderStyle _renderStyle;

        protected readonly Vector3 ColorWhiteV3 = Color.White.ToVector3();

        protected Matrix _worldMatrix;

        public Shape()
        {
            Create();
        }

        public RenderStyle RenderStyle
        {
            get { return _renderStyle; }
            set { _renderStyle = value; }
        }

        public Matrix WorldMatrix
        {
            get { return _worldMatrix; }
            set { _worldMatrix = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public float Desaturation
        {
            get { return _desaturation; }
            set { _desaturation = value; }
        }

        public float Opacity
        {
            get { return _opacity; }
            set { _opacity = value; }
        }

        public virtual void Dispose()
        {
            Dispose(true);
            // Suppressing finalization skips ~Shape once resources have been released explicitly.
            GC.SuppressFinalize(this);
        }

        #region DirectX Methods
        public virtual void Create()
        {
            OnCreateDevice();
        }

        public virtual void AnalyseShape()
        {
        }

        /// <summary>
        /// Returns null unless a derived shape overrides it, so callers must allow for a shape with
        /// no parts.
        /// </summary>
        public virtual BoundingPartList GetBoundingParts()
        {
            return null;
        }

        public virtual void Render()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        #endregion

        public virtual void OnCreateDevice()
        {
            AnalyseShape();
        }

        protected virtual void Dispose(bool all)
        {
        }

        ~Shape()
        {
            Dispose(false);
        }
    }
}
