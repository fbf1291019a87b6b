/*
 * Base for a game screen. It owns a root scene item, a SpriteBatch for the current graphics
 * device, and an optional overlay screen that is updated and rendered after it. Update and Render
 * do nothing while Visible is false, which also stops the overlay. Shutdown and Dispose both
 * release the overlay, batch and scene and null the fields, so whichever runs second finds nothing
 * left to release.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using MiGMadness.SceneGraph;
#endregion

namespace MiGMadness
{
    public abstract class Screen : IDisposable
    {
        #region Fields

        public SceneItem Scene;
        public Screen Overlay = null;
        protected SpriteBatch batch;
        private Boolean _visible = true;
        private Color _clearColor = Color.CornflowerBlue;

        #endregion

        #region Properties

        public bool Visible 
        { 
            get { return _visible; } 
            set { _visible = value; }
        }
        
        public Color ClearColor
        {
            get { return _clearColor; }
            set { _clearColor = value; }
        }

        public SpriteBatch SpriteBatch { get { return batch; } }

        #endregion

        #region Methods

        #region Virtuals

        /// <summary>
        /// Needs MiGMadnessGame.Instance and its GraphicsDevice to exist already, since the
        /// SpriteBatch is built here rather than in a load step.
        /// </summary>
        public Screen()
        {
            Scene = new SceneItem();

            // We initialize this here because LoadContent will be called at the right time
            batch = new SpriteBatch(MiGMadnessGame.Instance.GraphicsDevice);
        }

        /// <summary>
        /// This method should be overridden to
        /// initialize any data e.g. resets
        /// </summary>
        public virtual void Initialize()
        {
            // Overrides that skip the base call also skip InitCamera.
            InitCamera();
        }

        public virtual void InitCamera()
        {
        }

        /// <summary>
        /// The scene is updated first, and the returned state comes only from the overlay. Without
        /// an overlay, or while the screen is hidden, the result is always GameState.None.
        /// </summary>
        public virtual GameState Update(GameTime gameTime)
        {
            if (_visible)
            {
                Scene.Update(gameTime);

                if (this.Overlay != null)
                {
                    return Overlay.Update(gameTime);
                }
                else
                {
                    return GameState.None;
                }
            }
            else
            {
                return GameState.None;
            }
        }

        public virtual void Render()
        {
            if (_visible)
            {
                // The scene renders first and the overlay after it within the same call.
                Scene.Render();

                if (this.Overlay != null)
                {
                    Overlay.Render();
                }
            }
        }

        public virtual void Shutdown()
        {
            // The overlay is shut down recursively before it is dropped, so a chain of overlays is
            // released starting from the nearest one.
            if (Overlay != null)
            {
                Overlay.Shutdown();
                Overlay = null;
            }

            if (batch != null)
            {
                batch.Dispose();
                batch = null;
            }

            if (Scene != null)
            {
                Scene.Dispose();
                Scene = null;
            }
        }

        /// <summary>
        /// Recreates the sprite batch for the device.
        /// </summary>
        public virtual void OnCreateDevice()
        {
            // Replaces the batch with one built for the game's current GraphicsDevice.
            batch = new SpriteBatch(MiGMadnessGame.Instance.GraphicsDevice);
        }

        protected virtual void Dispose(bool all)
        {
            if (batch != null)
            {
                batch.Dispose();
                batch = null;
            }

            if (Scene != null)
            {
                Scene.Dispose();
                Scene = null;
            }

            if (Overlay != null)
            {
                Overlay.Dispose();
                Overlay = null;
            }
        }

        /// <summary>
        /// Dispose and finalization support
        /// </summary>
        public virtual void Dispose()
        {
            // SuppressFinalize stops the finalizer from running Dispose(false) once disposal has
            // been done explicitly.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Finalizer that simply calls our Dispose method
        ~Screen()
        {
            Dispose(false);
        }
        #endregion

        #endregion
    }
}
