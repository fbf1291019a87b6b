using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Common.Menu
{
    /// <summary>
    /// An integer menu value that changes at a rate per second while held, and is clamped to
    /// [MinValue, MaxValue].
    /// </summary>
    public class MenuPropertyValueInt : MenuPropertyValueBase, IMenuPropertyValueOf<int>
    {
        #region Fields
        /// <summary>
        /// By default the value is unbounded within the range of int. The constructor replaces both
        /// limits.
        /// </summary>
        private int _minValue = int.MinValue;
        private int _maxValue = int.MaxValue;
        /// <summary>
        /// This is the rate of change in units per second of held input, not the step per press.
        /// </summary>
        private float _adjustmentPerSecond = 10f;
        /// <summary>
        /// The part of the held adjustment that has not yet been applied to the integer value.
        /// </summary>
        private double _pendingFraction = 0.0;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MenuPropertyValueInt"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="minValue">The minimum value.</param>
        /// <param name="maxValue">The maximum value.</param>
        public MenuPropertyValueInt(int value, int minValue, int maxValue)
        {            
            // The value is stored in the base class through AsInt, before the limits are assigned.
            // The initial value is not checked against them.
            this.Value = value;            
            _minValue = minValue;
            _maxValue = maxValue;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Modifies this instance by incrementing.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Increment(GameTime gameTime)
        {
            double secondsDelta = gameTime.ElapsedGameTime.TotalSeconds;
            // The change is scaled by frame time, so the rate does not depend on frame rate.
            double adjustment = _adjustmentPerSecond * secondsDelta;
            // The sum is computed as a double, so it cannot overflow before it is compared with
            // _maxValue.
            double result = this.Value + _pendingFraction + adjustment;
            // A result above the maximum is set to exactly the maximum.
            if (result > _maxValue)
            {                
                this.Value = _maxValue;
                _pendingFraction = 0.0;
            }
            else
            {
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // value. It does not truncate.
                this.Value = Convert.ToInt32(result);
                _pendingFraction = result - this.Value;
            }
            base.Increment(gameTime);
        }
        /// <summary>
        /// Modifies this instance by decrementing (or adding a negative).
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Decrement(GameTime gameTime)
        {
            double secondsDelta = gameTime.ElapsedGameTime.TotalSeconds;
            double adjustment = _adjustmentPerSecond * secondsDelta;
            double result = this.Value + _pendingFraction - adjustment;
            // A result below the minimum is set to exactly the minimum, just as Increment does
            // with the maximum.
            if (result < _minValue)
            {                
                this.Value = _minValue;
                _pendingFraction = 0.0;
            }
            else
            {
                this.Value = Convert.ToInt32(result);
                _pendingFraction = result - this.Value;
            }
            base.Decrement(gameTime);
        }
        #endregion

        #region Int Implementation
        /// <summary>
        /// Gets and sets the value for this object's context using
        /// POD (int, float, bool....).
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public int Value
        {
            get
            {
                // This reads the nullable AsInt through .Value, so it requires that AsInt has been
                // set. The constructor sets it.
                return this.AsInt.Value;
            }
            set
            {
                this.AsInt= value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>
        /// The minimum value.
        /// </value>
        public int MinValue
        {
            get { return _minValue; }
            set { _minValue = value; } 
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>
        /// The maximum value.
        /// </value>
        public int MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; } 
        }

        /// <summary>
        /// Gets or sets the adjustment per second.
        /// </summary>
        /// <value>
        /// The adjustment per second.
        /// </value>
        public float AdjustmentPerSecond
        {
            get { return _adjustmentPerSecond; }
            set { _adjustmentPerSecond = value; } 
        }
        #endregion
    }
}
