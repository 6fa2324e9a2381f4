/*
 * Shows one user dashboard inside a containing applet. InitView stores the dashboard id in saved
 * state and swaps in the sample dashboard view. InitialLoad then reads and clears that id, looks
 * up the user's dashboard config, and builds a group box holding a Dashboard control in the page's
 * dashboard container. CleanUpStateSettings also clears the stored id.
 */
using System;
using Welririx.Core;
using Welririx.Diagnostics;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;
using System.Web;
using System.Web.UI;

using System.Timers;
using System.Threading;
using Timer = System.Timers.Timer;

namespace Welririx.MyWelririx {
  /// <summary>
  /// Sample dashboard applet meant to be contained
  /// by a content applet.
  /// </summary>
  public class SampleDashboardApplet : ContainedVisualApplet {

    public Result InitView(String sUserDashboardId) {
      // When the container is already on the page, the id is not saved and the view is not
      // swapped, so a different id passed here has no effect.
      if (this.Page.FindControl("dashboard_sampleDashboard") == null) {
        this.SaveStateValue("dashboardId", sUserDashboardId);
        return SwapView("Sample", PagePath + "/SampleDashboard.ascx");
      }
      return Result.Success;
    }

    protected override Result InitialLoad() {

      string dashboardId = GetStateValue("dashboardId") as System.String;
      // The id is cleared right after reading, so it drives only one load.
      ClearStateValue("dashboardId");
 
      Control container = this.Page.FindControl("dashboard_sampleDashboard");

      container.Controls.Clear();

      if (dashboardId != null && dashboardId != System.String.Empty) { 
        DashboardUserConfig dbconfig = MyWelririxItemUserConfigCollection.Get(this.CurrentUser, this.Page.Session)[dashboardId] 
            as DashboardUserConfig;

        if (dbconfig != null) {
          int displayPanelsCount = 0;
          foreach (DashboardPanelUserConfig userConfig in dbconfig.UserPanelConfigs) {
            if (userConfig.Show) {
              displayPanelsCount++;
            }
          }
          // The width grows by 300 pixels per shown panel and is clamped to 200–800. For example,
          // 0 panels gives 200, 2 give 600, and 4 give 1200, clamped to 800. Only the inner
          // Dashboard uses this width; the box uses the config's width.
          int dashboardWidth = Math.Min(800, Math.Max(200, displayPanelsCount * 300));

          GroupBox dashboardBox = new GroupBox();
          dashboardBox.Width = dbconfig.Width;
          dashboardBox.Height = 200;

          dashboardBox.Style["POSITION"] = "absolute";
          dashboardBox.Style["LEFT"] = "0px";
          dashboardBox.Style["TOP"] = "20px";

          dashboardBox.GroupBoxTitle = dbconfig.Title;
          dashboardBox.ID = "welririxItem" + dbconfig.UserConfigId;
          dashboardBox.CanMinimize = false;

          Dashboard db = new Dashboard(dbconfig);
          db.ID = "db" + dbconfig.UserConfigId;
          db.Width = new Unit(dashboardWidth, UnitType.Pixel);
          db.Height = Unit.Parse("200px");
          db.SupressAlerts = true;
          dashboardBox.Controls.Add(db);

          db.LoadConfig();
          // These are assigned after LoadConfig, so they replace any values set while loading.
          db.RefreshRate = 0;
          db.ServerRule = null;

          container.Controls.Add(dashboardBox);
        }
      }
      return Result.Success;
    }

    protected override void CleanUpStateSettings() {
      base.CleanUpStateSettings();

      ClearStateValue("dashboardId");

      return;
    }
  }
}
