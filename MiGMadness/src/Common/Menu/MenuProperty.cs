/*
 * A named menu entry that can optionally wrap a value object. Increment and Decrement are passed
 * on to that value when it exists and do nothing otherwise, and ToString renders "name: value" or
 * just the name.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness.Common.Menu
{
    public class MenuProperty
    {
        private bool _canFocus;
        private string _name;
        private MenuPropertyValueBase _menuPropertyValue;

        public string Name { get { return _name; } set { _name = value; } }
        public bool CanFocus { get { return _canFocus; } set { _canFocus = value; } }
        public MenuPropertyValueBase MenuPropertyValue { get { return _menuPropertyValue; } set { _menuPropertyValue = value; } }

        public MenuProperty(string name) { _name = name; }
        public MenuProperty(string name, bool canFocus) : this(name) { _canFocus = canFocus; }
        public MenuProperty(string name, bool canFocus, MenuPropertyValueBase prop) : this(name, canFocus) { _menuPropertyValue = prop; }

        public void Increment(GameTime gameTime) { if (_menuPropertyValue != null) { _menuPropertyValue.Increment(gameTime); } }
        public void Decrement(GameTime gameTime) { if (_menuPropertyValue != null) { _menuPropertyValue.Decrement(gameTime); } }

        public override string ToString()
        {
            // With name "Volume" and a value whose ToString gives "5", this returns "Volume: 5";
            // with no value it returns "Volume".
            return (_menuPropertyValue == null) ? _name:   string.Format("{0}: {1}", _name, _menuPropertyValue);
        }
    }
}
