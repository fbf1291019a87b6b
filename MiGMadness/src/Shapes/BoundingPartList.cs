/*
 * Holds the bounding parts that together make up one shape and answers collision tests for the
 * whole set. Each query asks the parts in turn and reports a hit as soon as any single part
 * intersects the target. An empty list therefore never collides. Transform hands a world matrix to
 * every part so the set can follow the shape before it is tested. Clone builds a new list from
 * each part's own Clone.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Shapes
{
    public class BoundingPartList : List<BoundingPart>
    {
        public BoundingPartList()
        {
        }

        /// <summary>
        /// Part order is kept. The result is a separate list object, so adding or removing parts on
        /// it leaves this list unchanged.
        /// </summary>
        public BoundingPartList Clone()
        {
            BoundingPartList boundingPartList = new BoundingPartList();

            for (int i = 0; i < this.Count; i++)
            {
                BoundingPart boundingPart = this[i];
                boundingPartList.Add(
                    boundingPart.Clone());
            }

            return boundingPartList;
        }

        /// <summary>
        /// Parts are compared pairwise, one from each list, so with 3 parts here and 4 there at
        /// most 12 tests run. A hit leaves only the inner loop, so the outer loop still visits the
        /// remaining parts, but result stays true.
        /// </summary>
        public bool Intersects(
            BoundingPartList boundingParts)
        {
            // Assume no collision.
            bool result = false;

            // Check all BoundingParts of this for intersection...
            for (int i = 0; i < this.Count; i++)
            {
                // ... with ALL BoundingParts of other.
                BoundingPart currentBoundingPart =
                    this[i];
                String currentBoundingPartName =
                    currentBoundingPart.Name;
                for (int x = 0; x < boundingParts.Count; x++)
                {
                    BoundingPart boundingPart = boundingParts[x];
                    String boundingPartName = boundingPart.Name;
                    if (currentBoundingPart.Intersects(
                        boundingPart))
                    {
                        result = true;
                        break;
                    }
                }
            }

            // Return whether a collision has occured.
            return result;
        }

        public bool Intersects(
            BoundingPart boundingPart)
        {
            // Assume no collision.
            bool result = false;

            // Check all BoundingParts of this for intersection with boundingPart.
            for (int i = 0; i < this.Count; i++)
            {
                BoundingPart currentBoundingPart =
                    this[i];
                if (currentBoundingPart.Intersects(
                    boundingPart))
                {
                    result = true;
                    break;
                }
            }

            // Return whether a collision has occured.
            return result;
        }

        public bool Intersects(
            BoundingSphere boundingSphere)
        {
            // Assume no collision.
            bool result = false;

            // Check all BoundingParts of this for intersection with boundingSphere.
            for (int i = 0; i < this.Count; i++)
            {
                BoundingPart currentBoundingPart =
                    this[i];
                if (currentBoundingPart.Intersects(
                    boundingSphere))
                {
                    result = true;
                    break;
                }
            }

            // Return whether a collision has occured.
            return result;
        }

        /// <summary>
        /// The optimize flag is passed unchanged to each part's Transform; its effect is decided
        /// there, not in this list.
        /// </summary>
        public void Transform(
            Matrix world,
            bool optimize)
        {
            for (int i = 0; i < this.Count; i++)
            {
                BoundingPart boundingPart = this[i];
                boundingPart.Transform(
                    world, optimize);
            }
        }

        public void Transform(
            Matrix world)
        {
            // The one-argument overload always calls the full version with optimize set to false.
            this.Transform(world, false);
        }
    }
}
