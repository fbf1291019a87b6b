/*
 * Keeps the current music theme and the single cue playing it, and starts, pauses, resumes and
 * restarts that cue through the game's AudioManager. Every action checks the MusicEnabled setting;
 * when music is off, only the stored theme changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using MiGMadness.Screens;
using MiGMadness.ContentTypes;

namespace MiGMadness
{
	public class MusicManager
	{
		Cue	_musicCue = null;
		MusicThemeCues	_theme;

		public MusicManager()
		{
		}

		public MusicThemeCues Theme
		{
			get { return _theme; }
			set
			{
				// Setting the same theme again is ignored, so a playing cue is not restarted.
				if (_theme != value)
				{
					_theme = value;
					if (MiGMadnessGame.Settings.MusicEnabled)
					{
						if (_musicCue != null && _musicCue.IsPlaying)
						{
							// A playing cue is replaced by the new theme at once, using an
							// immediate stop.
							PlayFromBeginning(_theme);
						}
						else if (_musicCue != null && _musicCue.IsPaused)
						{
							// stopping the paused cue lets the next resume start the new theme
                            _musicCue.Stop(AudioStopOptions.AsAuthored);
                            _musicCue = null;
						}
					}
				}
			}
		}

        public void Resume()
        {
            if (MiGMadnessGame.Settings.MusicEnabled)
            {
                if (_musicCue == null)
                {
                    // No cue exists yet, or the last one was dropped on a theme change, so a fresh
                    // cue starts for the current theme.
                    PlayFromBeginning();
                }
                else if (_musicCue.IsPaused)
                {
                    _musicCue.Resume();
                }
                else if (_musicCue.IsPrepared || _musicCue.IsPreparing)
                {
                    // A cue that was prepared but never started is played.
                    _musicCue.Play();
                }
            }
        }

        public void Pause()
        {
            if (MiGMadnessGame.Settings.MusicEnabled && _musicCue != null && _musicCue.IsPlaying)
            {
                _musicCue.Pause();
            }
        }

        public void PlayFromBeginning(MusicThemeCues theme)
        {
            PlayFromBeginning(theme, AudioStopOptions.Immediate);
        }

        /// <summary>
        /// Plays the cue for the theme from the beginning
        /// </summary>
        /// <param name="theme">One of the music theme cues</param>
        public void PlayFromBeginning(MusicThemeCues theme, AudioStopOptions stopOptions)
        {

            // The theme is stored even when music is disabled, so a later Resume plays it.
            _theme = theme;

            if (MiGMadnessGame.Settings.MusicEnabled)
            {
                if (_musicCue != null && _musicCue.IsPlaying)
                {
                    // stopOptions decides whether the old cue cuts off at once or ends as
                    // authored.
                    _musicCue.Stop(stopOptions);
                }

                // The returned cue becomes the one that Pause and Resume act on.
                _musicCue = MiGMadnessGame.AudioManager.PlayMusic(_theme);

            }

        }

		public void PlayFromBeginning()
		{
			PlayFromBeginning(_theme);
		}
	}
}
