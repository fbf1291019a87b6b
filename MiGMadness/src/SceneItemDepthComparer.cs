/*
 * Two comparers that sort SceneItems from largest key to smallest: one uses Z alone, the other
 * uses squared distance to a fixed camera position, so the farthest item comes first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public class SceneItemDepthComparer : IComparer<SceneItem>
    {
        #region IComparer<SceneItem> Members

        public int Compare(SceneItem c1, SceneItem c2)
        {
            float c1Depth = c1.Position.Z;
            float c2Depth = c2.Position.Z;
            // Negating the result reverses the order, so an item at Z 40 sorts before one at Z 1.
            return -c1Depth.CompareTo(c2Depth);
        }

        #endregion
    }

    public class SceneItemDepthCamComparer : IComparer<SceneItem>
    {
        /// <summary>
        /// Captured once at construction, so later camera moves do not change the ordering.
        /// </summary>
        private Vector3 _camPosition;

        public SceneItemDepthCamComparer(Vector3 camPosition)
        {
            _camPosition = camPosition;
        }

        public int Compare(SceneItem c1, SceneItem c2)
        {
            // Squared distance keeps the same order as true distance without taking a square root.
            float c1Depth = Vector3.DistanceSquared(c1.Position, _camPosition);
            float c2Depth = Vector3.DistanceSquared(c2.Position, _camPosition);
            return -c1Depth.CompareTo(c2Depth);
        }
    }
}
