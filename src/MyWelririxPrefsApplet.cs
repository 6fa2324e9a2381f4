/*
 * Runs a modal preferences editor with a tree of categories on the left and an editing pane on the
 * right, which shows a user control or a child applet for the selected node. Each tree node id
 * encodes what the node edits, and InterpretTreeNode turns an id back into either a preferences
 * object or an item, dashboard or gauge user config. Every tree event first writes pending
 * checkbox changes and the visible pane's values into those objects, then acts on the node. Edits
 * live in a session working copy of the user's item configs and in per-category fields carried
 * between requests by SaveStateSettings and RetrieveStateSettings. evt_Apply saves both and closes
 * the window, and _CurrentPrefType tells UpdateFromScreen which pane's controls to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Xml;

using Welririx.AssetManagement;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.Prefs;
using Welririx.Core.ConfigurationNew.Derived.Dashboard;
using Welririx.Inventory;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Security.Authentication;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.WorkManagement;
using Welririx.GIS;
using Welririx.MyWelririx.Baa;
using Welririx.MyWelririx.WorkOrders;
using Welririx.MyWelririx.Inventory;

using IDictionary = System.Collections.IDictionary;

namespace Welririx.MyWelririx
{
	/// <summary>
	/// Child applet that owns the whole editor window; the panes it shows are placed in
	/// MyWelririxPage.UserControlContainer, either by SwapView with an .ascx path or by
	/// AddChildApplet with a moniker.
	/// </summary>
	public class MyWelririxPrefsApplet : ChildVisualApplet
	{
        /// <summary>
        /// State key under which SaveStateSettings stores _CurrentPrefType and
        /// RetrieveStateSettings reads it back.
        /// </summary>
        internal static readonly string m_sCurrentPrefTypeStateId = "CurrentPrefType";
        /// <summary>
        /// Identifies which editing pane is currently shown, so UpdateFromScreen knows which
        /// controls to read back into which object; None means there is nothing to read.
        /// </summary>
        private enum PrefTypes
        {
            None = 0,
            MyWelririx,
            AssetLifeHistory,
            General,
            MapDrawer,
            Gauge,
            Asset,
            WOApproval,
            InvApproval,
            WOSummary,
        }

        /// <summary>
        /// State key holding the UserConfigId of the item or dashboard being edited; handlers write
        /// it directly, and evt_Cancel passes it to CloseModalView so the opener learns which item
        /// was edited.
        /// </summary>
        internal static readonly string m_sCurrentItemIdStateId = "CurrentEditingDashboard";
		internal static readonly string m_sCurrentEditingConfigStateId = "dashboardConfig";
		internal static readonly string m_sCurrentEditingPanelConfigStateId = "DashboardPanelConfig";
		internal static readonly string m_sCurrentEditingGaugeConfigStateId = "DashboardGaugeConfig";
        /// <summary>
        /// The keys below pair one to one with the preference fields in SaveStateSettings and
        /// RetrieveStateSettings; adding a category needs a key here, a field, and entries in both
        /// methods and in CleanUpStateSettings.
        /// </summary>
        internal static readonly string m_sGISPreferenceStateId = "GISPreference";
        internal static readonly string m_sGeneralPreferenceStateId = "GeneralPreferences";
        internal static readonly string m_sAssetLifeHistoryPreferenceStateId = "AssetLifeHistoryPreferences";
        internal static readonly string m_sAssetPreferenceStateId = "AssetPreferences";
        /// <summary>
        /// Node ids are built from these prefixes joined by "|": "ItemFamily|&lt;family&gt;",
        /// "Item|&lt;family&gt;|&lt;item&gt;" for a global item with no user copy,
        /// "UserItem|&lt;userConfigId&gt;", and
        /// "UserDashboardGauge|&lt;dashboard&gt;|&lt;panel&gt;|&lt;gauge&gt;".
        /// </summary>
        internal static readonly string m_sItemFamilyNodeIdPrefix = "ItemFamily";
		internal static readonly string m_sGlobalItemNodeIdPrefix = "Item";
		internal static readonly string m_sUserItemNodeIdPrefix = "UserItem";
		internal static readonly string m_sDashboardGaugeNodeIdPrefix = "UserDashboardGauge";
		internal static readonly string m_sNodeIdPunctuator = "|";
		/// <summary>
		/// Id of the tree node whose expansion lists the item families; evt_GetNodeChildren
		/// compares against it exactly.
		/// </summary>
		internal static readonly string m_sItemPreferencesNodeId = "MyWelririxItemPreferences";
        /// <summary>
        /// Id of the Tree control; GetControlValue on it returns the TreeSelectionState with the
        /// acted-on node and the checkbox changes.
        /// </summary>
        internal static readonly string m_sTreeControlId = "PreferencesTree";
        internal static readonly string m_sWorkOrderApprovalPreferenceStateId = "WorkOrderApprovalPreferences";
        internal static readonly string m_sInventoryApprovalPreferenceStateId = "InventoryApprovalPreferences";
        internal static readonly string m_sWorkOrderSummaryPreferencesStateId = "WorkOrderSummaryPreferences";
        /// <summary>
        /// State key for _CustomPreferenceValues, the values gathered from custom preference
        /// applets.
        /// </summary>
        internal static readonly string m_sCustomPreferenceList = "CustomListOfPreferences";
        /// <summary>
        /// State key for _CurrentPreferenceAppletInstance, the id of the custom preference applet
        /// now shown.
        /// </summary>
        internal static readonly string m_sCurrentCustomPreferenceInstance = "CurrentCustomPreferenceApplet";
		
		/// <summary>
		/// Item config whose pane is shown when _CurrentPrefType is MyWelririx;
		/// UpdateMyWelririxPreferencesFromScreen writes into it.
		/// </summary>
		private MyWelririxItemUserConfig _CurrentConfig = null;
		/// <summary>
		/// Panel and gauge being edited when _CurrentPrefType is Gauge;
		/// UpdateGaugePreferencesFromScreen writes into the gauge.
		/// </summary>
		private DashboardPanelUserConfig _CurrentPanelConfig = null;
		private DashboardGaugeUserConfig _CurrentGaugeConfig = null;
		/// <summary>
		/// Each category field below is filled when its node is selected and stays set until
		/// evt_Apply saves it and sets it back to null, so Apply only saves categories the user
		/// opened in this session.
		/// </summary>
		private Welririx.GIS.GISPreferences _GISPreferences = null;
        private GeneralPreferences _GeneralPreferences = null;
        private AssetLifeHistoryPreferences _AssetLifeHistoryPreferences = null;
        private AssetPreferences _AssetPreferences = null;
        private WorkOrderApprovalPreferences _WorkOrderApprovalPreferences = null;
        private InventoryApprovalPreferences _InventoryApprovalPreferences = null;
        private WorkOrderSummaryPreferences _WorkOrderSummaryPreferences = null;

        /// <summary>
        /// Applet id returned by AddChildApplet for a custom preference moniker; evt_TreeNodeSelect
        /// clears it on every selection, and UpdateMyWelririxPreferencesFromScreen uses it to find
        /// the applet again.
        /// </summary>
        private string _CurrentPreferenceAppletInstance = null;
        /// <summary>
        /// Preference key to value pairs filled by custom preference applets through
        /// StorePreferences; evt_Apply writes each pair to CurrentUser.Preferences.
        /// </summary>
        private Dictionary<string, object> _CustomPreferenceValues = new Dictionary<string, object>();

        /// <summary>
        /// Starts at None and is reset there by InitialLoad and ClearAllPreference, so the first
        /// flush reads no controls.
        /// </summary>
        private PrefTypes _CurrentPrefType = PrefTypes.None;

		/// <summary>
		/// A user config collection which is not saved into the session
		/// until the user hits save (so we don't have to redo things
		/// every time they change tabs and create bugs). If you retrieve config
		/// objects, you will retrieve editable copies until we do the transplant.
		/// Do not change the session collection variable independently.
		/// </summary>
		protected MyWelririxItemUserConfigCollection m_oUserConfigCollection
		{
			// On first access the working copy is loaded for CurrentUser and cached in the session
			// under TempUserDashboardConfigs; every later access returns that same instance, so
			// edits pile up in it until Save is called or CleanUpStateSettings drops it.
			get
			{
				MyWelririxItemUserConfigCollection oConfig =
					Page.Session[SessionConstants.TempUserDashboardConfigs] as MyWelririxItemUserConfigCollection;
				// A missing or differently typed session entry both yield null here and cause a
				// fresh load.
				if (oConfig == null)
				{
					oConfig = MyWelririxItemUserConfigCollection.Get(CurrentUser, Page.Session);
					Page.Session[SessionConstants.TempUserDashboardConfigs] = oConfig;
				}
				return oConfig;
			}
		}


		/// <summary>
		/// Removing the session working copy makes the next opening of the editor reload the user's
		/// saved configs, so unsaved edits are dropped; the state keys cleared here cover
		/// everything SaveStateSettings writes plus the current item id.
		/// </summary>
		protected override void
			CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			Page.Session.Remove(SessionConstants.TempUserDashboardConfigs);
			ClearStateValue(m_sCurrentItemIdStateId);
			ClearStateValue(m_sCurrentEditingConfigStateId);
			ClearStateValue(m_sCurrentEditingPanelConfigStateId);
			ClearStateValue(m_sCurrentEditingGaugeConfigStateId);
            ClearStateValue(m_sGISPreferenceStateId);
            ClearStateValue(m_sGeneralPreferenceStateId);
            ClearStateValue(m_sAssetLifeHistoryPreferenceStateId);
            ClearStateValue(m_sAssetPreferenceStateId);
            ClearStateValue(m_sCurrentPrefTypeStateId);
            ClearStateValue(m_sWorkOrderApprovalPreferenceStateId);
            ClearStateValue(m_sInventoryApprovalPreferenceStateId);
            ClearStateValue(m_sWorkOrderSummaryPreferencesStateId);
            ClearStateValue(m_sCustomPreferenceList);
            ClearStateValue(m_sCurrentCustomPreferenceInstance);
		}

		/// <summary>
		/// Writes each editing field to applet state at the end of a request; RetrieveStateSettings
		/// reads the same keys back on the next request, so both lists must stay in step.
		/// </summary>
		protected override void
			SaveStateSettings()
		{
			SaveStateValue(m_sCurrentEditingConfigStateId,
						   _CurrentConfig);
			SaveStateValue(m_sCurrentEditingPanelConfigStateId,
						   _CurrentPanelConfig);
			SaveStateValue(m_sCurrentEditingGaugeConfigStateId,
						   _CurrentGaugeConfig);
            SaveStateValue(m_sGISPreferenceStateId,
                           _GISPreferences);
            SaveStateValue(m_sGeneralPreferenceStateId,
                           _GeneralPreferences);
            SaveStateValue(m_sAssetLifeHistoryPreferenceStateId,
                           _AssetLifeHistoryPreferences);
            SaveStateValue(m_sAssetPreferenceStateId,
                           _AssetPreferences);
            SaveStateValue(m_sCurrentPrefTypeStateId,
                           _CurrentPrefType);
            SaveStateValue(m_sWorkOrderApprovalPreferenceStateId,
                           _WorkOrderApprovalPreferences);
            SaveStateValue(m_sInventoryApprovalPreferenceStateId,
                           _InventoryApprovalPreferences);
            SaveStateValue(m_sWorkOrderSummaryPreferencesStateId,
                           _WorkOrderSummaryPreferences);
            SaveStateValue(m_sCurrentCustomPreferenceInstance,
                           _CurrentPreferenceAppletInstance);
            SaveStateValue(m_sCustomPreferenceList,
                           _CustomPreferenceValues);
			base.SaveStateSettings();
		}

		/// <summary>
		/// Restores the fields written by SaveStateSettings; the direct casts throw if a key holds
		/// a value of some other type.
		/// </summary>
		protected override Result
			RetrieveStateSettings()
		{
			_CurrentConfig = (MyWelririxItemUserConfig)GetStateValue(m_sCurrentEditingConfigStateId);
			_CurrentPanelConfig = (DashboardPanelUserConfig)GetStateValue(m_sCurrentEditingPanelConfigStateId);
			_CurrentGaugeConfig = (DashboardGaugeUserConfig)GetStateValue(m_sCurrentEditingGaugeConfigStateId);
            _GISPreferences = (Welririx.GIS.GISPreferences)GetStateValue(m_sGISPreferenceStateId);
            _GeneralPreferences = (GeneralPreferences)GetStateValue(m_sGeneralPreferenceStateId);
            _AssetLifeHistoryPreferences = (AssetLifeHistoryPreferences)GetStateValue(m_sAssetLifeHistoryPreferenceStateId);
            _AssetPreferences = (AssetPreferences)GetStateValue(m_sAssetPreferenceStateId);
            // The unboxing cast needs a PrefTypes value under this key; SaveStateSettings writes
            // one on each save.
            _CurrentPrefType = (PrefTypes)(GetStateValue(m_sCurrentPrefTypeStateId));
            _WorkOrderApprovalPreferences = (WorkOrderApprovalPreferences)GetStateValue(m_sWorkOrderApprovalPreferenceStateId);
            _InventoryApprovalPreferences = (InventoryApprovalPreferences)GetStateValue(m_sInventoryApprovalPreferenceStateId);
            _WorkOrderSummaryPreferences = (WorkOrderSummaryPreferences)GetStateValue(m_sWorkOrderSummaryPreferencesStateId);
            _CurrentPreferenceAppletInstance = GetStateValue<string>(m_sCurrentCustomPreferenceInstance);
            // Replaces the empty dictionary from the field initializer with the stored one.
            _CustomPreferenceValues = GetStateValue<Dictionary<string, object>>(m_sCustomPreferenceList);
			return base.RetrieveStateSettings();
		}

        /// <summary>
        /// Opens MyWelririxPrefs.aspx in an 850 by 736 modal window titled with the local string
        /// "EditMyWelririx".
        /// </summary>
        public override Result InitView()
        {
            string sTitle = "";
            ServerApplication.Strings.LoadLocalString(ref sTitle, this, "EditMyWelririx");
            return OpenModalWindow(PagePath + "/MyWelririxPrefs.aspx", 850, 736, sTitle);
        }

		/// <summary>
		/// Adds one top-level node per licensed server module; nodes marked MightHaveChildren get
		/// their children later from evt_GetNodeChildren when expanded, while the GIS node has
		/// none. The item-preferences root and any general node are not added here.
		/// </summary>
		protected override Result
			InitialLoad()
		{
			Result res = Result.Success;
			Tree oTree = (Tree)FindControl(m_sTreeControlId);
			// With no tree control found, no nodes are added but the pref type is still reset.
			if (oTree != null)
			{
                if(CurrentUser.HasPurchasedServerLicense("GIS Map Drawer"))
                {
                    TreeNodeWeb node = new TreeNodeWeb();
                    node.DisplayText = LoadLocalString("DorverenGIS");
                    node.NodeId = "GISPreferences";
                    node.HasCheckBox = false;
                    node.MightHaveChildren = false;
                    node.IconUrl = "none";
                    oTree.RootNode.Children.Add(node);
                }

                if (CurrentUser.HasPurchasedServerLicense("Asset Management"))
                {
                    TreeNodeWeb node = new TreeNodeWeb();
                    node.DisplayText = LoadLocalString("AssetPreferences");
                    node.NodeId = "AssetPreferences";
                    node.HasCheckBox = false;
                    node.MightHaveChildren = true;
                    node.IconUrl = "none";
                    oTree.RootNode.Children.Add(node);
                }

                if (CurrentUser.HasPurchasedServerLicense("Work Management"))
                {
                    TreeNodeWeb node = new TreeNodeWeb();
                    node.DisplayText = LoadLocalString("WorkManagementPreferences");
                    node.NodeId = "WorkManagementPreferences";
                    node.HasCheckBox = false;
                    node.MightHaveChildren = true;
                    node.IconUrl = "none";
                    oTree.RootNode.Children.Add(node);
                }

                if (CurrentUser.HasPurchasedServerLicense("Materials Management"))
                {
                    TreeNodeWeb node = new TreeNodeWeb();
                    node.DisplayText = LoadLocalString("InventoryPreferences");
                    node.NodeId = "InventoryPreferences";
                    node.HasCheckBox = false;
                    node.MightHaveChildren = true;
                    node.IconUrl = "none";
                    oTree.RootNode.Children.Add(node);
                }
			}
            // Nothing is shown yet, so the next flush must not read any pane's controls.
            _CurrentPrefType = PrefTypes.None;
			return res;
		}

		/// <summary>
		/// Tree expansion handler: adds the children of ActionNodeId to the client tree as
		/// commands, choosing by node id; group nodes get fixed child nodes, families get their
		/// items, and dashboards get their gauges.
		/// </summary>
		public Result
			evt_GetNodeChildren()
		{
			Result res = Result.Success;

			// Save pending changes of right-hand pane
			// in UI and internally.
			res += UpdateChecks();
			res += UpdateFromScreen();

			// The result is used without a null check, so this handler relies on the tree posting
			// a TreeSelectionState.
			TreeSelectionState state = GetControlValue(m_sTreeControlId) as TreeSelectionState;
			string sNodeId = state.ActionNodeId;

			// Expanding the item-preferences root lists the families.
			if (sNodeId == m_sItemPreferencesNodeId)
			{
				res += LoadFamiliesIntoTree();
			}
			else if (sNodeId.StartsWith(m_sItemFamilyNodeIdPrefix + m_sNodeIdPunctuator))
			{
				// The family name is everything after the first "|", for example "ItemFamily|Fam1"
				// gives "Fam1".
				string sFam = state.ActionNodeId.Substring(
					1 + state.ActionNodeId.IndexOf(m_sNodeIdPunctuator));
				res += LoadItemsIntoTree(sFam);
			}
            else if (sNodeId.CompareTo("AssetPreferences") == 0)
            {
                TreeNodeWeb node = new TreeNodeWeb();
                                               
                node.DisplayText = LoadLocalString("AssetLifeHistoryPreferences");
                node.NodeId = "AssetLifeHistoryPreferences";
                node.HasCheckBox = false;
                node.MightHaveChildren = false;
                node.IconUrl = "none";
                // Children are sent to the client as CmdAddTreeNode commands under the expanded
                // node rather than being added to a server-side tree.
                Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId, sNodeId, node));
            }
            else if (sNodeId.CompareTo("WorkManagementPreferences") == 0)
            {
                TreeNodeWeb node = new TreeNodeWeb();

                node.DisplayText = LoadLocalString("WOApprovalsForReview");
                node.NodeId = "WOApprovalsForReview";
                node.HasCheckBox = false;
                node.MightHaveChildren = false;
                node.IconUrl = "none";
                Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId, sNodeId, node));

                // A second node is sent under the same parent; "WOInfoviewer" may have children,
                // which the next branch supplies.
                node = new TreeNodeWeb();

                node.DisplayText = LoadLocalString("WOSummary");
                node.NodeId = "WOInfoviewer";
                node.HasCheckBox = false;
                node.MightHaveChildren = true;
                node.IconUrl = "none";
                Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId, sNodeId, node));

            }
            else if (sNodeId.CompareTo("WOInfoviewer") == 0)
            {
                // The "_Panels" and "_QuickLinks" suffixes are what evt_TreeNodeSelect later
                // checks to choose the grid to show.
                TreeNodeWeb node = new TreeNodeWeb();

                node.DisplayText = LoadLocalString("WOSummaryPanels");
                node.NodeId = "WOInfoviewer_Panels";
                node.HasCheckBox = false;
                node.MightHaveChildren = false;
                node.IconUrl = "none";
                Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId, sNodeId, node));

                node = new TreeNodeWeb();

                node.DisplayText = LoadLocalString("WOSummaryQuickLinks");
                node.NodeId = "WOInfoviewer_QuickLinks";
                node.HasCheckBox = false;
                node.MightHaveChildren = false;
                node.IconUrl = "none";
                Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId, sNodeId, node));

            }
            else if (sNodeId.CompareTo("InventoryPreferences") == 0)
            {
                TreeNodeWeb node = new TreeNodeWeb();

                node.DisplayText = LoadLocalString("InvApprovalsForReview");
                node.NodeId = "InvApprovalsForReview";
                node.HasCheckBox = false;
                node.MightHaveChildren = false;
                node.IconUrl = "none";
                Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId, sNodeId, node));
            }
			else
			{
				// Any other id is looked up; a global dashboard is first realized as a hidden user
				// config, which replaces its tree node and rewrites sNodeId to the new "UserItem|"
				// id before its gauges are added under it.
				object oNodeData = InterpretTreeNode(sNodeId);

				if (oNodeData is DashboardConfigElement)
				{
					MyWelririxItemUserConfig oUserConfig;
					res += RealizeItem(ref sNodeId,
									   (DashboardConfigElement)(oNodeData),
									   out oUserConfig,
									   false);
					// Kept in step with the replaced node so later code in this request refers to
					// the new id.
					state.ActionNodeId = sNodeId;
					res += LoadGaugesIntoTree(oUserConfig as DashboardUserConfig, sNodeId);
				}
				else if (oNodeData is DashboardUserConfig)
				{
					res += LoadGaugesIntoTree((DashboardUserConfig)(oNodeData), sNodeId);
				}
				else
				{
					// Nodes with nothing to add, including items other than dashboards, are told
					// they have no more children so the tree stops asking.
					res += Page.AddCommand(new CmdNoMoreTreeNodes(
											   m_sTreeControlId, sNodeId));
				}
			}
			return res;
		}

        /// <summary>
        /// Empties the user's item configs and in-memory edits first; only if that succeeds are all
        /// stored preferences deleted, and only after a successful delete are they reloaded and the
        /// confirmation message shown.
        /// </summary>
        public Result ClearPreferences()
        {
            Result res = ClearAllPreference();
            if (res.IsSuccess)
            {
                res = CurrentUser.Preferences.DeleteAll();
                if(res.IsSuccess)
                {
                    CurrentUser.Preferences.Reload();
                }

                if(res.IsSuccess)
                {
                    res += OpenMessageBox(LoadLocalString("DeletePrefs"), CmdShowMessageBox.MessageBoxType.OK);
                }
            }
            return res;
        }

		/// <summary>
		/// Deletes the user's saved My Welririx items and drops the preferences being edited, so that nothing the user
		/// saved is written back; ClearPreferences then deletes the user's stored preferences.
		/// </summary>
		private Result ClearAllPreference()
		{
			Result res = Result.Success;
			MyWelririxItemUserConfigCollection oCollection = m_oUserConfigCollection;
			// Removing from the end keeps the remaining indices valid while RemoveAt shrinks the
			// collection.
			for (int i = oCollection.Count - 1; i >= 0; i--)
			{
				oCollection.RemoveAt(i);
			}
			// Saving the emptied working copy persists the removal of every item config.
			oCollection.Save();

			_CurrentConfig = null;
			_CurrentPanelConfig = null;
			_CurrentGaugeConfig = null;
			_GISPreferences = null;
			_GeneralPreferences = null;
			_AssetLifeHistoryPreferences = null;
			_AssetPreferences = null;
			_WorkOrderApprovalPreferences = null;
			_InventoryApprovalPreferences = null;
			_WorkOrderSummaryPreferences = null;
			// A new empty dictionary instead of null, since evt_Apply iterates it.
			_CustomPreferenceValues = new Dictionary<string, object>();
			_CurrentPrefType = PrefTypes.None;
			// With no current item id, evt_Cancel closes the window without naming an item.
			ClearStateValue(m_sCurrentItemIdStateId);
			// The pane shows NoPrefs because nothing is selected for editing any more.
			res += SwapView(MyWelririxPage.UserControlContainer, PagePath + "/NoPrefs.ascx");
			return res;
		}

		/// <summary>
		/// Tree selection handler: flushes pending edits, resolves the clicked node, stores the
		/// matching object in its field, sets _CurrentPrefType and shows the editing pane for it,
		/// then refocuses the node.
		/// </summary>
		public Result
			evt_TreeNodeSelect()
		{
			Result res = Result.Success;
			// Cleared so a custom applet from an earlier selection is not looked up for the new
			// pane; it is set again only in the custom moniker branch.
			_CurrentPreferenceAppletInstance = null;

			// Save pending changes of right-hand pane
			// in UI and internally.
			res += UpdateChecks();
			res += UpdateFromScreen();

			TreeSelectionState state = GetControlValue(m_sTreeControlId) as TreeSelectionState;
			string sNodeId = state.ActionNodeId;

			// A global item that has no user copy yet is realized here with Show false, so
			// selecting it creates a hidden user config and the pane then edits that config.
			object oNodeData = InterpretTreeNode(sNodeId);
			if (oNodeData is IMyWelririxItemConfigElement)
			{
				MyWelririxItemUserConfig oNew;
				res += RealizeItem(ref sNodeId, (IMyWelririxItemConfigElement)(oNodeData),
								   out oNew, false);
				state.ActionNodeId = sNodeId;
				oNodeData = oNew;
			}

			if (oNodeData is MyWelririxItemUserConfig)
			{
				_CurrentConfig = (MyWelririxItemUserConfig)(oNodeData);
				// Remembered so evt_Cancel can report this item to the opener.
				SaveStateValue(m_sCurrentItemIdStateId,
							   _CurrentConfig.UserConfigId);
                _CurrentPrefType = PrefTypes.MyWelririx;

                string newApplet = null;
                // the preferences have not been specified in the configuration file
                if (string.IsNullOrEmpty(_CurrentConfig.GlobalConfig.PreferenceMoniker))
                {
				    res += AddChildApplet(typeof(EditDashboardPrefsApplet).FullName,
					    	       ref newApplet,
						    	   null, MyWelririxPage.UserControlContainer,
							       oNodeData);
                }
                // using the custom preference moniker
                else
                {
                    // The custom preference applet named by the moniker gets the item config and
                    // _CustomPreferenceValues; its instance id is kept so
                    // UpdateMyWelririxPreferencesFromScreen can find it and collect its values.
                    res += AddChildApplet(_CurrentConfig.GlobalConfig.PreferenceMoniker,
                                       ref newApplet,
                                       null, MyWelririxPage.UserControlContainer,
                                       oNodeData,
                                       _CustomPreferenceValues);
                    _CurrentPreferenceAppletInstance = newApplet;
                }
            }
			else if (oNodeData is DashboardGaugeUserConfig)
			{
				// A gauge is edited through its panel: the current item id records the owning
				// dashboard, and the gauge applet receives both panel and gauge.
				DashboardGaugeUserConfig oGauge = (DashboardGaugeUserConfig)(oNodeData);
				DashboardPanelUserConfig oPanel = oGauge.DashboardPanelUserConfig;
				DashboardUserConfig oDashboard = oGauge.DashboardPanelUserConfig.DashboardUserConfig;
				_CurrentPanelConfig = oPanel;
				_CurrentGaugeConfig = oGauge;
				SaveStateValue(m_sCurrentItemIdStateId,
							   oDashboard.UserConfigId);
                _CurrentPrefType = PrefTypes.Gauge;
				string sNew = null;
				res += AddChildApplet(typeof(EditGaugePrefsApplet).FullName,
									   ref sNew,
									   null, MyWelririxPage.UserControlContainer,
									   oPanel,
									   oGauge);
			}
			else if (oNodeData is Welririx.GIS.GISPreferences)
			{
                // Category panes are not items, so the current item id is cleared and Cancel will
                // not report an item.
                ClearStateValue(m_sCurrentItemIdStateId);
                _GISPreferences = oNodeData as Welririx.GIS.GISPreferences;
                _CurrentPrefType = PrefTypes.MapDrawer;
                string newApplet = null;
                res += AddChildApplet(typeof(EditMapDrawerPrefsApplet).FullName,
                                       ref newApplet,
                                       null, MyWelririxPage.UserControlContainer,
                                       oNodeData);
            }
            else if (oNodeData is GeneralPreferences)
            {
                ClearStateValue(m_sCurrentItemIdStateId);
                _GeneralPreferences = oNodeData as GeneralPreferences;
                _CurrentPrefType = PrefTypes.General;
                string newApplet = null;
                res += AddChildApplet(typeof(EditGeneralPrefsApplet).FullName,
                                       ref newApplet,
                                       null, MyWelririxPage.UserControlContainer,
                                       oNodeData);
            }
            else if (oNodeData is AssetLifeHistoryPreferences)
            {
                ClearStateValue(m_sCurrentItemIdStateId);
                _AssetLifeHistoryPreferences = oNodeData as AssetLifeHistoryPreferences;
                _CurrentPrefType = PrefTypes.AssetLifeHistory;
                // The control is swapped in first so that
                // UpdateScreenFromAssetLifeHistoryPreferences can find its checkboxes and grid.
                res = SwapView(MyWelririxPage.UserControlContainer, PagePath + "/EditAssetLifeHistoryPrefs.ascx");
                UpdateScreenFromAssetLifeHistoryPreferences();
            }
            else if (oNodeData is AssetPreferences)
            {
                ClearStateValue(m_sCurrentItemIdStateId);
                _AssetPreferences = oNodeData as AssetPreferences;
                _CurrentPrefType = PrefTypes.Asset;
                // The asset pane is shown only with the "Asset Roadway" license; without it
                // NoPrefs is shown, yet _AssetPreferences stays set, so evt_Apply still saves it.
                if (CurrentUser.HasPurchasedServerLicense("Asset Roadway"))
                {
                    res = SwapView(MyWelririxPage.UserControlContainer, PagePath + "/EditAssetPrefs.ascx");
                    res += LoadAssetPrefsPage();
                }
                else
                {
                    res += SwapView(MyWelririxPage.UserControlContainer, PagePath + "/NoPrefs.ascx");
                }
            }
            else if (oNodeData is WorkOrderApprovalPreferences)
            {
                ClearStateValue(m_sCurrentItemIdStateId);
                _WorkOrderApprovalPreferences = oNodeData as WorkOrderApprovalPreferences;
                _CurrentPrefType = PrefTypes.WOApproval;
                res = SwapView(MyWelririxPage.UserControlContainer, PagePath + "/EditWorkOrderApprovalPrefs.ascx");
                res = UpdateScreenFromWorkOrderApprovalPreferences();
            }
            else if (oNodeData is Welririx.WorkManagement.WorkOrderSummaryPreferences)
            {
                ClearStateValue(m_sCurrentItemIdStateId);
                _WorkOrderSummaryPreferences = oNodeData as Welririx.WorkManagement.WorkOrderSummaryPreferences;
                _CurrentPrefType = PrefTypes.WOSummary;
                // "WOInfoviewer_Panels" and "WOInfoviewer_QuickLinks" choose the grid; the parent
                // "WOInfoviewer" node matches neither, so no pane is swapped, although the pref
                // type becomes WOSummary.
                if(sNodeId.Contains("Panels"))
                {
                    res += SwapView(MyWelririxPage.UserControlContainer, PagePath + "/EditWorkOrderSummaryPanel.ascx");
                    res += UpdateWOSummaryPanel();
                }
                else if (sNodeId.Contains("QuickLinks"))
                {
                    res += SwapView(MyWelririxPage.UserControlContainer, PagePath + "/EditWorkOrderSummaryQuickLink.ascx");
                    res += UpdateWOSummaryQuickLink();
                }
            }
            else if (oNodeData is InventoryApprovalPreferences)
            {
                ClearStateValue(m_sCurrentItemIdStateId);
                _InventoryApprovalPreferences = oNodeData as InventoryApprovalPreferences;
                _CurrentPrefType = PrefTypes.InvApproval;
                res = SwapView(MyWelririxPage.UserControlContainer, PagePath + "/EditInventoryApprovalPrefs.ascx");
                res = UpdateScreenFromInventoryApprovalPreferences();
            }
            else
            {
                // Ids that InterpretTreeNode does not resolve, such as group, family and root
                // nodes, show NoPrefs and stop any pane from being read.
                _CurrentPrefType = PrefTypes.None;
                ClearStateValue(m_sCurrentItemIdStateId);
                res += SwapView(MyWelririxPage.UserControlContainer, PagePath + "/NoPrefs.ascx");
			}
			// Uses sNodeId as it stands after RealizeItem may have rewritten it, so focus lands on
			// the replacement node.
			res += Page.AddCommand(new CmdTreeSetFocusNode(m_sTreeControlId,
														   sNodeId));
			return res;
		}

		/// <summary>
		/// Saves everything: child applets must validate first, and on failure nothing is saved and
		/// the window stays open. It then flushes the pane, writes custom values, saves the session
		/// working copy, saves each opened category, and closes through evt_Cancel.
		/// </summary>
		public Result
			evt_Apply()
		{
            Result res = ValidateChildApplets();

            if(res.IsSuccess)
            {
			    res += UpdateChecks();
			    res += UpdateFromScreen();

                // Each custom value is stored under its key; Set takes the value first and the key
                // second.
                foreach (KeyValuePair<string, object> pair in _CustomPreferenceValues)
                {
                    CurrentUser.Preferences.Set(pair.Value, pair.Key);
                }

			    // Hit the session collection.
			    m_oUserConfigCollection.Save();

                // Each category is saved only if it was opened, and is set back to null after
                // saving so a later Apply does not save it again.
                if (_GISPreferences != null)
                {
                    _GISPreferences.SavePreferences(CurrentUser.Preferences, CurrentUser);
                    _GISPreferences = null;
                }

                if (_GeneralPreferences != null)
                {
                    _GeneralPreferences.SavePreferences(CurrentUser.Preferences);
                    _GeneralPreferences = null;
                }

                if (_AssetLifeHistoryPreferences != null)
                {
                    // Asset life history values are read from the screen again just before saving.
                    UpdateAssetLifeHistoryPreferencesFromScreen();
                    _AssetLifeHistoryPreferences.SavePreferences(CurrentUser.Preferences, CurrentUser);
                    _AssetLifeHistoryPreferences = null;
                }

                if (_AssetPreferences != null)
                {
                    UpdateAssetPreferencesFromScreen();
                    _AssetPreferences.SavePreferences(CurrentUser.Preferences, CurrentUser);
                    _AssetPreferences = null;
                }

                 if (_WorkOrderApprovalPreferences != null)
                {
                    UpdateWOApprovalPreferencesFromScreen();
                    _WorkOrderApprovalPreferences.SavePreferences(CurrentUser.Preferences, CurrentUser);
                    _WorkOrderApprovalPreferences = null;
                }

                if (_InventoryApprovalPreferences != null)
                {
                    UpdateInvApprovalPreferencesFromScreen();
                    _InventoryApprovalPreferences.SavePreferences(CurrentUser.Preferences, CurrentUser);
                    _InventoryApprovalPreferences = null;
                }

                // Both FromScreen calls save the summary preferences themselves; the closing
                // Preferences.Save then persists the user's preference store. This field is not
                // set back to null.
                if (_WorkOrderSummaryPreferences != null)
                {
                    res += UpdateWOSummaryPanelsFromScreen();
                    res += UpdateWOSummaryQuickLinksFromScreen();
                    res += CurrentUser.Preferences.Save();
                }

                // Apply marks the applet clean only if every step so far succeeded.
                IsClean = res.IsSuccess;

                // Apply ends by closing the window in the same way Cancel does, passing the
                // current item id if there is one.
                res += evt_Cancel();
            }

			return res;
		}

		/// <summary>
		/// Here so that Titan knows how to nuke one of the DashboardGaugePrefsControls
		/// between the time that it is running and the time that it actually goes away.
		/// </summary>
		public Result
			evt_UpdateSample()
		{
			Result res = Result.Success;
            // Each child applet instance is looked up first; only if all lookups succeed are
            // checkbox changes and pane values flushed.
            res = UpdateAllChildApplets();
			if (res.IsSuccess)
			{
				res = UpdateChecks();
				res += UpdateFromScreen();
			}
			return res;
		}

		public Result
			evt_Cancel()
		{
            // Both null and empty ids count as no edited item, and the plain CloseModalView
            // overload is used.
            string sNewDashboard = GetStateValue(m_sCurrentItemIdStateId) as string;
            if (sNewDashboard != null && sNewDashboard != String.Empty)
            {
                return CloseModalView(true, sNewDashboard);
            }

            return CloseModalView(true);
		}		

		/// <summary>
		/// Copy context-menu handler: a global item is first realized as a hidden user config; the
		/// config is then cloned with its position unset, retitled from
		/// "MyWelririxCopyOriginalTitle" using the old title, and added to the session working
		/// copy. It is saved only on Apply.
		/// </summary>
		public Result
			OnCopyItem()
		{
			Result res = Result.Success;

			// Save pending changes of right-hand pane
			// in UI and internally.
			res += UpdateChecks();
			res += UpdateFromScreen();

            TreeSelectionState state = GetControlValue(m_sTreeControlId) as TreeSelectionState;
            string sNodeId = state.ActionNodeId;

			object oNodeData = InterpretTreeNode(sNodeId);
			if (oNodeData is IMyWelririxItemConfigElement)
			{
				MyWelririxItemUserConfig oNew;
				res += RealizeItem(ref sNodeId, (oNodeData as IMyWelririxItemConfigElement),
							out oNew, false);
				state.ActionNodeId = sNodeId;
				oNodeData = oNew;
			}

			if (oNodeData is MyWelririxItemUserConfig)
			{
				MyWelririxItemUserConfig oNew = ((MyWelririxItemUserConfig)oNodeData).Clone();
				oNew.UnsetPosition();
                string sTitle = LoadLocalString("MyWelririxCopyOriginalTitle", oNew.Title);
                oNew.Title = sTitle;
				m_oUserConfigCollection.Add(oNew);
				// The node and its siblings are reset and the family's items reloaded so the copy
				// appears as a new "UserItem|" node.
				Page.AddCommand(new CmdResetNodeAndSiblings(m_sTreeControlId,
															sNodeId));
				res += LoadItemsIntoTree(oNew.GlobalConfig.ParentFamily.Name);
			}

			return res;
		}

		/// <summary>
		/// Delete context-menu handler: global items cannot be deleted, and a user config is
		/// removed only when at least one other user config exists for the same global config, so
		/// every global item keeps a user copy.
		/// </summary>
		public Result
			OnDeleteItem()
		{
			Result res = Result.Success;

			// Save pending changes of right-hand pane
			// in UI and internally.
			res += UpdateChecks();
			res += UpdateFromScreen();

            TreeSelectionState state = GetControlValue(m_sTreeControlId) as TreeSelectionState;
            string sNodeId = state.ActionNodeId;

			object oNodeData = InterpretTreeNode(sNodeId);
			if (oNodeData is DashboardConfigElement)
			{
				OpenMessageBox(LoadLocalString("CantDeleteMyWelririxMsg"));
			}
			else if (oNodeData is MyWelririxItemUserConfig)
			{
				MyWelririxItemUserConfig oOld = (MyWelririxItemUserConfig)oNodeData;
				MyWelririxItemUserConfig[] aoTestConfigs =
					m_oUserConfigCollection.GetUserConfigs(oOld.GlobalConfig);
				// For example, an original plus one copy gives a length of 2 and the removal goes
				// ahead; a single config shows the message instead.
				if (aoTestConfigs.Length < 2)
				{
					OpenMessageBox(LoadLocalString("CantDeleteMyWelririxMsg"));
				}
				else
				{
					// Removal affects the session working copy only and is persisted on Apply.
					m_oUserConfigCollection.Remove(oOld);
					Page.AddCommand(new CmdResetNodeAndSiblings(m_sTreeControlId,
																sNodeId));
					res += LoadItemsIntoTree(oOld.GlobalConfig.ParentFamily.Name);
				}
			}

			return res;
		}

		/// <summary>
		/// Builds a VisualContext for each child delegate from this applet's context, with null
		/// control values and the child's own applet id and moniker, and looks the instance up;
		/// only each lookup's Result is kept and summed.
		/// </summary>
		private Result
			UpdateAllChildApplets()
		{
			Result res = Result.Success;
			VisualContext vcIn = Context as VisualContext;
			foreach (VisualDelegate vdChild in ChildDelegates)
			{
				VisualContext vcChild = new VisualContext(vcIn.SourceID, vcIn.Page,
														  null, vdChild.AppletID,
														  vdChild.Moniker, vcIn.Data,
														  vcIn.Bases, vcIn.ViewID);
				VisualApplet oChild;
				res += VisualApplet.GetAppletInstance(out oChild, vcChild);
			}
			return res;
		}

        /// <summary>
        /// Turns a node id into the object it edits. Category ids give a new object read from
        /// CurrentUser.Preferences on every call, so reselecting a category replaces the object
        /// held in its field. Item and gauge ids are resolved through the family config or the
        /// session working copy.
        /// </summary>
        private object
            InterpretTreeNode(string sNodeId)
        {
            // The checks use StartsWith, so "WOInfoviewer" also matches its "_Panels" and
            // "_QuickLinks" children. "Item|" does not match "ItemFamily|..." because the
            // character after "Item" differs.
            if (sNodeId.StartsWith("GISPreferences"))
            {
                return new Welririx.GIS.GISPreferences(CurrentUser.Preferences);
            }
            else if (sNodeId.StartsWith("GeneralPreferences"))
            {
                return new GeneralPreferences(CurrentUser.Preferences);
            }
            else if (sNodeId.StartsWith("AssetLifeHistoryPreferences"))
            {
                return new AssetLifeHistoryPreferences(CurrentUser.Preferences);
            }
            else if (sNodeId.StartsWith("AssetPreferences"))
            {
                return new AssetPreferences(CurrentUser.Preferences);
            }
            else if (sNodeId.StartsWith("WOApprovalsForReview"))
            {
                return new WorkOrderApprovalPreferences(CurrentUser.Preferences);
            }
            else if (sNodeId.StartsWith("WOInfoviewer"))
            {
                return new WorkOrderSummaryPreferences(CurrentUser.Preferences);
            }
            else if (sNodeId.StartsWith("InvApprovalsForReview"))
            {
                return new InventoryApprovalPreferences(CurrentUser.Preferences);
            }
            else if (sNodeId.StartsWith(m_sGlobalItemNodeIdPrefix + m_sNodeIdPunctuator))
            {
                // For "Item|Fam|Gauge1" the delimiters are at 4 and 8, giving family "Fam" and
                // item "Gauge1".
                int iFirstDelim = sNodeId.IndexOf(m_sNodeIdPunctuator);
                int iSecondDelim = sNodeId.IndexOf(m_sNodeIdPunctuator, iFirstDelim + 1);
                string sFamilyId = sNodeId.Substring(iFirstDelim + 1, iSecondDelim - iFirstDelim - 1);
                string sItemId = sNodeId.Substring(iSecondDelim + 1);
                IMyWelririxItemConfigElement oItemConfig = ServerApplication.MyWelririx.Config.Families.GetFamily(sFamilyId).GetItem(sItemId);
                return oItemConfig;
            }
            else if (sNodeId.StartsWith(m_sUserItemNodeIdPrefix + m_sNodeIdPunctuator))
            {
                // Everything after the first "|" is the user config id, looked up in the session
                // working copy.
                int iFirstDelim = sNodeId.IndexOf(m_sNodeIdPunctuator);
                string sItemId = sNodeId.Substring(iFirstDelim + 1);
                MyWelririxItemUserConfig oUserConfig = m_oUserConfigCollection[sItemId];
                return oUserConfig;
            }
            else if(sNodeId.StartsWith(m_sDashboardGaugeNodeIdPrefix + m_sNodeIdPunctuator))
            {
                // For "UserDashboardGauge|D1|P2|G3" the delimiters are at 18, 21 and 24, giving
                // dashboard "D1", panel "P2" and gauge "G3"; the gauge id is the rest of the
                // string.
                int iFirstDelim = sNodeId.IndexOf(m_sNodeIdPunctuator);
                int iSecondDelim = sNodeId.IndexOf(m_sNodeIdPunctuator, iFirstDelim + 1);
                int iThirdDelim = sNodeId.IndexOf(m_sNodeIdPunctuator, iSecondDelim + 1);
                string sUserDashboardId = sNodeId.Substring(iFirstDelim + 1,
                                                      iSecondDelim - iFirstDelim - 1);
                string sUserPanelId = sNodeId.Substring(iSecondDelim + 1,
                                                      iThirdDelim - iSecondDelim - 1);
                string sUserGaugeId = sNodeId.Substring(iThirdDelim + 1);
                // NOTE: tight coupling with m_oUserConfigCollection.
                DashboardUserConfig oUserConfig = m_oUserConfigCollection[sUserDashboardId] as DashboardUserConfig;
                DashboardPanelUserConfig oUserPanelConfig = oUserConfig.UserPanelConfigs[sUserPanelId];
                DashboardGaugeUserConfig oUserGaugeConfig = oUserPanelConfig.UserGaugeConfigs[sUserGaugeId];
                return oUserGaugeConfig;
            }
            // Root, family and group node ids return null, which callers treat as having nothing
            // to edit.
            return null;
        }

		/// <summary>
		/// Applies one checkbox change. Unchecking a global item with no user copy does nothing,
		/// while checking it realizes a shown user config and rewrites sNodeId. A checked item that
		/// becomes shown is moved after the other shown items.
		/// </summary>
		private Result
			UpdateCheck(ref string sNodeId,
					    bool bVal)
		{
			Result res = Result.Success;
			object oNodeData = InterpretTreeNode(sNodeId);

            MyWelririxItemUserConfig oNew;
			if (oNodeData is IMyWelririxItemConfigElement)
			{
				// No user config is created just to record that an item is hidden.
				if (!bVal) { return res; }
				res += RealizeItem(ref sNodeId, (IMyWelririxItemConfigElement)(oNodeData),
								   out oNew, bVal);
				oNodeData = oNew;
			}

			if (oNodeData is MyWelririxItemUserConfig)
			{
                // A dashboard's checkbox sets Show on every panel rather than on the dashboard
                // itself, and checking always moves it after the other shown items.
                if(oNodeData is DashboardUserConfig)
                {
                    foreach (DashboardPanelUserConfig oChildPanelConfig in
                        ((DashboardUserConfig)(oNodeData)).UserPanelConfigs)
                    {
                        oChildPanelConfig.Show = bVal;
                    }
                    if (bVal)
                    {
                        MoveToFront(m_oUserConfigCollection, oNodeData as MyWelririxItemUserConfig);
                    }
                }
                else if(((MyWelririxItemUserConfig)(oNodeData)).Show != bVal)
                {
                    ((MyWelririxItemUserConfig)(oNodeData)).Show = bVal;
                    if(bVal)
                    {
                        MoveToFront(m_oUserConfigCollection, oNodeData as MyWelririxItemUserConfig);
                    }
                }
			}
            else if (oNodeData is DashboardGaugeUserConfig)
			{
				// A gauge checkbox toggles its whole panel, since gauges have no Show flag here.
				// If any panel is then shown, the dashboard is shown and moved to the end of the
				// order; nothing here sets the dashboard's Show to false.
				DashboardPanelUserConfig oPanelConfig = ((DashboardGaugeUserConfig)(oNodeData)).DashboardPanelUserConfig;
				DashboardUserConfig oDashboardConfig = ((DashboardGaugeUserConfig)(oNodeData)).DashboardPanelUserConfig.DashboardUserConfig;
				oPanelConfig.Show = bVal;
				foreach (DashboardPanelUserConfig oChildPanelConfig in oDashboardConfig.UserPanelConfigs)
				{
					if (oChildPanelConfig.Show)
					{
                        oDashboardConfig.Show = true;
                        MoveToFront(m_oUserConfigCollection, oDashboardConfig);
						break;
					}
				}
			}
			return res;
		}

        /// <summary>
        /// Gives the item a DisplayOrder one above the greatest among shown items; for example,
        /// shown orders 0, 3 and 5 give 6, and with nothing shown it gets 0. An item that is
        /// already shown counts itself, so each call raises its order.
        /// </summary>
        internal static void MoveToFront(MyWelririxItemUserConfigCollection collection, MyWelririxItemUserConfig item)
        {
            int iGreatestOrder = -1;
            foreach (MyWelririxItemUserConfig uc in collection)
            {
                if (uc.Show)
                {
                    iGreatestOrder = Math.Max(iGreatestOrder,
                                              uc.DisplayOrder);
                }
            }
            item.DisplayOrder = iGreatestOrder + 1;
        }

		/// <summary>
		/// Applies every checkbox change the tree reported, checked ids before unchecked ones. Each
		/// id is copied into a local variable because a foreach variable cannot be passed by ref,
		/// and ActionNodeId follows a node that realization replaced.
		/// </summary>
		private Result
			UpdateChecks()
		{
			Result res = Result.Success;
			TreeSelectionState state = GetControlValue(m_sTreeControlId) as TreeSelectionState;
			if (state.CheckedNodeIds.Count > 0)
			{
				foreach (string sChecked in state.CheckedNodeIds)
				{
					string sNode = sChecked;
					bool bReset = (state.ActionNodeId == sNode);
					res += UpdateCheck(ref sNode, true);
					if (bReset)
					{
						// Realized item may have new ID.
						state.ActionNodeId = sNode;
					}
				}
			}
			if (state.UncheckedNodeIds.Count > 0)
			{
				foreach (string sUnchecked in state.UncheckedNodeIds)
				{
					string sNode = sUnchecked;
					bool bReset = (state.ActionNodeId == sNode);
					res += UpdateCheck(ref sNode, false);
					if (bReset)
					{
						// Realized item may have new ID.
						state.ActionNodeId = sNode;
					}
				}
			}
			// Tells the tree to reset its list of checkbox changes once they have been applied.
			Page.AddCommand(new CmdTreeResetStateChangeList(m_sTreeControlId));

			return res;
		}

		/// <summary>
		/// Creates a user config from a global item, adds it to the session working copy, and sends
		/// a replacement "UserItem|&lt;id&gt;" node with a checkbox and Copy and Delete menu
		/// entries. sNodeId is rewritten to the new id so callers can follow the node; the method
		/// always returns Success.
		/// </summary>
		private Result
			RealizeItem(ref string sNodeId,
					    IMyWelririxItemConfigElement oConfigIn,
					    out MyWelririxItemUserConfig oConfigOut,
					    bool bShow)
		{
			oConfigOut = MyWelririxItemUserConfig.CreateUserConfig(oConfigIn);
			oConfigOut.Show = bShow;
			MyWelririxItemTypesInfo oTypesInfo = MyWelririxItemTypesInfo.LookupConfig(oConfigIn);
			m_oUserConfigCollection.Add(oConfigOut);
			TreeNodeWeb oNode = new TreeNodeWeb(m_sUserItemNodeIdPrefix + m_sNodeIdPunctuator +
												oConfigOut.UserConfigId,
												oConfigOut.Title);
			oNode.HasCheckBox = true;
            oNode.IconUrl = "none";
			// The checkbox state mirrors bShow, so a realized hidden item shows unchecked.
			oNode.CheckedState = (bShow ? TreeCheckedState.LeaningTowardChecked :
										   TreeCheckedState.LeaningTowardUnchecked);
            string sCopy = null;
            string sDelete = null;

            sCopy = LoadLocalString("CopyTreeCommandText");
            sDelete = LoadLocalString("DeleteTreeCommandText");

			oNode.ContextMenu.Add(new MenuCommand(sCopy, "OnCopyItem"));
			oNode.ContextMenu.Add(new MenuCommand(sDelete, "OnDeleteItem"));

			Page.AddCommand(new CmdTreeReplaceNode(m_sTreeControlId, sNodeId, oNode));
			oNode.MightHaveChildren = oTypesInfo.MightHaveChildPreferences;
			sNodeId = oNode.NodeId;

			return Result.Success;
		}

		/// <summary>
		/// Lists a family's items under its node. Items are skipped when the user lacks their
		/// access id, where 0 means none is needed, or when a dashboard names a license the user
		/// lacks. An item with no user copies gets a "Item|family|name" node; otherwise each user
		/// copy gets its own "UserItem|" node.
		/// </summary>
		private Result
			LoadItemsIntoTree(string sFamilyName)
		{
			FamilyConfigElement oFamConfig =
				ServerApplication.MyWelririx.Config.Families.GetFamily(sFamilyName);
			int iNewNodesAdded = 0;
			foreach (IMyWelririxItemConfigElement oConfig in
				oFamConfig.AllChildren)
			{
				// Only items that pass these checks count toward iNewNodesAdded, which decides the
				// no-more-children command below.
				if (oConfig.AccessID == 0 || CurrentUser.HasAccess(oConfig.AccessID))
				{
                    DashboardConfigElement dashBoardChild = oConfig as DashboardConfigElement;
                    if(dashBoardChild != null 
                        && !string.IsNullOrWhiteSpace(dashBoardChild.License)
                        && !CurrentUser.HasLicense(dashBoardChild.License))
                    {
                        continue;
                    }
				    iNewNodesAdded += 1;
				    MyWelririxItemUserConfig[] aoUserConfigs =
					    m_oUserConfigCollection.GetUserConfigs(oConfig);

				    if (aoUserConfigs.Length == 0)
				    {
					    TreeNodeWeb oNode = new TreeNodeWeb(
						    m_sGlobalItemNodeIdPrefix + m_sNodeIdPunctuator +
						    oFamConfig.Name + m_sNodeIdPunctuator + oConfig.Name,
						    oConfig.Name);
                        // The node text is the item Name unless a non-empty Title is configured.
                        if(oConfig.Title != null && oConfig.Title.Length > 0)
                        {
                            oNode.DisplayText = oConfig.Title;
                        }
					    oNode.HasCheckBox = true;
					    oNode.CheckedState = TreeCheckedState.LeaningTowardUnchecked;

                        string sCopy = null;
                        string sDelete = null;

                        sCopy = LoadLocalString("CopyTreeCommandText");
                        sDelete = LoadLocalString("DeleteTreeCommandText");

					    oNode.ContextMenu.Add(new MenuCommand(sCopy, "OnCopyItem"));
					    oNode.ContextMenu.Add(new MenuCommand(sDelete, "OnDeleteItem"));

					    Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId,
													       m_sItemFamilyNodeIdPrefix + m_sNodeIdPunctuator +
													       oFamConfig.Name, oNode));

					    MyWelririxItemTypesInfo oTypesInfo =
						    MyWelririxItemTypesInfo.LookupConfig(oConfig);
					    oNode.MightHaveChildren = oTypesInfo.MightHaveChildPreferences;
                        oNode.IconUrl = "none";
				    }
				    else
				    {
					    foreach (MyWelririxItemUserConfig oUserConfig in aoUserConfigs)
					    {
							MyWelririxItemTypesInfo oTypesInfo = MyWelririxItemTypesInfo.LookupConfig(oConfig);
						    TreeNodeWeb oNode = new TreeNodeWeb(
							    m_sUserItemNodeIdPrefix + m_sNodeIdPunctuator +
								oUserConfig.UserConfigId,
							    oUserConfig.Title);
						    oNode.HasCheckBox = true;

                            string sCopy = null;
                            string sDelete = null;

                            sCopy = LoadLocalString("CopyTreeCommandText");
                            sDelete = LoadLocalString("DeleteTreeCommandText");

						    oNode.ContextMenu.Add(new MenuCommand(sCopy, "OnCopyItem"));
						    oNode.ContextMenu.Add(new MenuCommand(sDelete, "OnDeleteItem"));

						    Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId,
															   (m_sItemFamilyNodeIdPrefix + m_sNodeIdPunctuator +
																oFamConfig.Name), oNode));
						    oNode.MightHaveChildren = oTypesInfo.MightHaveChildPreferences;
						    oNode.IconUrl = "none";
						    // A dashboard's checkbox combines the states of its licensed panels by
						    // bitwise OR and stays at the default when no panel is licensed.
						    // Panels whose license the user lacks are set to Show false in the
						    // working copy.
						    if(oUserConfig is DashboardUserConfig)
						    {
								TreeCheckedState tcs = default(TreeCheckedState);
                                bool bDoNotShow = true;
								foreach (DashboardPanelUserConfig oPanelConfig in ((DashboardUserConfig)(oUserConfig)).UserPanelConfigs)
								{
                                    bDoNotShow = true;
                                    if(!string.IsNullOrWhiteSpace(oPanelConfig.DashboardPanelGlobalConfig.License))
                                    {
                                        // bDoNotShow ends true when the panel names no license or
                                        // the user holds it, and only then does the panel affect
                                        // the checkbox.
                                        bDoNotShow = CurrentUser.HasPurchasedServerLicense(oPanelConfig.DashboardPanelGlobalConfig.License);
                                    }

                                    if(bDoNotShow)
                                    {
									    tcs |= (oPanelConfig.Show ? TreeCheckedState.LeaningTowardChecked :
											    TreeCheckedState.LeaningTowardUnchecked);
                                    }
                                    else
                                    {
                                        oPanelConfig.Show = false;
                                    }
								}
								oNode.CheckedState = tcs;
						    }
						    else
						    {
							    // Other items show their own Show flag.
							    TreeCheckedState tcs = (oUserConfig.Show ? TreeCheckedState.LeaningTowardChecked :
																	 TreeCheckedState.LeaningTowardUnchecked);
								oNode.CheckedState = tcs;
						    }
					    }
				    }
                }
			}

			// A family whose items are all filtered out reports no more children so it does not
			// stay expandable.
			if (iNewNodesAdded == 0)
			{
				Page.AddCommand(new CmdNoMoreTreeNodes(
									m_sTreeControlId,
									m_sItemFamilyNodeIdPrefix + m_sNodeIdPunctuator + oFamConfig.Name));
			}

			return Result.Success;
		}

		/// <summary>
		/// Adds one node under the item-preferences root for each family the user can access that
		/// has at least one accessible item; item licenses are not checked here, so a listed family
		/// can still expand to nothing. Without any such family the root reports no more children.
		/// </summary>
		private Result
			LoadFamiliesIntoTree()
		{
			FamiliesConfigElement oFamsConfig =
				ServerApplication.MyWelririx.Config.Families;
			bool bNoMoreResults = true;
			foreach (FamilyConfigElement oFamConfig in oFamsConfig.Families)
			{
				if (oFamConfig.AccessID == 0 || CurrentUser.HasAccess(oFamConfig.AccessID))
				{
					bool bIsUsed = false;
					foreach (IMyWelririxItemConfigElement oConfig in
						oFamConfig.AllChildren)
					{
						if (oConfig.AccessID == 0 || CurrentUser.HasAccess(oConfig.AccessID))
						{
							bIsUsed = true;
							break;
						}
					}
					if (bIsUsed)
					{
						bNoMoreResults = false;
						TreeNodeWeb oNode = new TreeNodeWeb(
							m_sItemFamilyNodeIdPrefix + m_sNodeIdPunctuator + oFamConfig.Name,
							oFamConfig.Name);
						// Items added later under this family are sorted by display text.
						oNode.IsSortedByText = true;
						oNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId, m_sItemPreferencesNodeId, oNode));
					}
				}
			}

			if (bNoMoreResults)
			{
				Page.AddCommand(new CmdNoMoreTreeNodes(m_sTreeControlId,
													   m_sItemPreferencesNodeId));
			}
			return Result.Success;
		}

		/// <summary>
		/// Adds one checkbox node per gauge for each panel whose license the user holds or that
		/// needs none. Every gauge in a panel shows the panel's Show flag, matching UpdateCheck,
		/// which toggles the whole panel. The text is the gauge title when set, otherwise its
		/// GaugeId.
		/// </summary>
		private Result
			LoadGaugesIntoTree(DashboardUserConfig oUserDashboardConfig,
							   string sNodeId)
		{
			foreach (DashboardPanelUserConfig oUserPanelConfig in oUserDashboardConfig.UserPanelConfigs)
			{
                bool bDoNotShow = true;
                if (!string.IsNullOrWhiteSpace(oUserPanelConfig.DashboardPanelGlobalConfig.License))
                {
                    bDoNotShow = CurrentUser.HasPurchasedServerLicense(oUserPanelConfig.DashboardPanelGlobalConfig.License);
                }

                if(bDoNotShow)
                {
                    // don't render if the user does not have the license
				    foreach (DashboardGaugeUserConfig oUserGaugeConfig in oUserPanelConfig.UserGaugeConfigs)
				    {
					    TreeNodeWeb oNode = new TreeNodeWeb();
					    Page.AddCommand(new CmdAddTreeNode(m_sTreeControlId, sNodeId, oNode));
					    oNode.DisplayText = oUserGaugeConfig.GaugeId;
					    if (oUserGaugeConfig.DashboardGaugeGlobalConfig != null &&
						    oUserGaugeConfig.DashboardGaugeGlobalConfig.Title != null &&
						    oUserGaugeConfig.DashboardGaugeGlobalConfig.Title.Length > 0)
					    {
						    oNode.DisplayText = oUserGaugeConfig.DashboardGaugeGlobalConfig.Title;
					    }
					    oNode.MightHaveChildren = false;
					    oNode.HasCheckBox = true;
					    oNode.CheckedState = (oUserPanelConfig.Show) ? TreeCheckedState.LeaningTowardChecked :
						    TreeCheckedState.LeaningTowardUnchecked;
					    // Built in the "UserDashboardGauge|dashboard|panel|gauge" form that
					    // InterpretTreeNode splits apart.
					    oNode.NodeId = m_sDashboardGaugeNodeIdPrefix + m_sNodeIdPunctuator +
						    oUserDashboardConfig.UserConfigId + m_sNodeIdPunctuator +
						    oUserPanelConfig.PanelId + m_sNodeIdPunctuator +
						    oUserGaugeConfig.GaugeId;
                        DashboardGaugeType oType = (oUserGaugeConfig.DashboardGaugeGlobalConfig != null) ?
                            DashboardGaugeType.FromStringName(oUserGaugeConfig.DashboardGaugeGlobalConfig.Type) : null;
					    oNode.IconUrl = "none";
				    }
                }
			}
			return Result.Success;
		}

		/// <summary>
		/// Reads the visible pane's controls back into the object for _CurrentPrefType; each
		/// handler calls it before changing selection or saving, so edits survive pane switches.
		/// </summary>
		private Result
			UpdateFromScreen()
		{
			switch(_CurrentPrefType)
            {
                case PrefTypes.General:
                    return UpdateGeneralPreferencesFromScreen();
                case PrefTypes.MapDrawer:
                    return UpdateMapDrawerPreferencesFromScreen();
                case PrefTypes.MyWelririx:
                    return UpdateMyWelririxPreferencesFromScreen();
                case PrefTypes.Gauge:
                    return UpdateGaugePreferencesFromScreen();
                case PrefTypes.AssetLifeHistory:
                    return UpdateAssetLifeHistoryPreferencesFromScreen();
                case PrefTypes.Asset:
                    return UpdateAssetPreferencesFromScreen();
                case PrefTypes.WOApproval:
                    return UpdateWOApprovalPreferencesFromScreen();
                case PrefTypes.InvApproval:
                    return UpdateInvApprovalPreferencesFromScreen();
                // The summary pane is read through both grid readers, and each one does nothing
                // when its grid is not on screen.
                case PrefTypes.WOSummary:
                    Result res = Result.Success;
                    res += UpdateWOSummaryPanelsFromScreen();
                    res += UpdateWOSummaryQuickLinksFromScreen();
                    return res;
                case PrefTypes.None:
                default:
                    return Result.Success;
            }
		}

		/// <summary>
		/// Reads gauge settings from controls found by name fragment; a field changes only when its
		/// control returns a value, so settings missing from the pane keep their earlier values.
		/// The normal colour also needs a non-blank string form.
		/// </summary>
		private Result
			UpdateGaugePreferencesFromScreen()
		{
			object oValue = GetControlValueContaining("_ebMaxValue");
			if (oValue != null)
			{
				_CurrentGaugeConfig.MaxValue = (double)oValue;
			}
			oValue = GetControlValueContaining("_ebRange2Begin");
			if (oValue != null)
			{
				_CurrentGaugeConfig.Range2StartValue = (double)oValue;
			}
			oValue = GetControlValueContaining("_ebRange3Begin");
			if (oValue != null)
			{
				_CurrentGaugeConfig.Range3StartValue = (double)oValue;
			}
			oValue = GetControlValueContaining("_ebNormalColor");
			if (oValue != null && !String.IsNullOrWhiteSpace(oValue.ToString()))
			{
				_CurrentGaugeConfig.Range1Color = (System.Drawing.Color)oValue;
			}
			oValue = GetControlValueContaining("_ebWarningColor");
			if (oValue != null)
			{
				_CurrentGaugeConfig.Range2Color = (System.Drawing.Color)oValue;
			}
			oValue = GetControlValueContaining("_ebDangerColor");
			if (oValue != null)
			{
				_CurrentGaugeConfig.Range3Color = (System.Drawing.Color)oValue;
			}
			oValue = GetControlValueContaining("_cbShowPoints");
			if (oValue != null)
			{
				_CurrentGaugeConfig.ShowPoints = (bool)oValue;
			}
			oValue = GetControlValueContaining("_ebMaxItems");
			if (oValue != null)
			{
				_CurrentGaugeConfig.MaxItems = (int)oValue;
			}
			oValue = GetControlValueContaining("_ebMinPercent");
            if (oValue != null)
            {
                // The minimum percent arrives as an int and is widened to double.
                _CurrentGaugeConfig.MinPercent = (double)((int)oValue);
            }

			return Result.Success;
		}

		/// <summary>
		/// Title and refresh rate are read from the dashboard pane without null checks; the int
		/// cast needs a refresh value to be present. A custom preference applet is looked up by its
		/// stored instance id and moniker and, if it implements IMyWelririxPreferenceApplet, writes
		/// its values into _CustomPreferenceValues for evt_Apply.
		/// </summary>
		private Result
			UpdateMyWelririxPreferencesFromScreen()
		{
            Result res = Result.Success;

			_CurrentConfig.Title = GetControlValueContaining("eb_DashboardTitle")
				as string;
			_CurrentConfig.RefreshRate = (int)GetControlValueContaining("eb_DashboardRefresh");

            // update the values for any custom preference applet
            if(!string.IsNullOrEmpty(_CurrentConfig.GlobalConfig.PreferenceMoniker))
            {
                VisualApplet oChildApplet;
                res = VisualApplet.GetAppletInstance(out oChildApplet, new VisualContext(
                    VContext.SourceID, Page, VContext.ControlValues, _CurrentPreferenceAppletInstance,
                    _CurrentConfig.GlobalConfig.PreferenceMoniker, VContext.Data));

                if (res.IsSuccess && oChildApplet is IMyWelririxPreferenceApplet)
                {
                    (oChildApplet as IMyWelririxPreferenceApplet).StorePreferences(_CustomPreferenceValues);
                }
            }

            return res;
		}

        /// <summary>
        /// Only the "replace My Welririx" checkbox is read from the map drawer pane.
        /// </summary>
        private Result
            UpdateMapDrawerPreferencesFromScreen()
        {
            _GISPreferences.ReplaceMyWelririx =
                GetControlValueContaining<bool>("cbMapBrowserMyWelririx");

            return Result.Success;
        }

        /// <summary>
        /// The general pane has no controls read here, so general preferences are saved as they
        /// were loaded.
        /// </summary>
        private Result UpdateGeneralPreferencesFromScreen()
        {
            return Result.Success;
        }

        /// <summary>
        /// Reads the four section checkboxes, each only when present, then copies the grid's order
        /// keys into the stored section strings.
        /// </summary>
        private Result UpdateAssetLifeHistoryPreferencesFromScreen()
        {
            object oValue = GetControlValueContaining("_cbWorkStatus");
            if (oValue != null)
            {
                _AssetLifeHistoryPreferences.WorkStatus = (bool)oValue;
            }
            
            oValue = GetControlValueContaining("_cbRecentWorkOrders");
            if (oValue != null)
            {
                _AssetLifeHistoryPreferences.RecentWorkOrders = (bool)oValue;
            }
            oValue = GetControlValueContaining("_cbRecentServiceRequests");
            if (oValue != null)
            {
                _AssetLifeHistoryPreferences.RecentServiceRequests = (bool)oValue;
            }

            oValue = GetControlValueContaining("_cbRecentInspections");
            if (oValue != null)
            {
                _AssetLifeHistoryPreferences.RecentInspections = (bool)oValue;
            }

            // Runs after the checkboxes so the order from the grid is applied on every flush of
            // this pane.
            UpdateAssetLifeHistoryGridWithOrder();

            return Result.Success;
        }

        /// <summary>
        /// Fills the asset life history pane from _AssetLifeHistoryPreferences; the pane must
        /// already be swapped in, since the casts need every checkbox to exist.
        /// </summary>
        private void UpdateScreenFromAssetLifeHistoryPreferences()
        {
            ((CheckBox)FindControl("_cbWorkStatus")).Checked = _AssetLifeHistoryPreferences.WorkStatus;
            ((CheckBox)FindControl("_cbRecentWorkOrders")).Checked = _AssetLifeHistoryPreferences.RecentWorkOrders;
            ((CheckBox)FindControl("_cbRecentServiceRequests")).Checked = _AssetLifeHistoryPreferences.RecentServiceRequests;
            ((CheckBox)FindControl("_cbRecentInspections")).Checked = _AssetLifeHistoryPreferences.RecentInspections;

            LoadAssetLHPreferenceGrid();
        }

        /// <summary>
        /// Fills the section grid in Order 1 to N. Each stored section string has the form
        /// "key;id;selected": the key fills gcKey, and the selected option is the default in the
        /// gcDisplay list built from the item's options. For example, "3;Contacts;opt2" gives gcKey
        /// 3 with opt2 chosen.
        /// </summary>
        public void LoadAssetLHPreferenceGrid()
        {
            Grid grid = (Grid)FindControl("AssetLifeHistoryPrefGrid");
            AssetLHPreferenceConfig cfg = new AssetLHPreferenceConfig();
            cfg.Load();

            if(grid != null)
            {
                // For each position x the first item whose Order equals x gets a row, then the
                // inner loop stops; a position no item holds adds no row.
                for (int x = 1; x <= cfg.Items.Count; x++)
                {
                    bool found = false;

                    foreach (AssetLHPreferenceItem item in cfg.Items)
                    {
                        if (item.Order == x)
                        {
                            found = true;
                        }

                        if (found)
                        {
                            string row = grid.AddRow();

                            string id = item.ID;
                            string name = item.Name;
                            string selected = "";
                            string[] arSelected = null;

                            if (id == "AssetIndexes")
                            {
                                selected = _AssetLifeHistoryPreferences.AssetIndexes;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "AssociatedParts")
                            {
                                selected = _AssetLifeHistoryPreferences.AssociatedParts;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "Contacts")
                            {
                                selected = _AssetLifeHistoryPreferences.Contacts;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "Failures")
                            {
                                selected = _AssetLifeHistoryPreferences.Failures;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "FuelUsage")
                            {
                                selected = _AssetLifeHistoryPreferences.FuelUsage;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "Inspections")
                            {
                                selected = _AssetLifeHistoryPreferences.Inspections;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "InspectionSchedules")
                            {
                                selected = _AssetLifeHistoryPreferences.InspectionSchedules;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "LocationHistory")
                            {
                                selected = _AssetLifeHistoryPreferences.LocationHistory;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "MaintenanceSchedules")
                            {
                                selected = _AssetLifeHistoryPreferences.MaintenanceSchedules;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "Usage")
                            {
                                selected = _AssetLifeHistoryPreferences.Usage;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "UsageAreaHistory")
                            {
                                selected = _AssetLifeHistoryPreferences.UsageAreaHistory;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "Valuations")
                            {
                                selected = _AssetLifeHistoryPreferences.Valuations;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "Warranties")
                            {
                                selected = _AssetLifeHistoryPreferences.Warranties;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "WorkOrders")
                            {
                                selected = _AssetLifeHistoryPreferences.WorkOrders;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "ServiceRequests")
                            {
                                selected = _AssetLifeHistoryPreferences.ServiceRequests;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "UsePermits")
                            {
                                selected = _AssetLifeHistoryPreferences.UsePermits;
                                arSelected = selected.Split(';');
                            }
                            else if(id == "AssetGroups")
                            {
                                selected = _AssetLifeHistoryPreferences.AssetGroups;
                                arSelected = selected.Split(';');
                            }
                            else if (id == "AssetRiskEvents")
                            {
                                selected = _AssetLifeHistoryPreferences.AssetRiskEvents;
                                arSelected = selected.Split(';');
                            }
                            // Section names are shown read-only; only the display option and order
                            // key are editable.
                            grid.Columns["gcItem"].CanUpdate = false;
                            grid.SetCellData(row, "gcKey", (int.Parse(arSelected[0])));
                            grid.SetCellData(row, "gcID", id);
                            grid.SetCellData(row, "gcItem", name);

                            ListDictionary dictionary = new ListDictionary();

                            for (int i = 0; i < item.Options.Count; i++)
                            {
                                AssetLHPreferenceOption option = (AssetLHPreferenceOption)item.Options[i];

                                string key = option.OptionID;
                                string value = option.OptionValue;

                                dictionary.Add(key, value);
                            }

                            grid.SetCellValueList(row, "gcDisplay", dictionary, arSelected[2]);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grid update callback: for each edited row it writes the section string as "key;id;value"
        /// and saves the preferences at once, before Apply. For example, key 2, id "Failures" and
        /// value "opt1" give "2;Failures;opt1".
        /// </summary>
        public Result OnUpdateAssetLHPrefGrid()
        {
            Result res = Result.Success;

            string decoratedname = GetDecoratedName("AssetLifeHistoryPrefGrid");
            GridState state = GetControlValue(decoratedname) as GridState;
            if (state != null)
            {
                AssetLHPreferenceConfig cfg = new AssetLHPreferenceConfig();
                // Only the load result gates the update; a failed load leaves the preferences
                // untouched.
                res += cfg.Load();

                if (res.IsSuccess)
                {
                    foreach (GridState.GridRow gr in state.UpdatedRows)
                    {
                        int key = (int)gr.Cells["gcKey"].Value;
                        string id = (string)gr.Cells["gcID"].Value;
                        string value = (string)gr.Cells["gcDisplay"].Value;

                        foreach (AssetLHPreferenceItem item in cfg.Items)
                        {
                            if (item.ID == id)
                            {
                                item.Selected = value;
                                break;
                            }
                        }

                        if (id == "AssetIndexes")
                        {
                            _AssetLifeHistoryPreferences.AssetIndexes = key + ";" + id + ";" + value;
                        }
                        else if (id == "AssociatedParts")
                        {
                            _AssetLifeHistoryPreferences.AssociatedParts = key + ";" + id + ";" + value;
                        }
                        else if (id == "Contacts")
                        {
                            _AssetLifeHistoryPreferences.Contacts = key + ";" + id + ";" + value;
                        }
                        else if (id == "Failures")
                        {
                            _AssetLifeHistoryPreferences.Failures = key + ";" + id + ";" + value;
                        }
                        else if (id == "FuelUsage")
                        {
                            _AssetLifeHistoryPreferences.FuelUsage = key + ";" + id + ";" + value;
                        }
                        else if (id == "Inspections")
                        {
                            _AssetLifeHistoryPreferences.Inspections = key + ";" + id + ";" + value;
                        }
                        else if (id == "InspectionSchedules")
                        {
                            _AssetLifeHistoryPreferences.InspectionSchedules = key + ";" + id + ";" + value;
                        }
                        else if (id == "LocationHistory")
                        {
                            _AssetLifeHistoryPreferences.LocationHistory = key + ";" + id + ";" + value;
                        }
                        else if (id == "MaintenanceSchedules")
                        {
                            _AssetLifeHistoryPreferences.MaintenanceSchedules = key + ";" + id + ";" + value;
                        }
                        else if (id == "Usage")
                        {
                            _AssetLifeHistoryPreferences.Usage = key + ";" + id + ";" + value;
                        }
                        else if (id == "UsageAreaHistory")
                        {
                            _AssetLifeHistoryPreferences.UsageAreaHistory = key + ";" + id + ";" + value;
                        }
                        else if (id == "Valuations")
                        {
                            _AssetLifeHistoryPreferences.Valuations = key + ";" + id + ";" + value;
                        }
                        else if (id == "Warranties")
                        {
                            _AssetLifeHistoryPreferences.Warranties = key + ";" + id + ";" + value;
                        }
                        else if (id == "WorkOrders")
                        {
                            _AssetLifeHistoryPreferences.WorkOrders = key + ";" + id + ";" + value;
                        }
                        else if (id == "ServiceRequests")
                        {
                            _AssetLifeHistoryPreferences.ServiceRequests = key + ";" + id + ";" + value;
                        }
                        else if (id == "UsePermits")
                        {
                            _AssetLifeHistoryPreferences.UsePermits = key + ";" + id + ";" + value;
                        }
                        else if (id == "AssetGroups")
                        {
                            _AssetLifeHistoryPreferences.AssetGroups = key + ";" + id + ";" + value;
                        }
                        else if (id == "AssetRiskEvents")
                        {
                            _AssetLifeHistoryPreferences.AssetRiskEvents = key + ";" + id + ";" + value;
                        }
                        _AssetLifeHistoryPreferences.SavePreferences(CurrentUser.Preferences, CurrentUser);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Copies each grid row's gcKey into the first field of the matching section string,
        /// keeping its id and selection; for example, "3;Contacts;opt1" with gcKey 5 becomes
        /// "5;Contacts;opt1". A missing grid state leaves everything unchanged.
        /// </summary>
        private void UpdateAssetLifeHistoryGridWithOrder()
        {
            GridState state = (GridState)GetControlValueContaining("AssetLifeHistoryPrefGrid");
            
            if (state != null)
            {
                foreach (DataRow row in state.Data.Table.Rows)
                {
                    int key = (int)row["gcKey"];
                    string id = (string)row["gcID"];
                    string selected = "";

                    if (id == "AssetIndexes")
                    {
                        selected = _AssetLifeHistoryPreferences.AssetIndexes;

                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.AssetIndexes = string.Join(";", split);
                    }
                    else if (id == "AssociatedParts")
                    {
                        selected = _AssetLifeHistoryPreferences.AssociatedParts;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.AssociatedParts = string.Join(";", split);
                    }
                    else if (id == "Contacts")
                    {
                        selected = _AssetLifeHistoryPreferences.Contacts;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.Contacts = string.Join(";", split);
                    }
                    else if (id == "Failures")
                    {
                        selected = _AssetLifeHistoryPreferences.Failures;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.Failures = string.Join(";", split);
                    }
                    else if (id == "FuelUsage")
                    {
                        selected = _AssetLifeHistoryPreferences.FuelUsage;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.FuelUsage = string.Join(";", split);
                    }
                    else if (id == "Inspections")
                    {
                        selected = _AssetLifeHistoryPreferences.Inspections;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.Inspections = string.Join(";", split);
                    }
                    else if (id == "InspectionSchedules")
                    {
                        selected = _AssetLifeHistoryPreferences.InspectionSchedules;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.InspectionSchedules = string.Join(";", split);
                    }
                    else if (id == "LocationHistory")
                    {
                        selected = _AssetLifeHistoryPreferences.LocationHistory;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.LocationHistory = string.Join(";", split);
                    }
                    else if (id == "MaintenanceSchedules")
                    {
                        selected = _AssetLifeHistoryPreferences.MaintenanceSchedules;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.MaintenanceSchedules = string.Join(";", split);
                    }
                    else if (id == "Usage")
                    {
                        selected = _AssetLifeHistoryPreferences.Usage;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.Usage = string.Join(";", split);
                    }
                    else if (id == "UsageAreaHistory")
                    {
                        selected = _AssetLifeHistoryPreferences.UsageAreaHistory;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.UsageAreaHistory = string.Join(";", split);
                    }
                    else if (id == "Valuations")
                    {
                        selected = _AssetLifeHistoryPreferences.Valuations;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.Valuations = string.Join(";", split);
                    }
                    else if (id == "Warranties")
                    {
                        selected = _AssetLifeHistoryPreferences.Warranties;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.Warranties = string.Join(";", split);
                    }
                    else if (id == "WorkOrders")
                    {
                        selected = _AssetLifeHistoryPreferences.WorkOrders;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.WorkOrders = string.Join(";", split);
                    }
                    else if (id == "ServiceRequests")
                    {
                        selected = _AssetLifeHistoryPreferences.ServiceRequests;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.ServiceRequests = string.Join(";", split);
                    }
                    else if (id == "UsePermits")
                    {
                        selected = _AssetLifeHistoryPreferences.UsePermits;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.UsePermits = string.Join(";", split);
                    }
                    else if (id == "AssetGroups")
                    {
                        selected = _AssetLifeHistoryPreferences.AssetGroups;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.AssetGroups = string.Join(";", split);
                    }
                    else if (id == "AssetRiskEvents")
                    {
                        selected = _AssetLifeHistoryPreferences.AssetRiskEvents;
                        string[] split = selected.Split(';');

                        split[0] = key.ToString();
                        _AssetLifeHistoryPreferences.AssetRiskEvents = string.Join(";", split);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the chosen display unit name; with no dropdown value the stored unit is kept.
        /// </summary>
        private Result UpdateAssetPreferencesFromScreen()
        {
            object oValue = GetControlValueContaining("ddbDisplayUnit");
            if (oValue != null)
            {
                _AssetPreferences.RWDisplayUnit = oValue.ToString();
            }
            return Result.Success;
        }

        /// <summary>
        /// Fills the display-unit dropdown with the unit names listed under ROADWAY/UNITSOFMEASURE
        /// in AssetManagement.config, resolved through UnitsOfMeasureConfig. The default is the
        /// stored unit, or the config's DEFAULTDISPLAYUNIT when nothing is stored; if the file
        /// fails to load the dropdown stays empty and the failure is returned.
        /// </summary>
        private Result LoadAssetPrefsPage()
        {
            Result res = Result.Success;

            DropDownBox ddb = (DropDownBox)FindControl("ddbDisplayUnit");
            if (ddb != null)
            {
                string sAssetConfigFile = "/AssetManagement.config";
                XmlDocument oAssetConfigFile = null;
                res += XmlUtils.LoadXMLDomFromFile(
                    ServerApplication.Path + sAssetConfigFile, ref oAssetConfigFile);

                if (res.IsSuccess)
                {
                    XmlNodeList oUOMs = oAssetConfigFile.SelectNodes("//ROADWAY/UNITSOFMEASURE/UOM");
                    foreach (XmlNode oNode in oUOMs)
                    {
                        string name = oNode.Attributes["name"].Value;
                        LinearUnit u = ServerApplication.UnitsOfMeasureConfig.GetLinearUnit(name);
                        string sName = u.UnitName;
                        ddb.Items.Add(new DropDownItem(sName, sName, ""));
                    }

                    string sValue = _AssetPreferences.RWDisplayUnit;

                    if (sValue == "")
                    {
                        XmlNode oDefNode = oAssetConfigFile.SelectSingleNode("//ROADWAY/DEFAULTDISPLAYUNIT");
                        string sDefaultDisplayUOMName = oDefNode.Attributes["name"].Value;
                        LinearUnit u = ServerApplication.UnitsOfMeasureConfig.GetLinearUnit(sDefaultDisplayUOMName);
                        sValue = u.UnitName;
                    }

                    ddb.DefaultValue = sValue;
                }
            }

            return res;
        }

        /// <summary>
        /// Stores the selected approval levels as their keys, each followed by ";", so keys 4 and 7
        /// give "4;7;" and no selection gives "". Without grid state the stored value stays as it
        /// was.
        /// </summary>
        private Result UpdateWOApprovalPreferencesFromScreen()
        {
            string prefs = "";

            GridState gs = (GridState)GetControlValueContaining("gWorkOrderApprovals");

            if (gs != null)
            {
                foreach (GridState.GridRow grow in gs.SelectedRows)
                {
                    prefs = prefs + grow.Cells[0].Value.ToString() + ";";
                }
                _WorkOrderApprovalPreferences.SelectedLevels = prefs;
            }

            return Result.Success;
        }

        /// <summary>
        /// Same as the work order version but for the inventory approval grid, writing to
        /// _InventoryApprovalPreferences.
        /// </summary>
        private Result UpdateInvApprovalPreferencesFromScreen()
        {
            string prefs = "";

            GridState gs = (GridState)GetControlValueContaining("gInventoryApprovals");
            if (gs != null)
            {
                foreach (GridState.GridRow grow in gs.SelectedRows)
                {
                    prefs = prefs + grow.Cells[0].Value.ToString() + ";";
                }
                _InventoryApprovalPreferences.SelectedLevels = prefs;
            }

            return Result.Success;
        }

        /// <summary>
        /// Loads every work order approval level into the grid, then reselects the rows whose
        /// gcLevelKey matches a stored key. The load result becomes the return value, and a no-data
        /// result still adds an empty table.
        /// </summary>
        private Result UpdateScreenFromWorkOrderApprovalPreferences()
        {
            Result res = Result.Success;
            Grid grid = (Grid)FindControl(GetDecoratedName("gWorkOrderApprovals"));
            if (grid != null)
            {
                DataTable table = new DataTable();
                table.Columns.Add(new DataColumn("gcLevelKey", typeof(int)));
                table.Columns.Add("gcApprovalType");
                table.Columns.Add("gcApprovalLevel");

                IWOApprovalLevelCollection levels = (IWOApprovalLevelCollection)NewComponent("Welririx.WorkManagement.WOApprovalLevelCollection");
                res = levels.Load();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    foreach (IWOApprovalLevel level in levels)
                    {
                        table.Rows.Add(level.WOApprovalLevelKey, level.ApprovalType.Name, level.Name);
                    }
                }
                grid.AddData(table);


                string prefs = _WorkOrderApprovalPreferences.SelectedLevels;

                // Saved values end each key with ";", so any stored selection is at least two
                // characters; empty pieces from the trailing ";" are skipped below.
                if (prefs.Length > 1)
                {
                    string[] saPrefs = prefs.Split(';');

                    foreach (string s in saPrefs)
                    {
                        if(s != "")
                        {
                            // The filter compares the int column with the stored key, and a row is
                            // selected only when exactly one matches.
                            string find = "gcLevelKey = " + s;
                            DataRow[] rows = table.Select(find);

                            if (rows.Length == 1)
                            {
                                grid.State.SelectRow(rows[0], true);
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Inventory counterpart of UpdateScreenFromWorkOrderApprovalPreferences; the approval type
        /// column uses ApprovalType.ToString() rather than a Name.
        /// </summary>
        private Result UpdateScreenFromInventoryApprovalPreferences()
        {
            Result res = Result.Success;
            Grid grid = (Grid)FindControl(GetDecoratedName("gInventoryApprovals"));
            if (grid != null)
            {
                DataTable table = new DataTable();
                table.Columns.Add(new DataColumn("gcLevelKey", typeof(int)));
                table.Columns.Add("gcApprovalType");
                table.Columns.Add("gcApprovalLevel");

                IReqApprovalLevelCollection levels = (IReqApprovalLevelCollection)NewComponent("Welririx.Inventory.MaterialsManagement.ReqApprovalLevelCollection");
                res = levels.Load();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    foreach (IReqApprovalLevel level in levels)
                    {
                        table.Rows.Add(level.ReqApprovalLevelKey, level.ApprovalType.ToString(), level.Name);
                    }
                }
                grid.AddData(table);


                string prefs = _InventoryApprovalPreferences.SelectedLevels;

                if (prefs.Length > 1)
                {
                    string[] saPrefs = prefs.Split(';');

                    foreach (string s in saPrefs)
                    {
                        if(s != "")
                        {
                            string find = "gcLevelKey = " + s;
                            DataRow[] rows = table.Select(find);

                            if (rows.Length == 1)
                            {
                                grid.State.SelectRow(rows[0], true);
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Sets the layout checkboxes and fills the panel grid from m_alPanel, whose entries hold
        /// display, sort order and a name key at positions 0, 1 and 2. Each row's gcKey is the
        /// entry's index, which the reader uses to map edits back.
        /// </summary>
        public Result UpdateWOSummaryPanel()
        {
            Result res = Result.Success;

            CheckBox cb = (CheckBox)FindControl("cbClassic");
            cb.Checked = _WorkOrderSummaryPreferences.m_UseClassicLayout;

            cb = (CheckBox)FindControl("cbInfoTab");
            cb.Checked = _WorkOrderSummaryPreferences.m_InformationTabFirst;

            DataTable table = new DataTable();
            table.Columns.Add("gcKey", typeof(int));
            table.Columns.Add("gcItemName", typeof(string));
            table.Columns.Add("gcDisplay", typeof(bool));
            table.Columns.Add("gcSortOrder", typeof(int));

            for (int i = 0; i < _WorkOrderSummaryPreferences.m_alPanel.Count; i++)
            {
                ArrayList al = (ArrayList)_WorkOrderSummaryPreferences.m_alPanel[i];

                string sName = LoadLocalString(al[2].ToString());
                bool bDisplay = al[0].ToString().StringToBoolean();
                int iSort = al[1].ToString().CastToInt();

                table.Rows.Add(i, sName, bDisplay, iSort);
            }

            Grid grid = (Grid)FindControl("gdWOPanel");
            if (grid != null)
            {
                grid.AddData(table);
            }

            return res;
        }

        /// <summary>
        /// Fills the quick-link grid from m_alQuickLink in the same way as the panel grid, with
        /// gcKey holding the entry's index.
        /// </summary>
        public Result UpdateWOSummaryQuickLink()
        {
            Result res = Result.Success;

            DataTable table = new DataTable();
            table.Columns.Add("gcKey", typeof(int));
            table.Columns.Add("gcItemName", typeof(string));
            table.Columns.Add("gcDisplay", typeof(bool));
            table.Columns.Add("gcSortOrder", typeof(int));

            for (int i = 0; i < _WorkOrderSummaryPreferences.m_alQuickLink.Count; i++)
            {
                ArrayList al = (ArrayList)_WorkOrderSummaryPreferences.m_alQuickLink[i];

                string sName = LoadLocalString(al[2].ToString());
                bool bDisplay = al[0].ToString().StringToBoolean();
                int iSort = al[1].ToString().CastToInt();

                table.Rows.Add(i, sName, bDisplay, iSort);
            }

            Grid grid = (Grid)FindControl("gdWOQuickLink");
            if(grid != null)
            {
                grid.AddData(table);
            }

            return res;
        }

        /// <summary>
        /// Writes each quick-link row's display flag and sort order back into the entry at index
        /// gcKey, then saves the summary preferences; for example, a row with gcKey 2, display true
        /// and sort 5 sets entry 2 to true and 5, keeping its name key.
        /// </summary>
        public Result UpdateWOSummaryQuickLinksFromScreen()
        {
            Result res = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gdWOQuickLink");
            if (gs != null)
            {
                DataView view = (DataView)gs.DataSource;

                foreach(DataRow row in view.Table.Rows)
                {
                    int iKey = row["gcKey"].ToString().CastToInt();
                    bool bDisplay = row["gcDisplay"].ToString().StringToBoolean();
                    int iSort = row["gcSortOrder"].ToString().CastToInt();

                    ArrayList al = (ArrayList)_WorkOrderSummaryPreferences.m_alQuickLink[iKey];
                    al[0] = bDisplay;
                    al[1] = iSort;
                }

                _WorkOrderSummaryPreferences.SavePreferences(CurrentUser.Preferences, CurrentUser);
            }

            return res;
        }

        /// <summary>
        /// Same as the quick-link reader for panels, and it also reads the two layout checkboxes,
        /// whose bool casts need both controls to be present whenever the panel grid is.
        /// </summary>
        public Result UpdateWOSummaryPanelsFromScreen()
        {
            Result res = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gdWOPanel");
            if (gs != null)
            {
                _WorkOrderSummaryPreferences.m_UseClassicLayout = (bool)GetControlValueContaining("cbClassic");
                _WorkOrderSummaryPreferences.m_InformationTabFirst = (bool)GetControlValueContaining("cbInfoTab");

                DataView view = (DataView)gs.DataSource;

                foreach (DataRow row in view.Table.Rows)
                {
                    int iKey = row["gcKey"].ToString().CastToInt();
                    bool bDisplay = row["gcDisplay"].ToString().StringToBoolean();
                    int iSort = row["gcSortOrder"].ToString().CastToInt();

                    ArrayList al = (ArrayList)_WorkOrderSummaryPreferences.m_alPanel[iKey];
                    al[0] = bDisplay;
                    al[1] = iSort;
                }

                _WorkOrderSummaryPreferences.SavePreferences(CurrentUser.Preferences, CurrentUser);
            }

            return res;
        }

        /// <summary>
        /// Quick-link grid callback: it only resynchronises and refreshes the grid state, and the
        /// preferences change when UpdateWOSummaryQuickLinksFromScreen next runs.
        /// </summary>
        public Result OnUpdateWOSummaryQuickLink()
        {
            Result res = Result.Success;
            
            GridState gs = (GridState)GetControlValueContaining("gdWOQuickLink");

            if (gs != null)
            {
                res += gs.SynchronizeDataView("");

                res += gs.Refresh(true);
            }

            return res;
        }

        /// <summary>
        /// Panel grid callback matching OnUpdateWOSummaryQuickLink; the preferences change when
        /// UpdateWOSummaryPanelsFromScreen next runs.
        /// </summary>
        public Result OnUpdateWOSummaryPanel()
        {
            Result res = Result.Success;

            GridState gs = (GridState)GetControlValueContaining("gdWOPanel");

            if (gs != null)
            {
                res += gs.SynchronizeDataView("");

                res += gs.Refresh(true);
            }

            return res;
        }
 
	}
}
