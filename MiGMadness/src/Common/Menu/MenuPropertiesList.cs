/*
 * A list of menu properties that tracks one current entry and moves it only among entries whose
 * CanFocus is true. Moves stop at either end of the list rather than wrapping.
 */
using System.Collections.Generic;

namespace MiGMadness.Common.Menu
{
	public class MenuPropertiesList : List<MenuProperty>
	{
		private MenuProperty _current;

		public MenuProperty Current
		{
			get { return _current; }
			set { _current = value; }
		}

		public int CurrentIndex
		{
			// Returns -1 when nothing is current or the current entry is not in the list; the
			// setter does not check CanFocus.
			get { return this.IndexOf(_current); }
			set { _current = this[value]; }
		}

		private MenuProperty NextFrom(int index)
		{
			MenuProperty result = null;

			// find the next selectable item along the list
			for (int i = index + 1; i < this.Count; ++i)
			{
				var item = this[i];
				if (item.CanFocus)
				{
					result = item;
					break;
				}
			}

			return result;
		}

		private MenuProperty PreviousFrom(int index)
		{
			MenuProperty result = null;

			// find the previous selectable item along the list
			for (int i = index - 1; i >= 0; --i)
			{
				var item = this[i];
				if (item.CanFocus)
				{
					result = item;
					break;
				}
			}

			return result;
		}

		public void First()
		{
			// Starting at -1 makes the scan begin at index 0; Current becomes null if no entry can
			// take focus.
			_current = NextFrom(-1);
		}

		public void Next()
		{
			// If the current entry is not found, index -1 makes Next behave like First.
			int index = this.IndexOf(_current);
			MenuProperty next = NextFrom(index);
			if (next != null)
				_current = next;
		}

		public void Previous()
		{
			int index = this.IndexOf(_current);
			MenuProperty next = PreviousFrom(index);
			if (next != null)
				_current = next;
		}
	}
}
