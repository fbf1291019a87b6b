/*
 * Wraps an Effect loaded through the game's content manager; LoadEffect loads it, or clears it
 * when the name is null or empty, then calls the InitEffect hook that subclasses override to cache
 * parameters.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Effects
{
    public class Fx
    {
        private Effect _effect;
        private string _fileName;

        public Fx()
        {
            _effect = null;
        }

        public Effect Effect
        {
            get { return _effect; }
        }

        public void LoadEffect(string fileName)
        {
            _fileName = fileName;
            if (string.IsNullOrEmpty(_fileName))
                _effect = null;
            else
                _effect = MiGMadnessGame.ContentManager.Load<Effect>(fileName);

            InitEffect();
        }

        public virtual void InitEffect()
        {
        }
    }
}
