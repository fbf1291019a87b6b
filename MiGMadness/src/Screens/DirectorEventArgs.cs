/*
 * Immutable event data for one wave: its number, how many aircraft it holds, and the value passed
 * as time, exposed as WaveTime.
 */
using System;

namespace MiGMadness.Screens
{
	public class DirectorEventArgs : EventArgs
	{
		private int _wave;
		private int _waveAircraftCount;
		private float _waveTime;

		public DirectorEventArgs(int wave, int waveAircraftCount, float time)
		{
			_wave = wave;
			_waveAircraftCount = waveAircraftCount;
			_waveTime = time;
		}

		public int Wave
		{
			get { return _wave; }
		}

		public int WaveAircraftCount
		{
			get { return _waveAircraftCount; }
		}

		public float WaveTime
		{
			get { return _waveTime; }
		}
	}
}
