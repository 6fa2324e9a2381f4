/*
 * Opens a modal preferences dialog for one named dashboard and fills its tree with that dashboard
 * and its gauges. InitView records the name and opens the page. The state overrides carry the name
 * across requests under one key, so InitialLoad can look up the dashboard's user configuration and
 * build the nodes.
 */
namespace Welririx.MyWelririx {		
	public class DashboardPrefsApplet : MyWelririxPrefsApplet {		
		private string m_sDashboardNameStateId = "dashboardId2";
		private string m_sDashboardName;

		protected override void SaveStateSettings() {
			SaveStateValue(m_sDashboardNameStateId, m_sDashboardName);

			base.SaveStateSettings();
		}

		protected override Welririx.Core.Result RetrieveStateSettings() {
			m_sDashboardName = (string)GetStateValue(m_sDashboardNameStateId);

			return base.RetrieveStateSettings();
		}
		
		protected override void CleanUpStateSettings() {
			ClearStateValue(m_sDashboardNameStateId);

			base.CleanUpStateSettings();
		}

		public Welririx.Core.Result InitView(string sDashboardName) {

			m_sDashboardName = sDashboardName;

			string sTitle = "";			
			Welririx.Core.ServerApplication.Strings.LoadLocalString(ref sTitle, this, "MyWelririxItemPreferences");

			return OpenModalWindow(PagePath + "/DashboardPrefs.aspx", 750, 536, sTitle);			
		}

		protected override Welririx.Core.Result InitialLoad() {

			// Assumes m_sDashboardName was set by InitView or restored from state, and that the
			// page is a DashboardPrefs; otherwise _page is null and the first Tree access throws.
			Welririx.UI.Web.Controls.MyWelririxItemUserConfig oDashboardConfig = m_oUserConfigCollection[m_sDashboardName];
						
			DashboardPrefs _page = Page as DashboardPrefs;
			Welririx.Core.Result oResult = Core.Result.Success;

			if (oResult.IsSuccess) {
				_page.Tree.OnSelectRuleId = "evt_TreeNodeSelect";
				_page.Tree.CascadeChecks = true;
				_page.Tree.ShowRootNode = false;
				Welririx.UI.Web.Controls.TreeNodeWeb oDashboardNode = new Welririx.UI.Web.Controls.TreeNodeWeb();
				_page.Tree.RootNode.Children.Add(oDashboardNode);

				oDashboardNode.NodeId = MyWelririxPrefsApplet.m_sUserItemNodeIdPrefix + MyWelririxPrefsApplet.m_sNodeIdPunctuator + oDashboardConfig.UserConfigId;
				oDashboardNode.HasCheckBox = true;
				oDashboardNode.DisplayText = oDashboardConfig.Title;
				oDashboardNode.CheckedState = Welririx.UI.Web.Controls.TreeCheckedState.Unchecked;

				Welririx.UI.Web.Controls.MyWelririxItemTypesInfo oDashboardType = Welririx.UI.Web.Controls.MyWelririxItemTypesInfo.LookupConfig(oDashboardConfig);
				oDashboardNode.IconUrl = "none"; 
				oDashboardNode.MightHaveChildren = oDashboardType.MightHaveChildPreferences;

				// Only a DashboardUserConfig gets gauge children; any other item type leaves a
				// lone dashboard node.
				if (oDashboardConfig is Welririx.UI.Web.Controls.DashboardUserConfig) {
					Welririx.UI.Web.Controls.DashboardUserConfig oDashboard = oDashboardConfig as Welririx.UI.Web.Controls.DashboardUserConfig;

					foreach (Welririx.UI.Web.Controls.DashboardPanelUserConfig oPanel in oDashboard.UserPanelConfigs) {

						foreach (Welririx.UI.Web.Controls.DashboardGaugeUserConfig oGauge in oPanel.UserGaugeConfigs) {
							Welririx.UI.Web.Controls.TreeNodeWeb oGaugeNode = new Welririx.UI.Web.Controls.TreeNodeWeb();
							oGaugeNode.DisplayText = oGauge.GaugeId;
							oGaugeNode.HasCheckBox = true;
							// A gauge leans toward checked when its panel is shown and toward
							// unchecked when the panel is hidden, so all gauges of one panel share
							// a state.
							oGaugeNode.CheckedState = oPanel.Show ? Welririx.UI.Web.Controls.TreeCheckedState.LeaningTowardChecked : Welririx.UI.Web.Controls.TreeCheckedState.LeaningTowardUnchecked;
							// For config 7, panel P1 and gauge G3, the id is the gauge prefix, 7,
							// P1 and G3, each joined by the punctuator, so gauges with the same id
							// in different panels stay distinct.
							oGaugeNode.NodeId = MyWelririxPrefsApplet.m_sDashboardGaugeNodeIdPrefix + MyWelririxPrefsApplet.m_sNodeIdPunctuator + oDashboardConfig.UserConfigId + MyWelririxPrefsApplet.m_sNodeIdPunctuator + oPanel.PanelId + MyWelririxPrefsApplet.m_sNodeIdPunctuator + oGauge.GaugeId;
							Welririx.UI.Web.Controls.DashboardGaugeType oGaugeType = oGauge.DashboardGaugeGlobalConfig != null ? Welririx.UI.Web.Controls.DashboardGaugeType.FromStringName(oGauge.DashboardGaugeGlobalConfig.Type) : null;
							oGaugeNode.IconUrl = "none"; 
							oGaugeNode.MightHaveChildren = false;

							oDashboardNode.Children.Add(oGaugeNode);
							// Folds each gauge's state into the dashboard node's state with a
							// bitwise OR; the dashboard node's state starts as Unchecked.
							oDashboardNode.CheckedState |= oGaugeNode.CheckedState;
						}
					}
				}

				// Queued last, so the client selects the dashboard node by the id assigned above.
				_page.AddCommand(new Welririx.UI.Web.Controls.CmdTreeSelectNode(_page.Tree.ClientID, oDashboardNode.NodeId));
			}

			return oResult;
		}
	}
}
