/*
 * Loads one dashboard gauge's settings into whichever preference form its gauge type names.
 * InitView stores the panel and gauge, picks the form from the gauge type and swaps it into the
 * page container. The panel and gauge are kept in applet state between requests, and InitialLoad
 * later copies the gauge's values into the form's controls.
 */
namespace Welririx.MyWelririx {
	using System;
	using System.Drawing;
	using System.Web;

	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	using Welririx.Core;

	/// <summary>
	/// This is applet subclass which controls an existing user control class
	/// </summary>
	public class EditGaugePrefsApplet : ContainedVisualApplet 
	{
		private string _DashboardPanelStateId = "DashboardPanelUserConfig";
		private string _DashboardGaugeStateId = "DashboardGaugeUserConfig";

		private string m_sPageUrl;

		private Welririx.UI.Web.Controls.DashboardGaugeUserConfig _CurrentGauge;
		private Welririx.UI.Web.Controls.DashboardPanelUserConfig _CurrentPanel;

		protected override Result RetrieveStateSettings() {
			_CurrentGauge = (Welririx.UI.Web.Controls.DashboardGaugeUserConfig)GetStateValue(_DashboardGaugeStateId);
			_CurrentPanel = (Welririx.UI.Web.Controls.DashboardPanelUserConfig)GetStateValue(_DashboardPanelStateId);

			return base.RetrieveStateSettings();
		}

		protected override void SaveStateSettings() {
			SaveStateValue(_DashboardGaugeStateId, _CurrentGauge);
			SaveStateValue(_DashboardPanelStateId, _CurrentPanel);

			base.SaveStateSettings();
		}

		protected override void CleanUpStateSettings() {
			ClearStateValue(_DashboardPanelStateId);
			ClearStateValue(_DashboardGaugeStateId);

			base.CleanUpStateSettings();
		}

		protected override string PageUrl
		{
			get {
				return base.PagePath + m_sPageUrl;
			}
		}

		/// <summary>
		/// A public function which prepares /opens the user control. This methods should be called by the containing applet. 
		/// The containing applet can then use SwapInCurrentView to show the user control
		/// </summary>
		public Welririx.Core.Result InitView(Welririx.UI.Web.Controls.DashboardPanelUserConfig oPanelConfig, Welririx.UI.Web.Controls.DashboardGaugeUserConfig oGaugeConfig) {
			_CurrentPanel = oPanelConfig;
			_CurrentGauge = oGaugeConfig;

			// The form path comes from the gauge type named in the gauge's global configuration,
			// so DashboardGaugeGlobalConfig must not be null here; PageUrl appends this path to
			// PagePath.
			Welririx.UI.Web.Controls.DashboardGaugeType oGaugeType = Welririx.UI.Web.Controls.DashboardGaugeType.FromStringName(oGaugeConfig.DashboardGaugeGlobalConfig.Type);
			m_sPageUrl = oGaugeType.PreferencesFormUrl;

			return SwapView(MyWelririxPage.UserControlContainer, PageUrl);

		}

		protected override Welririx.Core.Result InitialLoad()
		{ 		 
			// Each gauge type's form may hold only some of these ids, and absent controls are
			// skipped. Colors map by range: normal is Range1, warning is Range2 and danger is
			// Range3.
			SetControlValueIfExists("_ebMaxValue", _CurrentGauge.MaxValue);
			SetControlValueIfExists("_ebRange2Begin", _CurrentGauge.Range2StartValue);
			SetControlValueIfExists("_ebRange3Begin", _CurrentGauge.Range3StartValue);
			SetControlValueIfExists("_ebWarningColor", _CurrentGauge.Range2Color);
			SetControlValueIfExists("_ebNormalColor", _CurrentGauge.Range1Color);
			SetControlValueIfExists("_ebDangerColor", _CurrentGauge.Range3Color);
			SetControlValueIfExists("_cbShowPoints", _CurrentGauge.ShowPoints);
			SetControlValueIfExists("_ebMaxItems",  _CurrentGauge.MaxItems);
			SetControlValueIfExists("_ebMinPercent", _CurrentGauge.MinPercent);
		
			return base.InitialLoad();
		}

		/// <summary>
		/// Sets a control by its type: an EditBox gets value.ToString(), a CheckBox needs a bool
		/// and a ColorSelector needs a Color, or the cast throws. Other control types are left
		/// unchanged. For example, a MaxValue of 100 shows as "100" in _ebMaxValue.
		/// </summary>
		private void SetControlValueIfExists(string controlId, object value) {
			System.Web.UI.Control _Control = (System.Web.UI.Control) FindControl(controlId);
			if (_Control != null) {
				if (_Control is Welririx.UI.Web.Controls.EditBox) {
					((EditBox) _Control).Text = value.ToString();
				} else if (_Control is Welririx.UI.Web.Controls.CheckBox) {
					((CheckBox) _Control).Checked = (bool) value;
				} else if (_Control is Welririx.UI.Web.Controls.ColorSelector) {
					((ColorSelector) _Control).ColorValue = (Color) value;
				}
			}
		}
	}
}
