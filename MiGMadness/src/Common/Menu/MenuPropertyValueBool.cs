/*
 * Holds an on/off menu setting that jumps to its maximum on increment and its minimum on
 * decrement, then runs the base class's handling. The value is stored through the base class's
 * AsBool member rather than a field here.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.Common.Menu
{

    public class MenuPropertyValueBool : MenuPropertyValueBase, IMenuPropertyValueOf<bool>
    {
        private bool _minValue = false;
        private bool _maxValue = true;

        public MenuPropertyValueBool(bool value)
        {
            Value = value;
        }
        /// <summary>
        /// Elapsed time is ignored, so any increment lands straight on MaxValue (true by default).
        /// Repeated calls leave the value unchanged.
        /// </summary>
        public override void Increment(GameTime gameTime)
        {
            Value = _maxValue;
            base.Increment(gameTime);
        }
        public override void Decrement(GameTime gameTime)
        {
            Value = _minValue;
            base.Decrement(gameTime);
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public bool Value
        {
            get { return AsBool.Value; }
            set { AsBool = value; }
        }
        /// <summary>
        /// This property is always 1 because the setter discards whatever it is given.
        /// </summary>
        public float AdjustmentPerSecond
        {
            get { return 1; }
            set { }
        }
        public bool MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }
        public bool MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }
    }
}
