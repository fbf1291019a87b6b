/*
 * A scene-graph node that is itself a List of child SceneItems, carrying position, velocity,
 * orientation, life, an optional Shape and bounding parts. Add links each child to its parent and
 * to a Root. Update and Render walk the tree, and each node checks its own RenderUpdateBehavior
 * flags to decide whether to act for itself and whether to visit its children. Update moves
 * Position by velocity (plus gravity), builds the world matrix from the stored orientation matrix,
 * and pushes it into the bounding parts and Shape. Damage and Kill lower Life and raise
 * OnSceneItemDies, and Dispose tears down the shape, the children and the node's SpriteBatch.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Common;
using MiGMadness.Shapes;
using System;

namespace MiGMadness
{
    public class SceneItem : List<SceneItem>, IPoolable, IDisposable
    {
        #region Private Variables
        private bool _recycled;
        private bool _stopped;
        private float _desaturation;
        private SpriteBatch _batch;
        private bool _isAffectedByGravity;
        private string _name;
        private Matrix _orientationMatrix;
        private Matrix _worldMatrix;
        /// <summary>
        /// Added to velocity only while a frame is integrated and never stored into it, so gravity
        /// acts as a fixed downward drift of 1 unit per second rather than an acceleration.
        /// </summary>
        private Vector3 _gravity = Vector3.Down * 1f;
        private Vector3 _velocity = Vector3.Zero;
        private float _life = 1f;
        private float _opacity = 1f;
        public SceneItem Parent;
        public Vector3 Position;
        public float Radius;
        public bool RecalcOrientationMatrixOnUpdate = true;
        /// <summary>
        /// Bit flags tested with (value &amp; flag) == flag, so one combined value can enable
        /// RenderSelf, RenderChildren, UpdateSelf and UpdateChildren together.
        /// </summary>
        private SceneItemRenderUpdateBehavior _renderUpdateBehavior = SceneItemRenderUpdateBehavior.RenderAllAndUpdateAll;
        /// <summary>
        /// Top node of the tree this item was added under; it stays null on a node never passed to
        /// Add.
        /// </summary>
        protected SceneItem Root;
        private BoundingPartList _boundingParts;

        #endregion

        #region Special Matrix Vectors

        public Vector3 InitialCenter = Vector3.Zero;
        public Vector3 InitialRotation = Vector3.Zero;
        public Vector3 Rotation = Vector3.Zero;
        public Vector3 RotationalCenter = Vector3.Zero;
        public Vector3 Scale = new Vector3(1f, 1f, 1f);

        #endregion

        #region Shape

        private Shape _shape;
        public Shape Shape
        {
            get { return _shape; }
            set { _shape = value; }
        }
        public Vector3 Velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        #endregion

        #region Constructor Declarations
        public SceneItem()
        {
            // Leaves Shape and bounding parts null; this constructor does not consult GetShape.
            _batch = new SpriteBatch(MiGMadnessGame.Instance.GraphicsDevice);
        }
        public SceneItem(Shape shape, Vector3 initialPosition)
        {
            Shape = shape;
            // With no shape given, the GetShape override only supplies bounding parts. The Shape
            // property stays null, so this item neither updates nor renders a shape.
            if (Shape == null)
            {
                shape = GetShape();
                if (shape != null)
                    this._boundingParts = shape.GetBoundingParts();
            }
            else
            {
                this._boundingParts = Shape.GetBoundingParts();
            }
            Position = initialPosition;
            _batch = new SpriteBatch(MiGMadnessGame.Instance.GraphicsDevice);
        }
        public SceneItem(Shape shape)
        {
            Shape = shape;
            if (Shape == null)
            {
                shape = GetShape();
                if (shape != null)
                    this._boundingParts = shape.GetBoundingParts();
            }
            else
            {
                _boundingParts = Shape.GetBoundingParts();
            }
            _batch = new SpriteBatch(MiGMadnessGame.Instance.GraphicsDevice);
        }
        public SceneItem(Vector3 initialPosition)
        {
            // Same GetShape fallback as above, so this constructor never sets Shape.
            Shape shape = GetShape();
            if (shape != null)
                this._boundingParts = shape.GetBoundingParts();
            Position = initialPosition;
            _batch = new SpriteBatch(MiGMadnessGame.Instance.GraphicsDevice);
        }
        #endregion

        #region Property Declarations

        public bool Stopped
        {
            get { return this._stopped; }
            set { this._stopped = value; }
        }
        public Matrix OrientationMatrix
        {
            get { return _orientationMatrix; }
            set { _orientationMatrix = value; }
        }
        public Matrix WorldMatrix
        {
            get { return _worldMatrix; }
            set { _worldMatrix = value; }
        }
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        public float Life
        {
            get { return this._life; }
            set { this._life = value; }
        }
        public bool IsAlive
        {
            get { return this._life > 0f; }
        }
        public bool IsAffectedByGravity
        {
            get { return this._isAffectedByGravity; }
            set { this._isAffectedByGravity = value; }
        }
        protected SpriteBatch spriteBatch
        {
            get
            {
                // Reads after Dispose has nulled the batch get a freshly created one instead of
                // null.
                if (_batch == null)  //if disposed, recreate
                {
                    _batch = new SpriteBatch(MiGMadnessGame.Instance.GraphicsDevice);
                }
                return this._batch;
            }
        }
        public BoundingPartList BoundingParts
        {
            get { return this._boundingParts; }
        }
        public void InitSimpleBoundingParts()
        {
            // Replaces any existing bounding parts with one unit sphere at the local origin, which
            // the world matrix then transforms like any other part.
            _boundingParts = new BoundingPartList();
            BoundingSphere bs = new BoundingSphere(Vector3.Zero, 1);
            BoundingPart bp = new BoundingPart(bs, new BoundingSphere[] { bs }, 
                Matrix.CreateTranslation(0, 0, 0), "Simple", Color.Black);   
            _boundingParts.Add(bp);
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
        public bool Recycled
        {
            get { return this._recycled; }
            set { this._recycled = value; }
        }
        /// <summary>
        /// The functionality of RenderUpdateBehavior can be better served
        /// by creating a derivative of SceneItem for each case by simply
        /// allowing and implementing them to completely override CalcOrientationMatrix, Render, and Update
        /// </summary>
        public SceneItemRenderUpdateBehavior RenderUpdateBehavior
        {
            get { return this._renderUpdateBehavior; }
            set { this._renderUpdateBehavior = value; }
        }
        #endregion

        #region OnXXX Event Methods
        //for a base class to implement
        //this can be overridden in place of specifying a shape in the constructor (e.g. when instantiating via XNA's Content Manager)
        public virtual Shape GetShape()
        {
            return null;
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public event SceneItemDiesEventDelegate OnSceneItemDies;
        public event SceneItemDyingEventDelegate OnSceneItemDying;

        #endregion

        #region Overload of List<Items>

        /// <summary>
        /// Hides List.Add rather than overriding it, so it runs only when called through a
        /// SceneItem-typed reference. Root is copied at the moment of the Add: a child added to a
        /// top node gets that node as Root, and children already under the child keep whatever Root
        /// they had.
        /// </summary>
        public void Add(SceneItem childItem)
        {
            childItem.Parent = this;
            if (this.Root == null)
            {
                childItem.Root = this;
            }
            else
            {
                childItem.Root = this.Root;
            }
            base.Add(childItem);
        }

        #endregion

        #region Update Logic

        public virtual void Update(GameTime gameTime)
        {

            // Self update runs position, then matrices, then the shape, so Shape.Update sees this
            // frame's world matrix.
            if ((this._renderUpdateBehavior & SceneItemRenderUpdateBehavior.UpdateSelf) == SceneItemRenderUpdateBehavior.UpdateSelf)
            {
                this.UpdatePosition(gameTime);
                this.UpdateMatricesAndBoundingParts();
                if (Shape != null)
                {
                    Shape.Update(gameTime);
                }

            }

            if ((this._renderUpdateBehavior & SceneItemRenderUpdateBehavior.UpdateChildren) == SceneItemRenderUpdateBehavior.UpdateChildren)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    SceneItem child = this[i];
                    // A child is updated only when its own flags include UpdateSelf. A child
                    // without that flag is skipped entirely, so its own children are not reached
                    // even if it has UpdateChildren.
                    if ((child.RenderUpdateBehavior & SceneItemRenderUpdateBehavior.UpdateSelf) == SceneItemRenderUpdateBehavior.UpdateSelf)
                    {
                        child.Update(gameTime);
                    }

                }
            }

        }
        public void UpdateMatricesAndBoundingParts()
        {
            // Under XNA's row-vector order the orientation applies before the translation, so the
            // item turns about its own origin and then moves to Position. _orientationMatrix is
            // not recomputed here; it holds whatever was last assigned.
            _worldMatrix = _orientationMatrix * Matrix.CreateTranslation(Position);
            if (_boundingParts != null)
            {
                _boundingParts.Transform(_worldMatrix, !MiGMadnessGame.Settings.DrawBoundingSpheres);
            }

            if (Shape != null)
            {
                // Keeps the shape drawn with the same transform the collision parts use.
                Shape.WorldMatrix = _worldMatrix;
            }

            if (_boundingParts != null && _boundingParts.Count > 0)
            {
                _boundingParts.Transform(_worldMatrix, !MiGMadnessGame.Settings.DrawBoundingSpheres);
            }
        }
        public void UpdatePosition(GameTime gameTime)
        {
            Vector3 forward;
            if (_isAffectedByGravity)
                forward = Velocity + _gravity;
            else
                forward = Velocity;
            // Euler step over the frame time: Velocity (2,0,0) with gravity on and a 0.5 s frame
            // moves Position by (1,-0.5,0).
            Position += Vector3.Multiply(forward, (float)gameTime.ElapsedGameTime.TotalSeconds);
        }
        #endregion

        #region Matrix Orientation

        public virtual Matrix CalcOrientationMatrix()
        {

            // XNA multiplies row vectors, so the factors apply left to right: InitialCenter shift,
            // initial Y, X and Z rotations, -RotationalCenter shift, scale, then live Y, X and Z
            // rotations. Scale follows the RotationalCenter shift, so that offset is scaled as
            // well. Nothing in this class calls this method or stores its result.
            Matrix computedMatrix = Matrix.CreateTranslation(InitialCenter) *
                Matrix.CreateRotationY(InitialRotation.Y) *
                Matrix.CreateRotationX(InitialRotation.X) *
                Matrix.CreateRotationZ(InitialRotation.Z) *
                Matrix.CreateTranslation(-RotationalCenter) *
                Matrix.CreateScale(Scale) *
                Matrix.CreateRotationY(Rotation.Y) *
                Matrix.CreateRotationX(Rotation.X) *
                Matrix.CreateRotationZ(Rotation.Z);


            return computedMatrix;
        }
        public virtual Vector3 CalcOrientedVelocity(Matrix orientationMatrix, float distance)
        {
            // The matrix's Backward (+Z) row is taken as the direction of travel: a 90 degree Y
            // rotation with distance 10 gives about (10,0,0).
            Vector3 orientedBackward = orientationMatrix.Backward;
            // Skips normalizing a zero row, which would give NaN; the result is then the zero
            // vector.
            if (orientedBackward != Vector3.Zero)
                orientedBackward.Normalize();

            return Vector3.Multiply(orientedBackward, distance);
        }
        public virtual Vector3 CalcOrientedForwardVector(Matrix orientationMatrix)
        {
            Vector3 orientedBackward = orientationMatrix.Backward;
            if (orientedBackward != Vector3.Zero)
                orientedBackward.Normalize();

            return orientedBackward;
        }
        public virtual Vector3 CalcOrientedUpVector(Matrix orientationMatrix)
        {
            Vector3 orientedUp = orientationMatrix.Up;
            if (orientedUp != Vector3.Zero)
                orientedUp.Normalize();

            return orientedUp;
        }

        #endregion

        #region Render Methods

        public virtual void Render()
        {

            if ((this._renderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf)
            {
                //SceneItem Overrides Shape.Render if Shape is not null
                if (Shape != null)
                {
                    // A visible Shape first gets this item's desaturation and opacity, replacing
                    // any values set on the Shape directly.
                    if (Shape.Visible)
                    {
                        Shape.Desaturation = _desaturation;
                        Shape.Opacity = _opacity;
                        Shape.Render();
                    }
                }
                if (MiGMadnessGame.Settings.DrawBoundingSpheres)
                {
                    if (this._boundingParts != null)
                    {
                        RenderBoundingParts();
                    }
                }

            }

            if ((this._renderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderChildren) == SceneItemRenderUpdateBehavior.RenderChildren)
            {
                // Unlike in Update, every child is called here, and each child checks its own
                // RenderSelf and RenderChildren flags.
                for (int i = 0; i < this.Count; i++)
                {
                    SceneItem child = this[i];
                    child.Render();
                }
            }

        }

        public void RenderBoundingParts()
        {

            for (int i = 0; i < _boundingParts.Count; i++)
            {
                BoundingPart bp = _boundingParts[i];

                BoundingSphere proximitySphere = bp.ProximitySphereTransformed;
                if (proximitySphere.Radius > 0f)
                {
                    Color color = bp.Colour;
                    Color prColor = new Color((int)(color.R / 4), (int)(bp.Colour.G / 4), (int)(bp.Colour.B / 4));
                }
                for (int j = 0; j < bp.BoundingSpheresTransformed.Count; j++)
                {
                    BoundingSphere bs = bp.BoundingSpheresTransformed[j];
                    float test = bs.Radius;
                }
            }
        }
        #endregion

        #region Collision Detection

        public static bool IsEntityCollision(IEntity item1, IEntity item2, bool invulnerablesCanCollide)
        {
            // Both entities and their bounding parts must be non-null. Invulnerability blocks the
            // pair unless invulnerablesCanCollide is true. Short-circuit && means Intersects is
            // reached only when every check passed.
            bool valid = (item1 != null) && (item1.BoundingParts != null) &&
                (item2 != null) && (item2.BoundingParts != null);

            if (invulnerablesCanCollide == false)
            {
                valid = valid && (!item1.IsInvulnerable) && (!item2.IsInvulnerable);
            }

            return valid && item1.BoundingParts.Intersects(item2.BoundingParts);
        }


        #region Damage and Killing

        public virtual void Kill()
        {
            this.Kill(null);
        }

        public virtual void Kill(IEntity killer)
        {
            // Life and the dies event change only when a live item is killed, so killing a dead
            // item raises nothing. Recycled is set on every call.
            if (this._life > 0)
            {
                this._life = 0;
                this.HandleSceneItemDies(killer);
            }
            this._recycled = true;
        }
        public virtual bool TryTakeDamage(float damage, IEntity attacker)
        {
            // Predicts without changing Life: with Life 1, damage 1.5 returns true and 0.5 returns
            // false; an already dead item always returns false.
            bool killed = false;
            if (this._life > 0)
            {
                float life = this._life - damage;
                killed = life <= 0f;
            }
            return killed;
        }
        public virtual void TakeDamage(float damage, IEntity attacker, bool allowSound)
        {
            // Damage applies only to a live item and Life clamps at 0. OnSceneItemDies is raised
            // on the hit that crosses zero, and later hits do nothing.
            if (this._life > 0)
            {
                this._life -= damage;
                if (this._life <= 0)
                {
                    this._life = 0;

                    if (attacker != null && attacker != null)
                    {
                        HandleSceneItemDies(attacker);
                    }
                    else
                    {
                        HandleSceneItemDies(null);
                    }

                }
            }
        }

        //Used by a parent to decide appropriate action when a child is being destroyed
        protected virtual void HandleChildSceneItemDying(SceneItem child, IEntity killer)
        {
            // Raises the same OnSceneItemDying event as HandleSceneItemDying, but the event args
            // name the child as the subject, with this parent as sender.
            if (OnSceneItemDying != null)
            {
                OnSceneItemDying(this, new SceneItemEventArgs(child, killer));
            }
        }

        //Handles any behavior just before self destruction in terms of triggering event and allows sound support in game classes
        protected virtual void HandleSceneItemDying(IEntity killer)
        {
            if (OnSceneItemDying != null)
            {
                OnSceneItemDying(this, new SceneItemEventArgs(this, killer));
            }
        }
        protected virtual void HandleSceneItemDies(IEntity killer)
        {
            // Kill and TakeDamage reach the dies event only through here, so an override that
            // skips base suppresses it.
            if (OnSceneItemDies != null)
            {
                OnSceneItemDies(this, new SceneItemEventArgs(this, killer));
            }
        }
        #endregion

        #endregion

        #region Drawing Text 2D and 3D

        public static Vector2 Project(Vector3 worldPosition)
        {
            Vector3 projection3D;
            Vector2 retValue;

            // Projects with the player camera and an identity world, keeping screen X and Y and
            // dropping the depth value.
            projection3D = MiGMadnessGame.EntireViewport.Project(
                worldPosition,
                MiGMadnessGame.PlayerManager.Camera.Projection,
                MiGMadnessGame.PlayerManager.Camera.View,
                Matrix.Identity);

            retValue = new Vector2(projection3D.X, projection3D.Y);

            return retValue;
        }
        public static Vector2 DrawText(MiGMadness.Common.TextContext textContext,
                                   Vector3 worldPosition, float angle, string text)
        {
            Vector2 projectedPosition2D = Project(worldPosition);
            Vector2 retValue = DrawText(textContext, projectedPosition2D, angle, text);
            return retValue;
        }
        public static Vector2 DrawText(MiGMadness.Common.TextContext textContext,
                                   Vector2 projectedPosition2D, float angle, string text)
        {
            // The angle arrives in degrees and is converted to radians; MiddleCenter centres the
            // text on the point.
            Vector2 retValue = LayoutManager.DrawText(textContext, MathHelper.ToRadians(angle), projectedPosition2D,
                              PointAlignment.MiddleCenter, text);
            return retValue;
        }


        public static Vector2 DrawComboTextOptimised(MiGMadness.Common.TextContext textContext,
                                   Vector2 projectedPosition2D, string text,
                                    MiGMadness.Common.TextContext textContext2, string text2)
        {
            Vector2 retValue = LayoutManager.DrawComboTextOptimised(textContext, projectedPosition2D,
                              PointAlignment.MiddleCenter, text, textContext2, text2);
            return retValue;
        }

        #endregion

        #region Content, Load and Instantiation

        public virtual void LoadContent()
        {
            // Creates a fresh SpriteBatch, lets the Shape rebuild its device resources, then
            // recurses so the whole subtree is loaded.
            _batch = new SpriteBatch(MiGMadnessGame.Instance.GraphicsDevice);
            if (Shape != null)
            {
                Shape.OnCreateDevice();
            }
            for (int i = 0; i < this.Count; i++)
            {
                this[i].LoadContent();
            }

        }
        public virtual void Silence()
        {
            // Does nothing beyond passing the call down; an override that skips base leaves its
            // children out.
            for (int i = 0; i < this.Count; i++)
            {
                SceneItem child = this[i];
                child.Silence();
            }
        }
        protected virtual void Dispose(bool all)
        {
            // all is true from Dispose and false from the finalizer; only the true path disposes
            // the shape and each non-null child, recursively. The SpriteBatch is disposed on both
            // paths and set to null, so the spriteBatch property can recreate it.
            if (all)
            {
                if (Shape != null)
                {
                    Shape.Dispose();
                    Shape = null;
                }
                for (int i = 0; i < this.Count; i++)
                {
                    SceneItem item = this[i];
                    if (item != null)
                    {
                        item.Dispose();
                    }
                }
            }
            if (_batch != null)
            {
                _batch.Dispose();
                _batch = null;
            }
        }
        ~SceneItem()
        {
            this.Dispose(false);
        }
        #endregion

    }
}
