/*
 * Measures frames per second by counting Draw calls; once per second of game time, Update copies
 * that count to FrameRate and resets it. Update also calls TakeSample on every Profiler each 2.5
 * seconds, passing the seconds accumulated since the last sample. When ShowFPS is on, Draw prints
 * the rate at the top centre of the viewport, followed by one line per Counter with its count and
 * peak. LoadContent must run before a Draw with ShowFPS on, since it creates the SpriteBatch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Common
{
    public class FrameRateCounter : DrawableGameComponent
    {
        private const double ProfilerSampleEverySeconds = 2.5;


        private int _frameRate = 0;
        private int _frameCounter = 0;
        private TimeSpan _elapsedTime = TimeSpan.Zero;
        private bool _showFPS = false;

        private SpriteBatch _spriteBatch;

        /// <summary>
        /// Seconds since the last profiler sample; this value is passed to TakeSample and then
        /// reset to 0.
        /// </summary>
        private double _profilerSampleElapsedTime = 0;

        public bool ShowFPS
        {
            get { return _showFPS; }
            set { _showFPS = value; }
        }

        public int FrameRate
        {
            get { return _frameRate; }
        }

        public FrameRateCounter(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            _elapsedTime += gameTime.ElapsedGameTime;
            _profilerSampleElapsedTime += gameTime.ElapsedGameTime.TotalSeconds;

            if (_profilerSampleElapsedTime >= FrameRateCounter.ProfilerSampleEverySeconds)
            {
                foreach (Profiler profiler in Profiler.AllProfilers)
                    profiler.TakeSample(_profilerSampleElapsedTime);
                
                _profilerSampleElapsedTime = 0;
            }

            // Only one second is subtracted, so the remainder carries over. For example, 1.02 s
            // leaves 0.02 s toward the next window.
            if (_elapsedTime > TimeSpan.FromSeconds(1))
            {
                _elapsedTime -= TimeSpan.FromSeconds(1);
                _frameRate = _frameCounter;
                _frameCounter = 0;
            }
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(Game.GraphicsDevice);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Frames are counted in Draw rather than Update, so FrameRate reflects frames actually
            // drawn.
            ++_frameCounter;

            if (_showFPS)
            {
                string printString = "fps: " + _frameRate.ToString();

                _spriteBatch.Begin();
                Vector2 pos = new Vector2(Game.GraphicsDevice.Viewport.Width / 2f, 20);
                _spriteBatch.DrawString(MiGMadnessGame.FontManager.SmallFont, printString, pos, Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
                Vector2 stringSize = MiGMadnessGame.FontManager.SmallFont.MeasureString(printString);

                // Each following line moves down by the unscaled height of the fps string.
                pos.Y += stringSize.Y;

                foreach (Counter counter in Counter.AllCounters)
                {
                    printString = counter.Name + " : " + counter.Count.ToString() + " / " + counter.PeakCount.ToString();
                    _spriteBatch.DrawString(MiGMadnessGame.FontManager.SmallFont, printString, pos, Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
                    pos.Y += stringSize.Y;
                }

                
                _spriteBatch.End();
            }
        }
    }


}
