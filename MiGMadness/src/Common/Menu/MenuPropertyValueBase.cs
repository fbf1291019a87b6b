/*
 * Base for menu values that stores one boxed object behind typed accessors. Its Increment and
 * Decrement do nothing until overridden.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.Common.Menu
{
    public class MenuPropertyValueBase
    {
        protected object _value;

        public virtual void Increment(GameTime gameTime) {}
        public virtual void Decrement(GameTime gameTime) {}

        /// <summary>
        /// A getter unboxes with a cast, so reading through a type other than the stored one, such
        /// as a stored int read via AsFloat, throws InvalidCastException; null reads back as null.
        /// </summary>
        public int? AsInt { get { return _value == null ? (int?)null : (int)_value; } set { _value = value; } }
        public float? AsFloat { get { return _value == null ? (float?)null : (float)_value; } set { _value = value; } }
        public bool? AsBool { get { return _value == null ? (bool?)null : (bool)_value; } set { _value = value; } }
        public Vector3? AsVector3 { get { return _value == null ? (Vector3?)null : (Vector3)_value; } set { _value = value; } }
    }
}
