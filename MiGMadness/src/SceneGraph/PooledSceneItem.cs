/*
 * Keeps a bounded pool of child scene items of one type. Live items sit in the base SceneItem's
 * child list, and idle ones wait on a stack so they can be handed out again instead of being
 * reallocated. Init must run before anything else, because it creates the stack and sets the
 * limit; it can also fill the stack up front through PreloadItems. Add takes an item from the
 * stack or creates a new one. Update moves any child whose Recycled flag is set back onto the
 * stack.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace MiGMadness.SceneGraph
{
    public class PooledSceneItem<T> : SceneItem where T : SceneItem, MiGMadness.Common.IPoolable, new()
    {
        #region Startup

        /// <summary>
        /// This is used to put SceneItems no longer "Updated"
        /// into a Pool for reuse. A great way to save on calls
        /// to new ([de]allocations) and GC.Collect
        /// </summary>
        private Stack<T> _recycleList;
        /// <summary>
        /// Upper bound on the items this pool creates; Init replaces it and also uses it as the
        /// stack size hint and the child Capacity.
        /// </summary>
        private Int32 _maxItems = 1000;

        public void Init(Int32 maxItems)
        {
            Init(maxItems, false);
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// With all set, only the items waiting on the stack are silenced and disposed by this
        /// loop; items still in the child list are not touched here.
        /// </summary>
        protected override void Dispose(bool all)
        {
            if (all)
            {
                while (_recycleList.Count > 0)
                {
                    var item = _recycleList.Pop();
                    item.Silence();
                    item.Dispose();
                }
            }

            base.Dispose(all);
        }

        public void Init(Int32 maxItems, Boolean preload)
        {
            _maxItems = maxItems;
            _recycleList = new Stack<T>(_maxItems);
            this.Capacity = _maxItems;

            if (preload)
            {
                PreloadItems();
            }
        }

        /// <summary>
        /// Fills the stack with newly created items until _maxItems is reached or AddRecycled
        /// returns null, passing each a zero-based index to ConfigurePreloadedItem. Example: with
        /// maxItems 3 and an empty pool, items 0, 1 and 2 are created and configured, then the i
        /// &gt;= _maxItems check stops the loop.
        /// </summary>
        public virtual void PreloadItems()
        {
            Int32 i = 0;
            T item = AddRecycled();

            while (item != null)
            {
                this.ConfigurePreloadedItem(item, i);
                
                i++;
                
                if (i >= _maxItems)
                {
                    break;
                }
                
                item = AddRecycled();
            }
        }

        public virtual void ConfigurePreloadedItem(T item, Int32 index)
        {
        }

        public virtual void ConfigureItem(T item)
        {
        }

        #endregion

        #region Update / Render

        public void Clear()
        {
            RecycleAll();
        }

        /// <summary>
        /// The index only advances when an item stays, because RemoveAt shifts the next child into
        /// slot i. Items flagged Recycled during their own Update, for instance by
        /// item_OnSceneItemDies, go back on the stack in the same pass.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            Int32 i = 0;
            while (i < Count)
            {
                T item = this[i] as T;

                item.Update(gameTime);

                if (item.Recycled)
                {
                    _recycleList.Push(item);
                    RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        #endregion

        #region Recycling

        /// <summary>
        /// The item is pushed before Remove takes it out of the child list; pushing an item that is
        /// already on the stack puts it there twice.
        /// </summary>
        public void Recycle(T item)
        {
            item.Recycled = true;

            _recycleList.Push(item);
            Remove(item);
        }

        public virtual void CleanupRecycledItem(T item)
        {
        }

        /// <summary>
        /// i never moves from 0 and each RemoveAt shrinks Count, so the loop empties the child list
        /// from the front.
        /// </summary>
        public void RecycleAll()
        {
            Int32 i = 0;
            while (i < Count)
            {
                T item = this[i] as T;

                item.Recycled = true;
                _recycleList.Push(item);
                RemoveAt(i);
            }
        }
        #endregion

        #region Add / Remove

        /// <summary>
        /// Prefers a stacked item and only creates a new one while the live count is under
        /// _maxItems; it returns null when the stack is empty and that limit is reached. Before the
        /// item joins the children, ConfigureItem resets it and its Recycled flag is cleared.
        /// </summary>
        public T Add()
        {
            T item = null;

            if (_recycleList.Count > 0)
            {
                item = _recycleList.Pop();
            }
            else if (Count < _maxItems)
            {
                item = CreateItem();

                // New items get the handler that flags them Recycled when they die, which is what
                // lets Update return them to the stack.
                item.OnSceneItemDies += new SceneItemDiesEventDelegate(item_OnSceneItemDies);
            }

            if (item != null)
            {
                this.ConfigureItem(item);
                item.Recycled = false;
                Add(item);
            }

            return item;
        }

        public T AddRecycled()
        {
            T item = null;

            // Counts both live and stacked items, so preloading never grows the pool past
            // _maxItems; the new item goes straight to the stack, not into the child list.
            if ((Count + _recycleList.Count) < _maxItems)
            {
                item = CreateItem();

                item.OnSceneItemDies += new SceneItemDiesEventDelegate(item_OnSceneItemDies);
                Recycle(item);
            }

            return item;
        }

        void item_OnSceneItemDies(Object sender, SceneItemEventArgs e)
        {
            e.SceneItem.Recycled = true;
        }

        /// <summary>
        /// Used to create a new instance. We must use Activator because we require
        /// the type of T to (optionally?) be different than PooledSceneItem
        /// </summary>
        public virtual T CreateItem()
        {
            // Relies on the new() constraint on T; subclasses override this to build items with
            // constructor arguments.
            return new T();
        }

        #endregion
    }
}
