using System;
using Welririx.Core.Prefs;
using Welririx.Core.Security;

namespace Welririx.MyWelririx.WorkOrders
{
	/// <summary>
	/// The user's work order approval preferences: the approval levels whose work orders the user reviews.
	/// </summary>
	[Serializable()]
	public class WorkOrderApprovalPreferences
	{
		private const string SelectedLevelsKey = "WorkOrders.ApprovalLevelsForReview";

		public WorkOrderApprovalPreferences(UserPreferences preferences)
		{
			this.SelectedLevels = preferences.Get(SelectedLevelsKey) as string;
			// A missing or non-string preference becomes "", so SelectedLevels is never null after
			// construction.
			if (this.SelectedLevels == null)
			{
				this.SelectedLevels = "";
			}
		}

		/// <summary>
		/// The keys of the selected approval levels, each followed by ';' ("2;5;"); empty for none.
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
			preferences.Set(SelectedLevels, SelectedLevelsKey);
			preferences.Save();
		}
	}
}
