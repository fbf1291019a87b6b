/*
 * Holds a Vector3 menu setting that moves by the same amount on all three axes at once. The step
 * scales with elapsed game time and is clamped per component to MinValue and MaxValue. The value
 * is stored through the base class's AsVector3 member, and the base Increment or Decrement runs
 * after each change.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.Common.Menu
{

    public class MenuPropertyValueVector3 : MenuPropertyValueBase, IMenuPropertyValueOf<Vector3>
    {
        /// <summary>
        /// These defaults only matter until the constructor replaces them with the caller's bounds.
        /// </summary>
        private Vector3 _minValue = -Vector3.One;
        private Vector3 _maxValue = Vector3.One;
        private float _adjustmentPerSecond = 1;

        public MenuPropertyValueVector3(Vector3 value, Vector3 minValue, Vector3 maxValue)
        {
            Value = value;
            _minValue = minValue;
            _maxValue = maxValue;
        }
        public override string ToString()
        {
            // The "F" format uses the current culture's default number of decimals for each
            // component.
            string retVal = string.Format("({0:F}, {1:F}, {2:F})", Value.X, Value.Y, Value.Z);
            return retVal;
        }
        public override void Increment(GameTime gameTime)
        {
            // At the default 1 unit per second and a 1/60 s frame, each component grows by about
            // 0.0167. Each axis is clamped on its own, so an axis already at its maximum stays
            // there while the others keep climbing.
            float inc = _adjustmentPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector3 v = Value + new Vector3(inc, inc, inc);
            if (v.X > _maxValue.X) { v.X = _maxValue.X; }
            if (v.Y > _maxValue.Y) { v.Y = _maxValue.Y; }
            if (v.Z > _maxValue.Z) { v.Z = _maxValue.Z; }

            Value = v;
            base.Increment(gameTime);
        }
        public override void Decrement(GameTime gameTime)
        {
            // This mirrors Increment: it subtracts the same time-scaled step from every axis and
            // clamps each one to its minimum.
            float inc = _adjustmentPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector3 v = Value - new Vector3(inc, inc, inc);
            if (v.X < _minValue.X) { v.X = _minValue.X; }
            if (v.Y < _minValue.Y) { v.Y = _minValue.Y; }
            if (v.Z < _minValue.Z) { v.Z = _minValue.Z; }

            Value = v;
            base.Decrement(gameTime);
        }

        public Vector3 Value
        {
            get { return AsVector3.Value; }
            set { AsVector3 = value; }
        }
        public Vector3 MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }
        public Vector3 MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }
        public float AdjustmentPerSecond
        {
            get { return _adjustmentPerSecond; }
            set { _adjustmentPerSecond = value; }
        }
    }
}
