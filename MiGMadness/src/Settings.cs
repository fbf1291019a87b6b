/*
 * Holds the game's tunable options as public fields, and the constructor gives each one a default.
 * Other code reads them directly; for example, Player takes starting and reset lives from
 * MaxLives.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiGMadness.Common;
using MiGMadness.ContentTypes;
using Microsoft.Xna.Framework.Content;

namespace MiGMadness
{
	public class Settings
	{
		public string ScreenShotPath;
		public int ForceRefreshRate;
		public bool AllowMultiSampling;
		public bool FullScreen;
		public int PreferredBackBufferWidth;
		public int PreferredBackBufferHeight;
		public bool DrawBoundingSpheres;
		public bool DrawGeoGrid;
		public int GeoGridSize;
		public int SkipProjectileThreatChecksThreshold;
		public bool FriendlyFire;
		public int MaxLives;
		public int StartWave;
		public PowerupType[] AllowedPowerupTypes;
		public int EnemyAircraftMax;
		public int BulletsPerAircraftPlayer;
		public int BulletsPerAircraftAI;
        public float TimeBetweenPowerups;
        public float WaveIntermissionStatsSeconds;
        public float PowerupDuration;
        public int WaveWarmupSeconds;
        public int WaveCooldownSeconds;
		public bool MusicEnabled;
		public bool BotsPlayersEnabled;
		public bool ShowFPS ;
		public bool UncapFPS;


		public Settings()
		{
			Initialize();
		}
		private void Initialize()
		{
			ScreenShotPath = @".\ScreenShots";
			ForceRefreshRate = 75;
			AllowMultiSampling = true;
			FullScreen = true;
			// The default back buffer is 1280 by 720.
			PreferredBackBufferWidth = 1280;
			PreferredBackBufferHeight = 720;
			DrawBoundingSpheres = false;
			DrawGeoGrid = false;
			GeoGridSize = 7;
			SkipProjectileThreatChecksThreshold = 15;
			FriendlyFire = false;
			MaxLives = 5;
			StartWave = 1;
			// Built as a list and then copied into the array field.
			List<PowerupType> AllowedPowerupTypesList = new List<PowerupType>();
			// Allows every PowerupType from Pyro to Mortar, including both ends, so the range
			// depends on the order of the enum.
			for (PowerupType pType = PowerupType.Pyro;pType <= PowerupType.Mortar;pType++)
				AllowedPowerupTypesList.Add(pType);
			AllowedPowerupTypes = AllowedPowerupTypesList.ToArray();
			// Players get twice the bullets of AI aircraft, 20 against 10.
			EnemyAircraftMax = 20;
			BulletsPerAircraftPlayer = 20;
			BulletsPerAircraftAI = 10;
            // Powerup and wave timings are in seconds; the warmup and cooldown values are whole
            // seconds.
            TimeBetweenPowerups = 15;
            WaveIntermissionStatsSeconds = 6;
            PowerupDuration = 15;
            WaveWarmupSeconds = 3;
            WaveCooldownSeconds = 3;
			MusicEnabled = true;
			BotsPlayersEnabled = false;
            ShowFPS = false;
            UncapFPS = false;

		}
	}
}
