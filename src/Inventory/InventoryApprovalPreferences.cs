using System;
using Welririx.Core.Prefs;
using Welririx.Core.Security;

namespace Welririx.MyWelririx.Inventory
{
	/// <summary>
	/// The user's inventory approval preferences: the requisition approval levels whose requisitions the user reviews.
	/// </summary>
	[Serializable()]
	public class InventoryApprovalPreferences
	{
		private const string SelectedLevelsKey = "Inventory.ApprovalLevelsForReview";

		public InventoryApprovalPreferences(UserPreferences preferences)
		{
			// A missing value or a non-string value reads as empty, so SelectedLevels is never
			// null after construction.
			this.SelectedLevels = preferences.Get(SelectedLevelsKey) as string;
			if (this.SelectedLevels == null)
			{
				this.SelectedLevels = "";
			}
		}

		/// <summary>
		/// The keys of the selected approval levels, each followed by ';' ("1;3;"); empty for none.
		/// </summary>
		public string SelectedLevels
		{
			get;
			set;
		}

		/// <summary>
		/// Writes these values into the user's preferences and saves them.
		/// </summary>
		public void SavePreferences(UserPreferences preferences, User user)
		{
			// Set takes the value first and the key second.
			preferences.Set(SelectedLevels, SelectedLevelsKey);
			preferences.Save();
		}
	}
}
