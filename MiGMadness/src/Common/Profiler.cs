using System;
using System.Collections.Generic;

namespace MiGMadness.Common
{
    /// <summary>
    /// Perfomance profiling class
    /// </summary>
    /// <remarks>Profiling is autoregistered in a static collection </remarks>
    class Profiler
    {
        #region Private Fields
        private string _name;
        private double _elapsedTime;
        private System.Diagnostics.Stopwatch _stopwatch;

        private double _lastSample;
        private int _lastSampleUsageCount;
        private int _usageCount;
        #endregion Private Fields


        #region Static Public Fields
        /// <summary>
        /// Every Profiler ever constructed is added to this list, and none is removed here.
        /// </summary>
        public static List<Profiler> AllProfilers = new List<Profiler>();
        #endregion Static Public Fields


        #region Public Properties
        public double LastSample
        {
            get { return _lastSample; }
        }

        public int LastSampleUsageCount
        {
            get { return _lastSampleUsageCount; }
        }

        public string Name
        {
            get { return _name; }
        }
        #endregion Public Properties


        #region Constructors
        /// <summary>
        /// Creates an instance of this Profiler with the specified name
        /// </summary>
        /// <param name="name">Name of the Profiler</param>
        public Profiler(string name)
        {
            _name = name;
            Profiler.AllProfilers.Add(this);
        }
        #endregion Constructors


        #region Public Methods
        /// <summary>
        /// Starts the timing
        /// </summary>
        public void Start()
        {
            // Each Start creates a fresh stopwatch, so Start/Stop pairs between samples add up in
            // _elapsedTime.
            _stopwatch = System.Diagnostics.Stopwatch.StartNew();
        }

        /// <summary>
        /// Stops the timing
        /// </summary>
        public void Stop()
        {
            // Stop must follow a Start; otherwise _stopwatch is null and Stop throws.
            _elapsedTime += _stopwatch.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Increments the usage count on this profiler
        /// </summary>
        public void AddUsage()
        {
            _usageCount++;
        }

        /// <summary>
        /// Takes a sample for this Profiler
        /// </summary>
        /// <param name="totalTime">Total time taken by the render this Profiler participates in</param>
        /// <returns>A percentage of total time consumed</returns>
        public double TakeSample(double totalTime)
        {
            // Percentage of totalTime: 0.004 s out of 0.016 s gives 25. A totalTime of zero gives
            // infinity or NaN.
            double sample = _elapsedTime * 100 / totalTime;
            _lastSample = sample;
            _lastSampleUsageCount = _usageCount;

            // The sample resets both the accumulated time and the usage count, so each sample
            // covers only the period since the previous one.
            _elapsedTime = 0;
            _usageCount = 0;

            return sample;
        }
        #endregion Public Methods
    }

    /// <summary>
    /// Helper struct to mark a profiler for the duration of its existence
    /// </summary>
    /// <remarks>
    /// Instantiating this value types marks the Profiler, disposing this struct stops 
    /// the Profiler. Using this struct prevents missing a Stop() on the Profiler
    /// </remarks>
    internal struct ProfileMarker : IDisposable
    {
        /// <summary>
        /// Meant for a using block: the constructor starts the profiler and Dispose stops it.
        /// </summary>
        private Profiler _profiler;

        #region Constructors
        /// <summary>
        /// Creates an instance of the ProfileMarker family
        /// </summary>
        /// <param name="profiler">Profiler instance to be marked</param>
        public ProfileMarker(Profiler profiler)
        {
            _profiler = profiler;
            profiler.Start();
        }
        #endregion Constructors


        #region Public Methods
        /// <summary>
        /// Stop the profiler marking and dispose of the valuetype
        /// </summary>
        public void Dispose()
        {
            _profiler.Stop();
        }
        #endregion Public Methods
    }
}
