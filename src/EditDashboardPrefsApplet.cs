/*
 * Edits a dashboard's title and refresh rate in a user control swapped into the page container.
 * InitView keeps the configuration and swaps the view. The state overrides persist it under the
 * "dashboardConfig" key so InitialLoad, which runs later, can copy it into the form.
 */
namespace Welririx.MyWelririx
{
	using System.Web;
	
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	using Welririx.Core;
		
	public class EditDashboardPrefsApplet : ContainedVisualApplet
	{
		private Welririx.UI.Web.Controls.MyWelririxItemUserConfig _oConfig; 

		protected override string PageUrl
		{
			get {
				return base.PagePath + "/EditDashboardPrefs.ascx";
			}
		}

		protected override Core.Result InitialLoad()
		{
			// Both edit boxes must exist in the control's markup; otherwise the cast result is
			// null and setting Text throws.
			EditBox dashboardTitle = (EditBox) base.FindControl("eb_DashboardTitle");
			dashboardTitle.Text = _oConfig.Title;

			EditBox dashboardRefresh = (EditBox) base.FindControl("eb_DashboardRefresh");
			dashboardRefresh.Text = _oConfig.RefreshRate.ToString();
			
			return base.InitialLoad();
		}

		public Welririx.Core.Result InitView(Welririx.UI.Web.Controls.MyWelririxItemUserConfig oConfig)
		{
			_oConfig = oConfig;

			return SwapView(MyWelririxPage.UserControlContainer, PagePath + "/EditDashboardPrefs.ascx");
		}

		protected override void SaveStateSettings()
		{
			SaveStateValue("dashboardConfig", _oConfig);

			base.SaveStateSettings();
		}

		protected override Core.Result RetrieveStateSettings()
		{
			_oConfig = (Welririx.UI.Web.Controls.MyWelririxItemUserConfig) GetStateValue("dashboardConfig");

			return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue("dashboardConfig");

			base.CleanUpStateSettings();
		}
	}
}
