using System.Collections.Generic;

namespace MiGMadness.Common
{
    /// <summary>
    /// Every counter registers itself in a static list that is never emptied, so create counters
    /// once and keep them.
    /// </summary>
    public class Counter
    {
        /// <summary>A list of all known counters</summary>
        public static List<Counter> AllCounters = new List<Counter>();

        private string _name;

        public Counter(string name)
        {
            _name = name;
            AllCounters.Add(this);
        }

        /// <summary>The number of items</summary>
        public int Count { get; private set; }

        /// <summary>The largest count</summary>
        public int PeakCount { get; private set; }

        /// <summary>The name of this counter</summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The peak only ever rises; with samples of 3, 7 and 2 the peak stays at 7.
        /// </summary>
        public void TakeSample(int currentCount)
        {
            Count = currentCount;
            if (Count > PeakCount)
                PeakCount = Count;
        }
    }
}
