/*
 * Shows and edits a user's general interface preferences in a user control swapped into the page
 * container. InitView stores the preferences object, and the state overrides keep it under the
 * "GeneralPreferences" key across requests. InitialLoad copies its flags into checkboxes and fills
 * the theme list from system configuration. Each public command method either flips a single
 * preference or stores the chosen theme on that object, then returns Success.
 */
namespace Welririx.MyWelririx
{
	using System.Collections.Generic;
	using System.Web;

	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	using Welririx.Core;

	using Welririx.Core.ConfigurationNew.Derived.Welririx8;

	/// <summary>
	/// This is applet subclass which controls an existing user control class
	/// </summary>
	public class EditGeneralPrefsApplet : ContainedVisualApplet 
	{		
	
		private GeneralPreferences _GeneralPrefs;
		
		protected override string PageUrl
		{
			get {
				return base.PagePath + "/EditGeneralPrefs.ascx";
			}
		}

		protected override void CleanUpStateSettings() 
		{
			ClearStateValue("GeneralPreferences");
			base.CleanUpStateSettings();
		}

		protected override void SaveStateSettings()
		{
			SaveStateValue("GeneralPreferences", _GeneralPrefs);

			base.SaveStateSettings();
		}

		protected override Core.Result RetrieveStateSettings()
		{
			_GeneralPrefs = (GeneralPreferences) GetStateValue("GeneralPreferences");

			return base.RetrieveStateSettings();
		}
		/// <summary>
		/// A public function which prepares /opens the user control. This methods should be called by the containing applet. 
		/// The containing applet can then use SwapInCurrentView to show the user control
		/// </summary>
		public Welririx.Core.Result InitView(GeneralPreferences oPref) {
			_GeneralPrefs = oPref; 

			return SwapView(MyWelririxPage.UserControlContainer, PageUrl);

		}

		protected override Core.Result InitialLoad()
		{ 		 
			// The suspend checkbox reflects the current user's SuspendPreferences, not
			// _GeneralPrefs, and stays at its default when no current user is available.
			CheckBox suspendPrefs = (CheckBox) FindControl("suspendPrefs");
			if (Core.Security.UserSecurityService.IsCurrentUserAvailable) {
				suspendPrefs.Checked = Core.Security.UserSecurityService.CurrentUser.SuspendPreferences; 
			}

			CheckBox disableTooltips = (CheckBox) FindControl("disableTooltips");
			// Assumes InitView or RetrieveStateSettings has set _GeneralPrefs; each checkbox below
			// mirrors one of its flags.
			disableTooltips.Checked = _GeneralPrefs.DisableTooltips;

			CheckBox hideHeader = (CheckBox) FindControl("hideHeader");
			hideHeader.Checked = _GeneralPrefs.HeaderHidden;

			CheckBox hideMenu = (CheckBox) FindControl("hideMenu");
			hideMenu.Checked = _GeneralPrefs.MenuCollapse;

			CheckBox showContent = (CheckBox) FindControl("showContent");
			showContent.Checked = _GeneralPrefs.ShowContentManagerButton;

			CheckBox newPopup = (CheckBox) FindControl("newPopup");
			newPopup.Checked = _GeneralPrefs.OpenNewWindows;

			CheckBox showDevTools = (CheckBox) FindControl("showDevTools");
			showDevTools.Checked = _GeneralPrefs.ShowDeveloperTools;
			// The developer-tools box is shown only in Development runtime mode, though its
			// checked state is set either way.
			showDevTools.IsVisible = Core.ServerApplication.SysConfig.RuntimeMode == Welririx8Config.RuntimeModes.Development;

			DropDownBox themeDdl = (DropDownBox) FindControl("theme");
			IEnumerable<ThemeConfigElement> oThemes = null;
			ThemesConfigElement themeElement = Core.ServerApplication.SysConfig.Config.RuntimeFlags.Themes;

			if (themeElement != null) {
				oThemes = themeElement.Themes;
			
				int themeCounter = 0;
				// A "----" placeholder comes first and is registered as the dropdown's none value,
				// ahead of one item per configured theme built from its Name and Package.
				DropDownItem noneSelector = new DropDownItem("----", " ", "");
				themeDdl.Items.Add(noneSelector);
				themeDdl.NoneValue = noneSelector;

				foreach(ThemeConfigElement theme in oThemes) {
					themeDdl.Items.Add(new DropDownItem(theme.Name, theme.Package, ""));
					themeCounter++;
				}

				themeDdl.SelectedValue = _GeneralPrefs.Theme;

				// The list is hidden when the themes element is missing or lists no themes; with
				// zero themes only the placeholder would remain.
				if (themeCounter == 0) {
					themeDdl.Visible = false;
				}
			} else {
				themeDdl.Visible = false;
			}

			return base.InitialLoad();
		}
		
		public Core.Result ChangeTheme()
		{
			// Reads the theme dropdown's current value and stores it in the preferences object as
			// read.
			string themeValue = GetControlValueContaining<string>("theme");

			_GeneralPrefs.Theme = themeValue;

			return Core.Result.Success;
		}

		/// <summary>
		/// Each toggle sets one flag on the in-memory preferences object, which the state overrides
		/// carry to later requests.
		/// </summary>
		public Core.Result HideHeader()
		{
			_GeneralPrefs.HeaderHidden = true;
			return Core.Result.Success;
		}

		public Core.Result ShowHeader()
		{
			_GeneralPrefs.HeaderHidden = false;
			return Core.Result.Success;
		}

		public Core.Result HideMenu()
		{
			_GeneralPrefs.MenuCollapse = true;
			return Core.Result.Success;
		}

		public Core.Result ShowMenu()
		{
			_GeneralPrefs.MenuCollapse = false;
			return Core.Result.Success;
		}

		public Core.Result ShowContent()
		{
			_GeneralPrefs.ShowContentManagerButton = true;
			return Core.Result.Success;
		}

		public Core.Result HideContent()
		{
			_GeneralPrefs.ShowContentManagerButton = false;
			return Core.Result.Success;
		}

		public Core.Result DisableTooltips()
		{
			_GeneralPrefs.DisableTooltips = true;
			return Core.Result.Success;
		}

		public Core.Result EnableTooltips()
		{
			_GeneralPrefs.DisableTooltips = false;
			return Core.Result.Success;
		}

		/// <summary>
		/// Writes SuspendPreferences on the preferences object, while InitialLoad takes the
		/// checkbox value from the current user's record instead.
		/// </summary>
		public Core.Result SuspendPrefs()
		{
			_GeneralPrefs.SuspendPreferences = true;
			return Core.Result.Success;
		}

		public Core.Result EnablePrefs()
		{
			_GeneralPrefs.SuspendPreferences = false;
			return Core.Result.Success;
		}

		/// <summary>
		/// Sets the flag even outside Development mode, where InitialLoad hides its checkbox.
		/// </summary>
		public Core.Result ShowDeveloperTools()
		{
			_GeneralPrefs.ShowDeveloperTools = true;
			return Core.Result.Success;
		}

		public Core.Result HideDeveloperTools()
		{
			_GeneralPrefs.ShowDeveloperTools = false;
			return Core.Result.Success;
		}

		public Core.Result EnableOpenNewWindows()
		{
			_GeneralPrefs.OpenNewWindows = true;
			return Core.Result.Success;
		}
		public Core.Result DisableOpenNewWindows()
		{
			_GeneralPrefs.OpenNewWindows = false;
			return Core.Result.Success;
		}
	}
}
