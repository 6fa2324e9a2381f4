using System;
using System.Collections.Generic;

namespace Welririx.MyWelririx
{
	/// <summary>
	/// A custom preference applet of a My Welririx item (the item's preferenceMoniker). When the user leaves or applies
	/// its pane, MyWelririxPrefsApplet hands it the values collected so far; it adds its own, by preference key, and
	/// MyWelririxPrefsApplet stores them all in the user's preferences on Apply.
	/// </summary>
	public interface IMyWelririxPreferenceApplet
	{
		/// <summary>
		/// Adds this pane's values to values by preference key. Values gathered from other panes
		/// are already in the same dictionary.
		/// </summary>
		void StorePreferences(Dictionary<string, object> values);
	}
}
