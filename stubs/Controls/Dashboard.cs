// Stand-in for the Welririx host: the framework's dashboard control, showing the panels and gauges of a dashboard.
using System.Collections.Generic;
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
		private List<string> m_Panels;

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
		/// Loads the shown panels and their gauges from the dashboard's configuration into the control.
		/// </summary>
		public void LoadConfig()
		{
			m_Panels = new List<string>();
			foreach (DashboardPanelUserConfig panel in m_Config.UserPanelConfigs)
			{
				if (panel.Show)
				{
					m_Panels.Add(panel.PanelId + " (" + string.Join(", ", panel.UserGaugeConfigs.Cast<DashboardGaugeUserConfig>().Select(g => g.GaugeId)) + ")");
				}
			}
		}

		public override string ToString()
		{
			return "Dashboard " + ID + " \"" + m_Config.Title + "\" refresh " + RefreshRate
				+ (m_Panels == null ? "" : " panels: " + string.Join("; ", m_Panels)) + (Width.IsEmpty ? "" : " width " + Width);
		}
	}
}
