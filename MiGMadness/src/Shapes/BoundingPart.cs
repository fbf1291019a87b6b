using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MiGMadness.Shapes
{
    /// <summary>
    /// One collision part: a proximity sphere enclosing a set of detail spheres, all in the part's
    /// local space, plus the bone transform that places the part in its model. Transform moves them
    /// into the world; two parts collide when any of their detail spheres touch.
    /// </summary>
    public class BoundingPart
    {
        private BoundingSphere _proximitySphere;
        private BoundingSphere[] _spheres;
        private Matrix _boneTransform;
        private Matrix _transform;

        private BoundingSphere _proximitySphereTransformed;
        private List<BoundingSphere> _boundingSpheresTransformed;
        /// <summary>
        /// An optimized transform moves only the proximity sphere; the detail spheres follow the
        /// first time they are needed.
        /// </summary>
        private bool _spheresOutOfDate;

        public BoundingPart(BoundingSphere proximitySphere, BoundingSphere[] spheres, Matrix boneTransform, string name, Color colour)
        {
            _proximitySphere = proximitySphere;
            _spheres = spheres;
            _boneTransform = boneTransform;
            _boundingSpheresTransformed = new List<BoundingSphere>(spheres.Length);
            Name = name;
            Colour = colour;

            Transform(Matrix.Identity, false);
        }

        public string Name { get; private set; }

        public Color Colour { get; private set; }

        public BoundingSphere ProximitySphereTransformed
        {
            get { return _proximitySphereTransformed; }
        }

        public List<BoundingSphere> BoundingSpheresTransformed
        {
            get
            {
                UpdateSpheres();
                return _boundingSpheresTransformed;
            }
        }

        /// <summary>
        /// The copy shares the untransformed spheres, which never change, and is transformed on its
        /// own from then on.
        /// </summary>
        public BoundingPart Clone()
        {
            return new BoundingPart(_proximitySphere, _spheres, _boneTransform, Name, Colour);
        }

        public void Transform(Matrix world, bool optimize)
        {
            _transform = _boneTransform * world;
            _proximitySphereTransformed = _proximitySphere.Transform(_transform);
            _spheresOutOfDate = true;

            if (!optimize)
            {
                UpdateSpheres();
            }
        }

        private void UpdateSpheres()
        {
            if (_spheresOutOfDate)
            {
                _boundingSpheresTransformed.Clear();
                for (int i = 0; i < _spheres.Length; i++)
                {
                    _boundingSpheresTransformed.Add(_spheres[i].Transform(_transform));
                }
                _spheresOutOfDate = false;
            }
        }

        public bool Intersects(BoundingPart other)
        {
            if (!_proximitySphereTransformed.Intersects(other._proximitySphereTransformed))
            {
                return false;
            }

            List<BoundingSphere> otherSpheres = other.BoundingSpheresTransformed;
            foreach (BoundingSphere sphere in BoundingSpheresTransformed)
            {
                for (int i = 0; i < otherSpheres.Count; i++)
                {
                    if (sphere.Intersects(otherSpheres[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool Intersects(BoundingSphere boundingSphere)
        {
            if (!_proximitySphereTransformed.Intersects(boundingSphere))
            {
                return false;
            }

            foreach (BoundingSphere sphere in BoundingSpheresTransformed)
            {
                if (sphere.Intersects(boundingSphere))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
