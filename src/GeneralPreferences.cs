/*
 * Holds a user's general UI flags and theme as an editable, serializable snapshot. The constructor
 * copies each value from a UserPreferences object. SavePreferences writes them back and calls
 * Save. SuspendPreferences is not read from that object: it starts false and is saved onto the
 * current user, not the preferences.
 */
using System;
using System.Web;
using Welririx.Core;
using Welririx.Core.Prefs;
using System.Xml.Serialization;
using Welririx.Diagnostics;
using Welririx.Core.Security;

namespace Welririx.MyWelririx {
	/// <summary>
	/// Summary description for GeneralPreferences.
	/// </summary>
	/// 
	[Serializable()]
	public class GeneralPreferences {
		
		/// <summary>
		/// These defaults apply before the constructor runs: developer tools on, and new windows
		/// taken from the server's system configuration. The constructor then overwrites both.
		/// </summary>
		bool _devTools = true;
		bool _newWindows = ServerApplication.SysConfig.OpenNewWindows;

		public GeneralPreferences(UserPreferences preferences) { 
			// This starts false regardless of any stored suspension setting.
			SuspendPreferences = false;
	  
			this.MenuCollapse = preferences.MenuCollapse;
			this.DisableTooltips = preferences.DisableTooltips;
			this.HeaderHidden = preferences.HeaderHidden;
	        this.ShowContentManagerButton = preferences.ShowContentManagerButton;
			this.ShowDeveloperTools = preferences.ShowDeveloperTools;
			this.OpenNewWindows = preferences.OpenNewWindows;

			this.Theme = preferences.Theme;
	  }

	  public bool ShowContentManagerButton {
	    get;
	    set;
	  }

	  public bool HeaderHidden {
			get;
			set;
		}

		public bool DisableTooltips {
			get;
			set;
		}

	  public bool SuspendPreferences {
			get;
			set;
		}

		public bool MenuCollapse {
			get;
			set;
		}

		public string Theme {
			get;
			set;
		}

		public bool ShowDeveloperTools {
			get { return _devTools; }
			set { _devTools = value; }
		}

		public bool OpenNewWindows {
			get { return _newWindows; }
			set { _newWindows = value; }
		}


		public virtual void SavePreferences(UserPreferences preferences) {
			// The suspension flag is skipped when no current user is available.
			if (UserSecurityService.IsCurrentUserAvailable) {
				UserSecurityService.CurrentUser.SuspendPreferences = this.SuspendPreferences;
			}

			preferences.DisableTooltips = DisableTooltips;
			preferences.MenuCollapse = MenuCollapse;
			preferences.HeaderHidden = HeaderHidden;
			preferences.Theme = Theme;
			preferences.OpenNewWindows = OpenNewWindows;
			preferences.ShowContentManagerButton = ShowContentManagerButton;
			preferences.ShowDeveloperTools = ShowDeveloperTools;
			preferences.Save();
      
      return;
		}
	}
}
