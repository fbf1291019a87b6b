/*
 * Extension helpers for StringBuilder, Point, Viewport, vectors, angles, lists, floats and
 * strings. Most are stateless, but AppendNumber shares one static 16-char scratch buffer across
 * all calls. The angle helpers build on each other: LerpAngleVector calls LerpToAngle per
 * component, which calls GetShortestDeltaToAngle; the degree variant converts to radians around
 * that same call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Common.Extensions
{
	public static class MyExtensions
	{
		/// <summary>
		/// Scratch space where AppendNumber writes digits in reverse order; it is shared by every
		/// call instead of allocating per call.
		/// </summary>
		private static char[] AppendNumberBuffer = new char[16];

		#region StringBuilder

		public static StringBuilder AppendNumber(this StringBuilder stringBuilder, int number)
		{
			return AppendNumber(stringBuilder, number, 0);
		}

		/// <summary>
		/// Writes the decimal form of number, left-padded with zeros to at least minDigits digits,
		/// without creating an intermediate string.
		/// </summary>
		public static StringBuilder AppendNumber(this StringBuilder stringBuilder, int number, int minDigits)
		{
			if (number < 0)
			{
				// Negative numbers get the sign first and are then handled as their magnitude, so
				// -7 appends "-7".
				stringBuilder.Append('-');
				number = -number;
			}

			var startIndex = 0;

			// A do-while so zero still writes one '0'; digits land least significant first, e.g.
			// 42 with minDigits 4 fills the buffer with '2','4','0','0'.
			do
			{
				var current = number % 10;

				AppendNumberBuffer[startIndex] = (char)('0' + current);

				number = number / 10;
				startIndex++;
			} while (number > 0 || startIndex < minDigits);

			// startIndex was one past the last digit written; stepping back and walking down
			// reverses the buffer, so the 42 example appends "0042".
			startIndex--;

			for (; startIndex >= 0; startIndex--)
			{
				stringBuilder.Append(AppendNumberBuffer[startIndex]);
			}
			return stringBuilder;
		}

		#endregion

		#region Point

		public static Vector2 ToVector2(this Point me)
		{
			var result = new Vector2(me.X, me.Y);
			return result;
		}

		#endregion

		#region Viewport

		/// <summary>
		/// Returns the uniform scale that fits a source size inside the viewport without cropping.
		/// </summary>
		public static float ViewportScale(this Viewport viewport, int sourceWidth, int sourceHeight)
		{
			if ((sourceWidth == viewport.Width) && (sourceHeight == viewport.Height))
			{
				return 1f;
			}

			var viewportAspect = viewport.AspectRatio;
			var sourceAspect = sourceWidth / (float)sourceHeight;

			// The viewport is relatively wider, so height limits the fit: viewport 1280x720 with
			// source 800x480 gives 720/480 = 1.5 rather than the width ratio 1.6.
			if (viewportAspect > sourceAspect)
			{
				return viewport.Height / (float)sourceHeight;
			}

			return viewport.Width / (float)sourceWidth;
		}

		#endregion

		#region Vector4

		public static Vector3 ToVector3(this Vector4 vector)
		{
			return new Vector3(vector.X, vector.Y, vector.Z);
		}

		#endregion

		#region Vector3

		/// <summary>
		/// Returns the vector unchanged unless it is longer than maxLength; then it keeps the
		/// direction and shortens it, e.g. (3,4,0) with maxLength 2.5 becomes (1.5,2,0).
		/// </summary>
		public static Vector3 Constrain(this Vector3 vector, float maxLength)
		{
			var v = vector;
			var length = vector.Length();
			var newLength = Math.Min(length, maxLength);
			if (newLength != length)
			{
				var normalizedVector = vector;
				normalizedVector.Normalize();
				v = normalizedVector * newLength;
			}
			return v;
		}

		/// <summary>
		/// Degree wrapper around GetShortestDeltaToAngle: converts both inputs to radians and the
		/// result back to degrees.
		/// </summary>
		public static float GetShortestDeltaToAngleDegrees(this float start, float end)
		{
			start = MathHelper.ToRadians(start);
			end = MathHelper.ToRadians(end);
			var rad = GetShortestDeltaToAngle(start, end);
			return MathHelper.ToDegrees(rad);
		}

		/// <summary>
		/// Returns the signed rotation in radians that turns start into end by the shorter way
		/// round, always within plus or minus pi.
		/// </summary>
		public static float GetShortestDeltaToAngle(this float start, float end)
		{
			start = MathHelper.WrapAngle(start);
			end = MathHelper.WrapAngle(end);

			if (start.Equals(end))
			{
				return 0f;
			}

			float angle;

			float diff = end - start;
			// Both angles were wrapped into the -pi..pi range, so diff spans -2pi..2pi; going the
			// other way round is shorter whenever diff exceeds pi in magnitude.
			if (diff > MathHelper.Pi)
			{
				angle = -(MathHelper.TwoPi - diff);
			}
			else if (diff < -MathHelper.Pi)
			{
				// Example: start 170 degrees, end -170 degrees gives diff -340 degrees, corrected
				// to +20 degrees.
				angle = MathHelper.TwoPi + diff;
			}
			else
			{
				angle = diff;
			}

			return angle;
		}

		/// <summary>
		/// Moves start by scale times the shortest delta, so 0.5 lands halfway along the shorter
		/// arc; the result is not re-wrapped.
		/// </summary>
		public static float LerpToAngle(this float start, float end, float scale)
		{
			return start + GetShortestDeltaToAngle(start, end) * scale;
		}

		public static Vector3 LerpAngleVector(this Vector3 source, Vector3 target, float amount)
		{
			var x = source.X.LerpToAngle(target.X, amount);
			var y = source.Y.LerpToAngle(target.Y, amount);
			var z = source.Z.LerpToAngle(target.Z, amount);
			var result = new Vector3(x, y, z);
			return result;
		}

		#endregion

		#region List

		/// <summary>
		///     As defined by Fisher-Yates
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			// Lists with zero or one element are left unchanged because the loop needs idx above
			// 1.
			var idx = list.Count;
			while (idx > 1)
			{
				idx -= 1; // Predecrement!

				// Select randomly from a list of cards NOT in our "already shuffled" set:
				var ridx = RandomHelper.GetRandomInt(0, idx + 1);

				// A) Grab the card at our "random index" (in the remaining set of "to be shuffled" cards:
				var card = list[ridx];

				// B) Replace the card in the "remaining deck" with the card at our "shuffled deck's last card":
				list[ridx] = list[idx];

				// C) Replace the card at our "shuffled deck's last card" with the card at our "random index"
				list[idx] = card;
			}
		}

		#endregion

		#region Generic changes to types

		#region float

		/// <summary>
		/// Maps me to 0..1 across minValue..maxValue, clamping values outside the range, e.g. 15 in
		/// 10..20 gives 0.5.
		/// </summary>
		public static float PosInRange(this float me, float minValue, float maxValue)
		{
			if (me < minValue)
			{
				return 0f;
			}

			if (me > maxValue)
			{
				return 1f;
			}

			var range = maxValue - minValue;

			me = me - minValue;

			var result = me / range;

			return result;
		}

		#endregion

		#region string

		public static string DoubleQuote(this string me)
		{
			if (me == null)
			{
				return string.Empty;
			}

			return @"""" + me + @"""";
		}

		/// <summary>
		/// Always wraps the value in quotes; a value with a comma is wrapped twice, so a,b becomes
		/// ""a,b"" while abc becomes "abc". Null gives an empty string.
		/// </summary>
		public static string DoubleQuoteCsv(this string me)
		{
			if (me == null)
			{
				return string.Empty;
			}

			string result = me;

			if (me.Contains(@","))
			{
				result = result.DoubleQuote();
			}

			result = result.DoubleQuote();

			return result;
		}

		#endregion

		#endregion
	}
}
