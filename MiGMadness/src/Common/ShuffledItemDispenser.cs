using System;
using System.Collections.Generic;
using System.Linq;
using MiGMadness.Common.Extensions;


namespace MiGMadness.Common
{
    /// <summary>
    /// Shuffles a list of items, and returns them one at a time
    /// </summary>
    /// <remarks>
    /// Avoids the doubling and pairing effects that random selection can give
    /// </remarks>
    public class ShuffledItemDispenser<T>
    {
        #region Private Fields
        List<T> _allItems = new List<T>();
        Queue<T> _queuedItems = new Queue<T>();
        #endregion Private Fields


        #region Public Methods
        /// <summary>
        /// Initialise the Items and shuffle them
        /// </summary>
        public void Init(IEnumerable<T> items)
        {
            _allItems.Clear();
            _allItems.AddRange(items);
            Shuffle();
        }

        /// <summary>
        /// Returns the next item in the queue
        /// </summary>
        /// <returns>Next Item of Type T</returns>
        public T Next()
        {
            // Check for empty queue
            if (_queuedItems.Count == 0)
            {
                // An empty queue is refilled with a fresh shuffle. If Init was given no items, the
                // Peek below throws InvalidOperationException.
                Shuffle();
            }

            // Queue cannot have last item in it again
            if (_queuedItems.Peek().Equals(_lastItem))
            {
                _queuedItems.Enqueue(_queuedItems.Dequeue());
            }

            // Dequeue the next
            _lastItem = _queuedItems.Dequeue();
            return _lastItem;
        }

        /// <summary>
        /// Shuffles the queue and restarts the Next method
        /// </summary>
        public void Shuffle()
        {
            _queuedItems.Clear();
            _allItems.Shuffle();

            // All items are enqueued in reverse list order, one queue entry per item.
            for (int item = _allItems.Count - 1; item >= 0; item--)
            {
                T current = _allItems[item];
                _queuedItems.Enqueue(current);
            }
        }
        #endregion Public Methods

        #region Properties

        /// <summary>
        /// This starts as default(T) and holds the item most recently returned by Next.
        /// </summary>
        T _lastItem;

        #endregion
    }
}
