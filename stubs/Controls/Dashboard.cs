// Stand-in for the Welririx host: the framework's dashboard control, showing the panels and gauges of a dashboard.
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// Shows a user's dashboard: its shown panels with their gauges, refreshed every RefreshRate seconds through
	/// the ServerRule.
	/// </summary>
	public class Dashboard : WebControl
	{
		private readonly DashboardUserConfig m_Config;

		public Dashboard(DashboardUserConfig config)
			: base(HtmlTextWriterTag.Div)
		{
			m_Config = config;
			RefreshRate = config.RefreshRate;
		}

		public int RefreshRate { get; set; }
		public string ServerRule { get; set; }
		public bool SupressAlerts { get; set; }

		/// <summary>
		/// Loads the dashboard's configuration into the control; this stand-in reads it when it is shown.
		/// </summary>
		public void LoadConfig()
		{
		}

		public override string ToString()
		{
			return "Dashboard " + ID + " \"" + m_Config.Title + "\" refresh " + RefreshRate
				+ " panels: " + string.Join("; ", m_Config.UserPanelConfigs.Cast<DashboardPanelUserConfig>().Where(p => p.Show)
					.Select(p => p.PanelId + " (" + string.Join(", ", p.UserGaugeConfigs.Cast<DashboardGaugeUserConfig>().Select(g => g.GaugeId)) + ")"))
				+ (Width.IsEmpty ? "" : " width " + Width);
		}
	}
}
