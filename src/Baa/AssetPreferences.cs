using System;
using Welririx.Core.Prefs;
using Welririx.Core.Security;

namespace Welririx.MyWelririx.Baa
{
	/// <summary>
	/// The user's asset preferences: the linear unit roadway measures are shown in.
	/// </summary>
	[Serializable()]
	public class AssetPreferences
	{
		private const string RWDisplayUnitKey = "Asset.RWDisplayUnit";

		public AssetPreferences(UserPreferences preferences)
		{
			// A missing or non-string value becomes empty, so callers never get null and empty
			// means the default unit.
			this.RWDisplayUnit = preferences.Get(RWDisplayUnitKey) as string;
			if (this.RWDisplayUnit == null)
			{
				this.RWDisplayUnit = "";
			}
		}

		/// <summary>
		/// The name of the roadway display unit; empty for the default unit of the asset configuration.
		/// </summary>
		public string RWDisplayUnit
		{
			get;
			set;
		}

		/// <summary>
		/// Writes these values into the user's preferences and saves them.
		/// </summary>
		public void SavePreferences(UserPreferences preferences, User user)
		{
			// An empty value is written as is, so "use the default unit" survives a save.
			preferences.Set(RWDisplayUnit, RWDisplayUnitKey);
			preferences.Save();
		}
	}
}
