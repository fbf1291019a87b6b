namespace MiGMadness.Screens
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    public class MenuEntry
    {
        #region Private memeber variables...
        /// <summary>
        /// Starts as empty rather than null, so Text is never null unless a null is assigned.
        /// </summary>
        string _text = string.Empty;
        bool _showNew;
        #endregion

        #region Public properties...
        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public bool ShowNew
        {
            get { return _showNew; }
            set { _showNew = value; }
        }
        #endregion

        /// <summary>
        /// Entries built from text alone default to not showing the "new" marker.
        /// </summary>
        public MenuEntry(string text) : this(text, false)
        {
        }

        public MenuEntry(string text, bool showNew)
        {
            Text = text;
            ShowNew = showNew;
        }
    }
}
