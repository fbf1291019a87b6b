/*
 * Holds a list of text lines and a map of named string properties. Every method that adds lines or
 * properties carries Conditional("DEBUG"), so the compiler drops calls to them from builds without
 * the DEBUG symbol.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace MiGMadness.Common
{
    public class ConsoleText
    {
        private int _maxItems;

        /// <summary>
        /// The parameterless form uses a limit of 10 items.
        /// </summary>
        public ConsoleText()
            : this(10)
        {
        }

        public ConsoleText(int maxItems)
        {
            this._maxItems = maxItems;
        }
        private List<string> _items = new List<string>();
        public Dictionary<string, string> Properties
        {
            get { return _properties;}
        }
        private Dictionary<string, string> _properties= new Dictionary<string, string>();

        public int MaxItems
        {
            get { return _maxItems; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public string this[int index]
        {
            // Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
            get{ return _items[index]; }
        }

        [Conditional("DEBUG")]
        private void SetProperty(string name, string value)
        {
            // Null or empty names are ignored, and an existing name has its value overwritten,
            // because calling Dictionary.Add twice with the same key would throw.
            if (string.IsNullOrEmpty(name))
                return;
            if (_properties.ContainsKey(name))
            {
                _properties[name] = value;
                return;
            }
            _properties.Add(name, value);
        }

        public void Clear()
        {
            _items.Clear();
        }

        [Conditional("DEBUG")]
        public void Add(string format, params object[] args)
        {
        }

        [Conditional("DEBUG")]
        public void Add(string textLine)
        {
        }

        [Conditional("DEBUG")]
        public void AddPropertyInt(string name, int value)
        {
        }

        [Conditional("DEBUG")]
        public void AddPropertyInts(string name, string format, params int[] args)
        {
        }

        [Conditional("DEBUG")]
        public void AddPropertyFloat(string name, float value)
        {
        }

        [Conditional("DEBUG")]
        public void AddProperty(string name, string format, params object[] args)
        {
        }

        [Conditional("DEBUG")]
        public void AddProperty(string name, string value)
        {
        }
    }
}
