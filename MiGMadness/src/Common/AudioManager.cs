using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace MiGMadness.Common
{
	/// <summary>
	/// Owns the XACT engine and banks and tracks played cues, so stopped ones are disposed each
	/// update.
	/// </summary>
	public class AudioManager : GameComponent
	{
		private class Cue3D
		{
			public Cue Cue;
			public IAudioEmitter Emitter;
		}

		public AudioListener Listener { get { return _listener; } }
		private AudioListener _listener = new AudioListener();

		private AudioEmitter _emitter = new AudioEmitter();

		private AudioEngine _audioEngine;
		private WaveBank _waveBank;
		private SoundBank _soundBank;
		private WaveBank _musicWaveBank;
		private SoundBank _musicSoundBank;

		/// <summary>
		/// 3D cues are re-positioned from their emitter every update until they stop.
		/// </summary>
		private List<Cue3D> _activeCues3D = new List<Cue3D>();
		private List<Cue> _activeCues = new List<Cue>();
		/// <summary>
		/// Cue3D containers are recycled to avoid allocating one per positional sound.
		/// </summary>
		private Stack<Cue3D> _cuePool3D = new Stack<Cue3D>();

		public AudioManager(Game game)
			: base(game)
		{
		}

		public override void Initialize()
		{
			_audioEngine = new AudioEngine(@"Content/Audio/Audio.xgs");
			_waveBank = new WaveBank(_audioEngine, @"Content/Audio/WaveBank.xwb");

			_soundBank = new SoundBank(_audioEngine, @"Content/Audio/SoundBank.xsb");

			_musicWaveBank = new WaveBank(_audioEngine, @"Content/Audio/WaveBankMusic.xwb");
			_musicSoundBank = new SoundBank(_audioEngine, @"Content/Audio/SoundBankMusic.xsb");

			base.Initialize();
		}

		protected override void Dispose( bool disposing )
		{
			try
			{
				if ( disposing )
				{
					_soundBank.Dispose();
					_waveBank.Dispose();
					_audioEngine.Dispose();
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		/// <summary>
		/// Items are removed in place, so the index only advances when an entry stays in the list.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			// update 3d cues
			var idx = 0;
			while (idx < _activeCues3D.Count)
			{
				var cue3D = _activeCues3D[idx];

				if (cue3D.Cue.IsStopped)
				{
					cue3D.Cue.Dispose();
					_cuePool3D.Push(cue3D);
					_activeCues3D.RemoveAt(idx);
				}
				else
				{
					Apply3D(cue3D);
					idx++;
				}
			}

			// self managing cues
			idx = 0;
			while (idx < _activeCues.Count)
			{
				var cue = _activeCues[idx];
				if (cue.IsStopped)
				{
					cue.Dispose();
					_activeCues.RemoveAt(idx);
				}
				else
				{
					idx++;
				}
			}

			// The XACT engine must be updated every frame for cues and 3D settings to take effect.
			_audioEngine.Update();

			base.Update(gameTime);
		}

		/// <summary>
		///     Plays the specified cue. This cue is automatically disposed and does not receive 3D sound effects
		/// </summary>
		/// <param name="cueEnum"></param>
		public Cue PlayCue(SoundCues cueEnum)
		{
			return PlayCue(Constants.SoundCuesNames[(int)cueEnum]);
		}

		/// <summary>
		///     Plays the specified cue. This cue is automatically disposed and does not receive 3D sound effects
		/// </summary>
		/// <param name="cueName"></param>
		public Cue PlayCue(string cueName)
		{
			var result = _soundBank.GetCue(cueName);

			result.Play();

			_activeCues.Add(result);

			return result;
		}

		/// <summary>
		///     Plays the specified cue. The calling object is responsible for disposing the returned cue
		/// </summary>
		/// <param name="cueEnum"></param>
		public Cue Play3DCue(SoundCues cueEnum, IAudioEmitter emitter)
		{
			return Play3DCue(Constants.SoundCuesNames[(int)cueEnum], emitter);
		}

		/// <summary>
		///     Plays the specified cue. The calling object is responsible for disposing the returned cue
		/// </summary>
		/// <param name="cueName"></param>
		public Cue Play3DCue(string cueName, IAudioEmitter emitter)
		{
			// Apply3D runs before Play so the cue starts already placed at the emitter.
			var container = _cuePool3D.Count > 0 ? _cuePool3D.Pop() : new Cue3D();
			container.Cue = _soundBank.GetCue(cueName);
			container.Emitter = emitter;

			Apply3D(container);

			container.Cue.Play();

			_activeCues3D.Add(container);

			return container.Cue;
		}

		/// <summary>
		/// Stops every tracked cue, disposes it and drops it from tracking.
		/// </summary>
		public void SilenceAllCues()
		{
			while (_activeCues3D.Count > 0)
			{
				var cue3D = _activeCues3D[0];

				if (!cue3D.Cue.IsStopped)
				{
					cue3D.Cue.Stop(AudioStopOptions.Immediate);
				}
				cue3D.Cue.Dispose();
				_cuePool3D.Push(cue3D);

				_activeCues3D.RemoveAt(0);
			}

			while (_activeCues.Count > 0)
			{
				var cue = _activeCues[0];

				if (!cue.IsStopped)
				{
					cue.Stop(AudioStopOptions.Immediate);
				}
				cue.Dispose();

				_activeCues.RemoveAt(0);
			}
		}

		/// <summary>
		/// Returns null when music is disabled in settings; the cue name is the enum member name.
		/// </summary>
		public Cue PlayMusic(MusicThemeCues music)
		{
			if (MiGMadnessGame.Settings.MusicEnabled)
			{
				var cue = _musicSoundBank.GetCue(music.ToString());
				if (cue != null)
				{
					cue.Play();
				}
				return cue;
			}
			return null;
		}

		/// <summary>
		/// Copies emitter state into one shared AudioEmitter, reused for every cue.
		/// </summary>
		private void Apply3D(Cue3D cue3D)
		{
			_emitter.Position = cue3D.Emitter.WorldPosition;
			_emitter.Forward = cue3D.Emitter.ForwardVector;
			_emitter.Up = cue3D.Emitter.UpVector;
			_emitter.Velocity = cue3D.Emitter.Velocity;
			cue3D.Cue.Apply3D(_listener, _emitter);
		}
	}
}
