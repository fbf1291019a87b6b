using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MiGMadness
{
    /// <summary>
    /// Simple Recycling list
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RecycleList<T> : IEnumerable, IDisposable
    {
        #region Private Fields
        /// <summary>
        /// Backing store; GetNext treats the item at index 0 as the next one to recycle.
        /// </summary>
        private List<T> _items;
        #endregion Private Fields


        #region Public Constructors
        public RecycleList()
        {
            // initialize _items
            _items = new List<T>();
        }
        #endregion Public Constructors


        #region Protected Properties
        protected List<T> Items
        {
            get { return _items; }
        }
        #endregion Protected Properties


        #region Public Properties
        public int Count
        {
            get { return _items.Count; }
        }
        #endregion Public Properties


        #region Public Methods
        /// <summary>
        /// Dispose this RecycleList
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            // Dispose has already released the list, so the finalizer does not need to run as
            // well.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Required by IEnumerable on Generic type 
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Recycling method
        /// </summary>
        /// <remarks>
        /// Gets the next recyclable item from the list defined as the first item
        /// </remarks>
        /// <returns>First item in the list</returns>
        public T GetNext()
        {
            // The item is not removed, so repeated calls return the same item until Remove takes
            // it out. An empty list gives default(T), which is null for reference types.
            T currentItem = default(T);

            if (_items.Count > 0)
            {
                currentItem = (T)_items[0];

            }

            return currentItem;
        }

        /// <summary>
        /// Adds an item of type T to the list
        /// </summary>
        /// <param name="item">Added Item of Type T</param>
        public void Add(T item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// removes an item of type T from the list
        /// </summary>
        /// <param name="item">Removed Item of Type T</param>
        public bool Remove(T item)
        {
            return _items.Remove(item);
        }

        /// <summary>
        /// clears the list
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }
        #endregion Public Methods


        #region Protected Destructors
        /// <summary>
        /// helper for Dispose method
        /// </summary>
        protected virtual void Dispose(bool all)
        {
            // The null check lets Dispose(bool) run from both Dispose and the finalizer without
            // failing the second time.
            if (_items != null)
            {
                _items.Clear();
                _items = null;
            }
        }
        #endregion Protected Destructors


        #region Destructors
        /// <summary>
        /// Destructor
        /// </summary>
        ~RecycleList()
        {
            Dispose(false);
        }
        #endregion Destructors

    } // RecycleList

} // namespace MiGMadness
