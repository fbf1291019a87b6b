/*
 * Buckets entities into cubic grid cells keyed by rounded world coordinates, so nearby entities
 * can be found without scanning them all. Register an entity after it moves: the manager moves it
 * from the cell named by its stored GeoGridReference to the cell for its current position, then
 * updates that reference. Emptied cell lists go on a recycle stack and are reused for new cells.
 * Queries fill a caller-owned list from one cell, the 3x3x3 block around it, or the cells within a
 * radius, and GeoGridReference with its comparer gives the cell keys value equality.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public class GeoGridManager
    {
        public int GridSize { get { return this._gridSize; } }
        private int _gridSize;
        private Stack<GeoGridItems> _recycleList = new Stack<GeoGridItems>();
        /// <summary>
        /// Holds only cells with at least one entity, since UnregisterFromCube removes a cell as
        /// soon as it empties.
        /// </summary>
        private Dictionary<GeoGridReference, GeoGridItems> _gridCubes = new Dictionary<GeoGridReference, GeoGridItems>(GridReferenceEqualityComparer.Instance);

        public GeoGridManager(int gridSize)
        {
            _gridSize = gridSize;
        }

        /// <summary>
        /// Rounds to the nearest cell index, so cell 0 is centred on the origin. With gridSize 100,
        /// x 149 gives 1 and x 151 gives 2. Math.Round sends exact halves to the even index, so 150
        /// gives 2 and 50 gives 0.
        /// </summary>
        public static int GetGridComponentFromWorldComponent(float worldComponent, int gridSize)
        {
            return (int)Math.Round(worldComponent / gridSize, 0);
        }

        public static GeoGridReference GetGridReferenceFromWorldCoords(Vector3 position, int gridSize)
        {
            GeoGridReference gridReference;
            gridReference.X = GetGridComponentFromWorldComponent(position.X, gridSize);
            gridReference.Y = GetGridComponentFromWorldComponent(position.Y, gridSize);
            gridReference.Z = GetGridComponentFromWorldComponent(position.Z, gridSize);
            return gridReference;
        }

        public GeoGridReference GetGridReferenceFromWorldCoords(Vector3 position)
        {
            return GetGridReferenceFromWorldCoords(position, _gridSize);
        }

        /// <summary>
        /// Empties every cell and keeps the lists for reuse; entities keep the GeoGridReference
        /// they last stored.
        /// </summary>
        public void Clear()
        {
            foreach (GeoGridItems item in _gridCubes.Values)
            {
                item.Clear();
                _recycleList.Push(item);
            }

            _gridCubes.Clear();
        }

        /// <summary>
        /// Returns a recycled, already empty list when one exists, otherwise a new one; the caller
        /// must add it to the grid.
        /// </summary>
        public GeoGridItems GetNewCube()
        {
            GeoGridItems gridCube = null;
            if (_recycleList.Count > 0)
            {
                gridCube = _recycleList.Pop();
            }
            else
            {
                gridCube = new GeoGridItems();
            }

            return gridCube;
        }

        public void UnregisterFromGrid(IEntity entity)
        {
            // Uses the entity's stored reference, not its current position, so it finds the cell
            // where the entity was last registered.
            GeoGridReference previousRef = entity.GeoGridReference;
            GeoGridItems previousDictItem = this[previousRef];
            UnregisterFromCube(previousDictItem, entity);
        }

        /// <summary>
        /// Call after each move. With gridSize 100, an entity stored at (0,0,0) and now at
        /// (160,0,0) leaves cell (0,0,0) and joins (2,0,0), and that reference is written back and
        /// returned.
        /// </summary>
        public GeoGridReference RegisterWithGrid(IEntity entity)
        {
            GeoGridReference pos = entity.GeoGridReference;
            GeoGridReference newGr = GetGridReferenceFromWorldCoords(entity.WorldPosition);
            if (pos != newGr)
            {
                // Remove from current box
                GeoGridItems items1 = this[pos];
                // Runs before the entity's reference changes, because an emptied cell is removed
                // from the dictionary under that stored reference.
                UnregisterFromCube(items1, entity);
            }

            GeoGridItems items = this[newGr];

            // Insert into new box
            if (items == null)
            {
                items = GetNewCube();
                _gridCubes[newGr] = items;
            }
            // Keeps an entity from being listed twice when it is registered again without changing
            // cell.
            if (!items.Contains(entity))
            {
                entity.GeoGridReference = newGr;
                items.Add(entity);
            }

            return newGr;
        }

        private void UnregisterFromCube(GeoGridItems gridCube, IEntity entity)
        {
            if (gridCube != null)
            {
                gridCube.Remove(entity);
                if (gridCube.Count == 0)
                {
                    GeoGridReference gridRef = entity.GeoGridReference;
                    _recycleList.Push(gridCube);
                    _gridCubes.Remove(gridRef);
                }
            }
        }

        /// <summary>
        /// Reuses the caller's list to avoid an allocation per query; a null list is replaced by a
        /// new one that reaches the caller through ref. The neighbour and radius queries below
        /// follow the same rule.
        /// </summary>
        public void GetItemsImmediate(GeoGridReference geoGridReference, ref GeoGridItems items)
        {
            if (items == null)
            {
                items = new GeoGridItems();
            }
            else
            {
                items.Clear();
            }

            GeoGridItems s1 = this[geoGridReference];
            if (s1 != null)
            {
                // Copies the cell's entities instead of handing out the cell, so later grid
                // changes do not alter the result.
                items.AddRange(s1);
            }
        }

        public void GetItemsNeighbours(
            GeoGridReference geoGridReference,
            ref GeoGridItems items)
        {
            if (items == null)
            {
                items = new GeoGridItems();
            }
            else
            {
                items.Clear();
            }

            // Visits 27 cells, one step either side of the centre on each axis, including the
            // centre cell.
            for (int row = geoGridReference.X - 1; row <= geoGridReference.X + 1; row++)
            {
                for (int column = geoGridReference.Y - 1;
                    column <= geoGridReference.Y + 1;
                    column++)
                {
                    for (int level = geoGridReference.Z - 1;
                        level <= geoGridReference.Z + 1;
                        level++)
                    {
                        GeoGridReference reference = new GeoGridReference(row, column, level);
                        GeoGridItems grIt = this[reference];
                        if (grIt != null)
                        {
                            items.AddRange(grIt);
                        }
                    }
                }
            }
        }

        public void GetItemsRadius(
            GeoGridReference geoGridReference,
            float worldRadius,
            ref GeoGridItems items)
        {
            if (items == null)
            {
                items = new GeoGridItems();
            }
            else
            {
                items.Clear();
            }

            // Radius in cells is the rounded world radius minus one, never below zero. With
            // gridSize 100 and worldRadius 320, 3.2 rounds to 3, giving gridRadius 2; the 0.5
            // buffer then admits offsets up to 2.5 cells, so (2,1,0), about 2.24 away, counts but
            // (2,2,0), about 2.83, does not. A worldRadius under 150 gives 0, only the centre
            // cell.
            int gridRadius = Math.Max(0, GetGridComponentFromWorldComponent(worldRadius, _gridSize) - 1);
            float gridRadiusBuffered = gridRadius + 0.5f;
            for (int x = geoGridReference.X - gridRadius; x <= geoGridReference.X + gridRadius; x++)
            {
                for (int y = geoGridReference.Y - gridRadius; y <= geoGridReference.Y + gridRadius; y++)
                {
                    for (int z = geoGridReference.Z - gridRadius; z <= geoGridReference.Z + gridRadius; z++)
                    {
                        Vector3 relativePosition = new Vector3
                            (
                            x - geoGridReference.X,
                            y - geoGridReference.Y,
                            z - geoGridReference.Z
                            );
                        float length = relativePosition.Length();
                        if (length <= gridRadiusBuffered)
                        {
                            GeoGridReference reference = new GeoGridReference(x, y, z);
                            GeoGridItems grIt = this[reference];
                            if (grIt != null)
                            {
                                items.AddRange(grIt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a cell with no entities instead of throwing; each caller above checks
        /// for null.
        /// </summary>
        public GeoGridItems this[GeoGridReference geoGridReference]
        {
            get
            {
                GeoGridItems item = null;
                if (_gridCubes.ContainsKey(geoGridReference))
                {
                    item = _gridCubes[geoGridReference];
                }

                return item;
            }
        }

        /// <summary>
        /// Counts occupied cells, not entities.
        /// </summary>
        public int Count { get { return _gridCubes.Count; } }
    }

    public class GeoGridItems : List<IEntity>
    {
    }

    public struct GeoGridReference : IEquatable<GeoGridReference>
    {
        public int X;
        public int Y;
        public int Z;

        public GeoGridReference(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static bool operator ==(GeoGridReference value1, GeoGridReference value2)
        {
            return
              value1.X == value2.X &&
              value1.Y == value2.Y &&
              value1.Z == value2.Z;
        }

        public static bool operator !=(GeoGridReference value1, GeoGridReference value2)
        {
            return !(value1 == value2);
        }

        /// <summary>
        /// Casts obj straight to the struct, so a different type throws InvalidCastException and
        /// null throws NullReferenceException.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this == (GeoGridReference)obj;
        }

        public static GeoGridReference Zero
        {
            get
            {
                return new GeoGridReference(0, 0, 0);
            }
        }

        public override String ToString()
        {
            string s = "(" + this.X + "," + this.Y + "," + this.Z + ")";
            return s;
        }

        public override int GetHashCode()
        {
            // Mixes the components with large multipliers and keeps the remainder, so results fall
            // within -999 to 999; equal references always give equal hashes.
            return ((X * 73856093) ^ (Y * 19349663) ^ (Z * 83492791)) % 1000;
        }

        public bool Equals(GeoGridReference other)
        {
            return this == other;
        }
    }

    public class GridReferenceEqualityComparer : IEqualityComparer<GeoGridReference>
    {
        /// <summary>
        /// Created on first access and reused as the dictionary's comparer.
        /// </summary>
        private static GridReferenceEqualityComparer _instance; public static GridReferenceEqualityComparer Instance { get { if (_instance == null) { _instance = new GridReferenceEqualityComparer(); } return _instance; } }
        public bool Equals(GeoGridReference value1, GeoGridReference value2)
        {
            return value1 == value2;
        }

        public int GetHashCode(GeoGridReference obj)
        {
            return obj.GetHashCode();
        }
    }
}
