/*
 * A menu value holding a float that the user nudges up or down at a fixed rate per second, kept
 * within a minimum and a maximum.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.Common.Menu
{
	public class MenuPropertyValueFloat : MenuPropertyValueBase, IMenuPropertyValueOf<float>
	{
		private float _minValue = float.MinValue;
		private float _maxValue = float.MaxValue;
		private float _adjustmentPerSecond = 1;

		public MenuPropertyValueFloat (float value, float minValue, float maxValue, float adjustmentPerSecond)
		{
			Value = value;
			_minValue = minValue;
			_maxValue = maxValue;
			_adjustmentPerSecond = adjustmentPerSecond;
		}

		public override string ToString()
		{
			// Fixed-point text with the current culture's default number of decimals.
			string text = string.Format("{0:F}", Value);
			return text;
		}

		public float Value
		{
			get { return AsFloat.Value; }
			set { AsFloat = value; }
		}

		public float MinValue
		{
			get { return _minValue; }
			set { _minValue = value; }
		}

		public float MaxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; }
		}

		public float AdjustmentPerSecond
		{
			get { return _adjustmentPerSecond; }
			set { _adjustmentPerSecond = value; }
		}

		public override void Increment(GameTime gameTime)
		{
			// The change scales with frame time: at 2 per second, a 0.016 s frame adds 0.032. Only
			// the maximum is checked here, and a result past it is set to the maximum.
			double adjustment = _adjustmentPerSecond * gameTime.ElapsedGameTime.TotalSeconds;
			double value = Value + adjustment;
			if (value > _maxValue)
				this.Value = _maxValue;
			else
				this.Value = (float)value;

			base.Increment(gameTime);
		}

		public override void Decrement(GameTime gameTime)
		{
			double adjustment = _adjustmentPerSecond * gameTime.ElapsedGameTime.TotalSeconds;
			// Mirrors Increment but checks only the minimum.
			double value = Value - adjustment;
			if (value < _minValue)
				this.Value = _minValue;
			else
				this.Value = (float)value;

			base.Decrement(gameTime);
		}
	}
}
