/*
 * Wraps an XNA Model for collision use. AnalyseShape caches each bone's absolute transform, and
 * GetBoundingParts turns per-mesh sphere descriptions into bounding spheres in mesh coordinates;
 * the descriptions are stored in a unit space relative to each mesh's own bounding sphere. The
 * names, colours and sphere pieces are parallel arrays indexed by mesh, so each needs at least as
 * many entries as the model has meshes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Shapes
{
    public class ModelShape : Shape
    {
        private string[] _boundingPartNames;

        private Color[] _boundingSphereColours;

        /// <summary>
        /// One row per mesh; in each Vector4, X, Y and Z are 0-to-1 positions across the mesh's
        /// bounding cube and W is a fraction of its radius.
        /// </summary>
        private Vector4[][] _boundingSpherePieces;

        private Matrix[] _boneTransforms;
        private Model _model;

        public ModelShape()
        {
        }

        protected Model Model
        {
            get { return _model; }
            set { _model = value; }
        }

        protected Matrix[] BoneTransforms
        {
            get { return _boneTransforms; }
            set { _boneTransforms = value; }
        }

        public string[] BoundingPartNames
        {
            get { return _boundingPartNames; }
            set { _boundingPartNames = value; }
        }

        protected Color[] BoundingSphereColours
        {
            get { return _boundingSphereColours; }
            set { _boundingSphereColours = value; }
        }

        public Vector4[][] BoundingSpherePieces
        {
            get { return _boundingSpherePieces; }
            set { _boundingSpherePieces = value; }
        }

        public override void Create()
        {
            base.Create();
        }

        public override void OnCreateDevice()
        {
            base.OnCreateDevice();
        }

        public override void AnalyseShape()
        {
            GetBoneTransforms();
            base.AnalyseShape();
        }

        private void GetBoneTransforms()
        {
            // The model must be set before this runs, since its bone count sizes the array;
            // CopyAbsoluteBoneTransformsTo combines each bone with its parents, so every entry is
            // relative to the model root.
            _boneTransforms = new Matrix[_model.Bones.Count];
            _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);
        }

        public override BoundingPartList GetBoundingParts()
        {
            var partList = new BoundingPartList();
            for (var meshIndex = 0; meshIndex < _model.Meshes.Count; meshIndex++)
            {
                var mesh = _model.Meshes[meshIndex];
                var boundingSpheres = new BoundingSphere[_boundingSpherePieces[meshIndex].Length];
                var sphereIndex = 0;
                foreach (Vector4 unitSphere in _boundingSpherePieces[meshIndex])
                {
                    var radius = unitSphere.W * mesh.BoundingSphere.Radius;
                    // Each axis interpolates across the span of the mesh sphere: for center
                    // (0,0,0), radius 10 and piece (0.5, 1, 0, 0.2), the sphere sits at (0, 10,
                    // -10) with radius 2.
                    var x = MathHelper.Lerp(
                        mesh.BoundingSphere.Center.X - mesh.BoundingSphere.Radius,
                        mesh.BoundingSphere.Center.X + mesh.BoundingSphere.Radius,
                        unitSphere.X);
                    var y = MathHelper.Lerp(
                        mesh.BoundingSphere.Center.Y - mesh.BoundingSphere.Radius,
                        mesh.BoundingSphere.Center.Y + mesh.BoundingSphere.Radius,
                        unitSphere.Y);
                    var z = MathHelper.Lerp(
                        mesh.BoundingSphere.Center.Z - mesh.BoundingSphere.Radius,
                        mesh.BoundingSphere.Center.Z + mesh.BoundingSphere.Radius,
                        unitSphere.Z);
                    var translation = new Vector3(x, y, z);
                    boundingSpheres[sphereIndex] = new BoundingSphere(translation, radius);
                    sphereIndex++;
                }
                // The part takes the whole-mesh sphere, the derived spheres and the absolute
                // transform of the mesh's parent bone.
                var boundingPart = new BoundingPart(mesh.BoundingSphere, boundingSpheres, _boneTransforms[mesh.ParentBone.Index], _boundingPartNames[meshIndex], _boundingSphereColours[meshIndex]);
                partList.Add(boundingPart);
            }
            return partList;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
