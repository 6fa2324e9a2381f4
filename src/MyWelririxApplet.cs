/*
 * Builds and maintains a personal desktop page of movable items: dashboards, to-do list grids and
 * embedded web pages, all held in the current user's item configuration collection. On initial
 * load it drops items whose global configuration is gone, hides items the user lacks access or a
 * license for, renumbers display order and saves. It then builds a positioned group box for each
 * visible home page item, with a drag script and header buttons. Client rules such as
 * ChangeLayout, AddDashboard, CloseDashboard and AddToDesktop edit and save the same collection.
 * Before a preferences applet opens, a snapshot of the collection goes into state, and
 * ReloadDashboards compares it with the fresh collection to choose between a full page redraw and
 * per-item client commands.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.ComponentModel;
using Welririx.UI.Web.Events;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Configuration;
using Welririx.Core.ConfigurationNew.Derived.Dashboard;
using static Welririx.Core.ServerApplication;
using Welririx.Core.Prefs;
using Welririx.Core.Dataservices;
using Welririx.Resources;
using Welririx.Workspace.Base;
using Welririx.GIS;
using Control = System.Web.UI.Control;
using Literal = System.Web.UI.WebControls.Literal;
using Unit = System.Web.UI.WebControls.Unit;

namespace Welririx.MyWelririx
{
	/// <summary>
	/// Applet that allows the creation of new dashboards in the container for instant viewing of content
	/// </summary>
	public class MyWelririxApplet : VisualApplet
	{
		/// <summary>
		/// Codes 1 and 2 go into error Results together with the localized descriptions loaded
		/// further down.
		/// </summary>
		private const int UnableToGetWelririxItemUserConfigurationError = 1;
		private const string SHOWCLOSEBUTTON = "ShowCloseButton";
		private const int UnableToCreateDashboardUserConfigurationError = 2;
		/// <summary>
		/// Error code for the Result that RequestMapDrawer returns when the panel has no map drawer
		/// moniker. It is passed to the Result constructor that takes no owner.
		/// </summary>
		private const long MapDrawerMonikerNotSet = 3L;
		protected const int ContentManagerAccess = 1810;
		private const string MyWelririxAppletMoniker = "Welririx.MyWelririx.MyWelririxApplet";
		/// <summary>
		/// Holds the same text as m_OriginalDashboardsKey. CloseDashboard saves its snapshot under
		/// this name, and CleanUpStateSettings clears both names.
		/// </summary>
		private const string OriginalDashboardsID = "OriginalDashboards";
		private const int NoStartDateError = 3;
		private const int NoCustomDateError = 4;

		/// <summary>
		/// Starts from an empty string that LoadLocalString fills by ref from the
		/// MyWelririxAppletItemConfiguration resource. The result becomes the description for error
		/// code 1.
		/// </summary>
		public static string WelririxItemLoad()
		{
			string strMessage = "";
			Strings.LoadLocalString(ref strMessage, "MyWelririxAppletItemConfiguration");
			return strMessage;
		}

		/// <summary>
		/// Same pattern for the MyWelririxAppletDashBoardConfiguration resource, which becomes the
		/// description for error code 2.
		/// </summary>
		public static string WelririxDashBoardLoad()
		{
			string strMessage = "";
			Strings.LoadLocalString(ref strMessage, "MyWelririxAppletDashBoardConfiguration");
			return strMessage;
		}

		/// <summary>
		/// State key for the before-change snapshot of the user's item collection that
		/// ReloadDashboards compares against.
		/// </summary>
		internal static readonly string m_OriginalDashboardsKey = "OriginalDashboards";
		/// <summary>
		/// Key under which SetDefaultValues registers the current user in CompList.
		/// </summary>
		internal static readonly string m_UserInfoComp = "UserInfo";

		/// <summary>
		/// Static initializers run once when the type is first used, so these texts are loaded a
		/// single time and not per request.
		/// </summary>
		private static string UnableToGetWelririxItemUserConfigurationErrorDescription = WelririxItemLoad();
		private static string UnableToCreateDashboardUserConfigurationErrorDescription = WelririxDashBoardLoad();

		#region town hall 196 and 143
		/// <summary>
		/// Reads the user's GIS preferences. When ReplaceMyWelririx is set, the GIS map browser
		/// opens in place of this page.
		/// </summary>
		public override Result InitView()
		{
			Welririx.GIS.GISPreferences prefs = new GISPreferences(base.CurrentUser.Preferences);

			if (prefs.ReplaceMyWelririx)
				return InitView(true);
			else
				return InitView(false);
		}
		#endregion

		#region Initializing Applet
		/// <summary>
		/// Overriding InitView
		/// </summary>
		/// <returns></returns>
		public Result InitView(bool showMapBrowser)
		{
			Result oResult = Result.Success;

			// The map browser branch opens a child applet and never sets this applet's own view
			// page.
			if (showMapBrowser)
			{
				base.CallChildApplet("Welririx.GIS.BrowserApplet", null, true);
			}
			else
			{
				//- save view width.
				SaveStateValue("viewWidth", this.Page.ViewWidth);
				oResult = SetViewPage(this.PagePath + "/MyWelririxPage.aspx", true, false);
			}

			// The session flag is read only when present. When it is set, the sign-out button is
			// hidden and that command's Result is merged into the one from the branch above.
			if(Page.Session["LoggedInUsingSSO"] != null && (bool) Page.Session["LoggedInUsingSSO"])
			{
                oResult += Page.AddCommand(new CmdHideSignOutButton());
			}

			return oResult;
		}

		/// <summary>
		/// Stores the close button flag under SHOWCLOSEBUTTON before the normal initialization.
		/// CleanUpStateSettings removes it again.
		/// </summary>
		public Result InitView(bool showMapBrowser, bool showCloseButton)
		{
			SaveStateValue(SHOWCLOSEBUTTON, showCloseButton);
			return InitView(showMapBrowser);
		}


		protected override Result InitialLoad()
		{
			Result oResult = Result.Success;

			// Queues the client flag that skips focusing the first control before any desktop item
			// is created. This assignment replaces the initial Success.
			oResult = Page.AddCommand(new CmdRenderScript("window.skipFirstControlFocus = true;"));
			
			oResult += InitialLoadMultipleDashboards();
			return oResult;
		}

		/// <summary>
		/// Removes every state entry this class writes, after the base cleanup has run.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("viewWidth");
			ClearStateValue(m_OriginalDashboardsKey);
			ClearStateValue(OriginalDashboardsID);
			ClearStateValue(SHOWCLOSEBUTTON);
		}

	    protected override Result SetDefaultValues()
		{
			Result oResult = base.SetDefaultValues();

			// Runs after the base defaults, so CurrentUser is added to whatever CompList the base
			// has prepared.
			CompList.Add(m_UserInfoComp, CurrentUser);

			return oResult;
		}
		#endregion

		#region Child Applet Interface Rules

		/// <summary>
		/// Cancel and close are always accepted, with no checks.
		/// </summary>
		public override Result DefaultCancelRule()
		{
			return Result.Success;
		}

		public override Result DefaultCloseRule()
		{
			return Result.Success;
		}

		/// <summary>
		/// Used as the ZoomDelegate of to-do grid columns. When a zoom returns, its arguments are
		/// ignored and the grid named by VContext.SourceID is refreshed.
		/// </summary>
		public Result RefreshAfterZoom(params object[] parameters)
		{
			Result oResult = Result.Success;
			oResult = RefreshToDoList();
			return oResult;
		}

		/// <summary>
		/// Called back when the map that RequestMapDrawer opened is closed; My Welririx has nothing to redraw.
		/// </summary>
		public Result MapDelegate(params object[] args)
		{
			return Result.Success;
		}

		#endregion

		#region Control Blocks from Child Applets
		/// <summary>
		/// The cast requires the preference service to be a ControlPreferenceService. The delegate
		/// resolves each control id to an IPersonalizable found anywhere under Page.
		/// </summary>
		protected override Result ApplyPreferences()
		{
			ControlPreferenceService oPrefs;
			CmdAddModuleSettingsCommands oCommand;

			oPrefs = (ControlPreferenceService) PreferenceService;
			oCommand = oPrefs.ApplyPreferences (Page.ViewPage,
				delegate(string id) {
					return (Welririx.UI.Web.Controls.IPersonalizable)FindControlChild(Page, id);
				}
			);

			// A null command means nothing changed. Either way the method reports success.
			if (oCommand != null) // Something changed, need to redraw
				Page.AddCommand(oCommand);

			return Welririx.Core.Result.Success;
		}
		#endregion

		#region Control Rules from Html

		/// <summary>
		/// Called when a new dashboard is being created and its to be shown in the desktop controls.
		/// Creates a new DashboardUserConfig from the User Configuration Collection (could be the
		/// config that exists, or a new one is created) and adds it to the User Configuration
		/// Collection.
		/// Calls ReloadDashboards to refresh the desktop.
		/// </summary>
		/// <param name="sFamilyName">Name of the family to add a dashboard from</param>
		/// <param name="sDashboardTitle">Title of the dashboard to show</param>
		/// <returns></returns>
		public Result AddDashboard(string sFamilyName, string sDashboardTitle)
		{
			// Saves a before-change snapshot, so the ReloadDashboards call at the end has
			// something to compare with.
			Result oResult = Result.Success;
			SaveStateValue(m_OriginalDashboardsKey, MyWelririxItemUserConfigCollection.Get(CurrentUser));

			FamilyConfigElement oFamilyConfig = Welririx.Core.ServerApplication.MyWelririx.Config.Families.GetFamily(sFamilyName);
			// Walks every item in the named family. An item is considered only if its AccessID is
			// 0, which means no access requirement, or the user has that access, and it also
			// passes the license check.
			foreach (IMyWelririxItemConfigElement oItem in oFamilyConfig.AllChildren)
			{
				if (oItem.AccessID == 0 || CurrentUser.HasAccess(oItem.AccessID))
				{
                    if (IsDashboardLicensed(oItem))
					{
						if (oItem is DashboardConfigElement)
						{
							//check license for each panel as well
								foreach(PanelConfigElement oPanel in ((DashboardConfigElement)oItem).Panels)
								{
									if(!String.IsNullOrWhiteSpace(oPanel.License))
									{
										if(oItem is DashboardUserConfig)
										{
											DashboardPanelUserConfig c = ((DashboardUserConfig)oItem).UserPanelConfigs[oPanel.Name];
											if(c!=null)
											{
												CurrentUser.HasPurchasedServerLicense(oPanel.License);
											}
										}
									}
								}
						}
						
						// Every permitted item whose title matches is added, so two items sharing
						// the title add two entries. After a failure, later matches are skipped
						// because oResult no longer succeeds.
						if ( oResult.IsSuccess && oItem.Title == sDashboardTitle )
						{
							MyWelririxItemUserConfigCollection oCollection = MyWelririxItemUserConfigCollection.Get( CurrentUser, Page.Session );
							if (oCollection == null)
							{
								oResult = new Result( this, UnableToGetWelririxItemUserConfigurationError, ResultSeverity.Error, UnableToGetWelririxItemUserConfigurationErrorDescription );
							}
							else
							{
								// Builds a new user configuration from the global item element. A
								// null result becomes error code 2.
								MyWelririxItemUserConfig oConfig = MyWelririxItemUserConfig.CreateUserConfig(oItem);
								if (oConfig == null)
								{
									oResult = new Result( this, UnableToCreateDashboardUserConfigurationError, ResultSeverity.Error, UnableToCreateDashboardUserConfigurationErrorDescription );
								}
								else
								{
									// Marked visible and saved before ReloadDashboards runs, so
									// the comparison can pick the item up as newly shown.
									oConfig.Show = true;
									oCollection.Add( oConfig );
									oCollection.Save();
								}
							}
						}
					}
				}
			}
			//reload dashboard to show added dashboard
			ReloadDashboards();
			return oResult;
		}

		/// <summary>
		/// This parameterless overload changes nothing and returns success. Closing a specific item
		/// is done by the string overload.
		/// </summary>
		public Result CloseDashboard()
		{
		
			Result oResult = Result.Success;
			

			return oResult;
		}
		#endregion

		/// <summary>
		/// Expects the '$'-joined parameter built in AddMyWelririxItem: moniker, original rule,
		/// original parameter and user config id, so it needs at least four parts. For example,
		/// "M$Approve$$7" calls rule Approve on child M with "grid7", because the original
		/// parameter is empty.
		/// </summary>
		public Result OnToDoListAction(string sParameter)
		{
			string[] aParameters = sParameter.Split(new char[] { '$' });
			string sToDoListWorkspaceMoniker = aParameters[0];
			string sAppletRule = aParameters[1];
			string sServerRuleParameter = aParameters[2];
			string sGridId = aParameters[3];
			string sGridFullId = "grid" + sGridId;
			Welririx.UI.Web.VisualDelegate oChildApplet = FindChild(sToDoListWorkspaceMoniker);
			Result oResult;
			if (sServerRuleParameter.Length > 0)
				oResult = CallChildApplet(oChildApplet, sAppletRule, sServerRuleParameter);
			else
				oResult = CallChildApplet(oChildApplet, sAppletRule, sGridFullId);
			return oResult;
		}

        /// <summary>
        /// Snapshots the collection, then opens the dashboard preferences applet for one item.
        /// ReloadDashboards is the callback that runs when that applet closes.
        /// </summary>
        public Result OpenPreferences(string sMyWelririxUserConfigId)
        {
            // We need to save the original dashboards so in prefs applet we can compare
            // If there are changes that require a complete refresh
			SaveStateValue(m_OriginalDashboardsKey, MyWelririxItemUserConfigCollection.Get(CurrentUser));
            return CallChildApplet("Welririx.MyWelririx.DashboardPrefsApplet", new EventDelegate(ReloadDashboards), sMyWelririxUserConfigId);
        }

        /// <summary>
        /// Reloads the dashboards - typically called after the Options applet
        /// closes. It gets called to show or hide dashboards, or to change the
        /// report with which they are dispkllayed
        /// </summary>
        public Result ReloadDashboards(params object[] args)
        {
            // Needs a snapshot saved earlier under the original dashboards key. It is cleared
            // right away, so a later call never compares against a stale copy.
            MyWelririxItemUserConfigCollection oOriginal = GetStateValue(m_OriginalDashboardsKey) as MyWelririxItemUserConfigCollection;
            MyWelririxItemUserConfigCollection oUpdated = MyWelririxItemUserConfigCollection.Get(CurrentUser);

			ClearStateValue(m_OriginalDashboardsKey);

            // Loop through the dashboards to see if there were changes to 
            // existing dashboards that we cannot handle generically here
            bool bNeedsFullScreenRefresh = false;

            DashboardPanelUserConfig oPanelUser = null;
            DashboardPanelUserConfig oPanelOriginal = null;
            // First pass: look for an item that is visible now but was missing or hidden in the
            // snapshot. Such an item has to be rendered from scratch, which forces a full redraw.
            foreach (MyWelririxItemUserConfig oUpdatedUserConfig in oUpdated)
            {
                MyWelririxItemUserConfig oOldOfSame = oOriginal[oUpdatedUserConfig.UserConfigId];

                if (oOldOfSame == null || !oOldOfSame.Show)
                {
                    // We have this dashboard in the udpate but nit in the original (the From)
                    if (oUpdatedUserConfig.Show)
                    {
                        // Either its explicitly new, or it was not visible in the old
                        // so and is visible in the new. Basically it needs to be rendered,
                        // which is an automated change, so need to refresh all
                        bNeedsFullScreenRefresh = true;
                        break;
                    }
                }

                // For dashboards, a visible panel that was missing or hidden before also forces a
                // full redraw. The breaks inside only leave the panel loop, and the check below
                // leaves the item loop.
                if (oUpdatedUserConfig is DashboardUserConfig)
                {
                    foreach (PanelConfigElement oPanel in ((DashboardConfigElement)oUpdatedUserConfig.GlobalConfig).Panels)
                    {
                        oPanelUser = ((DashboardUserConfig)oUpdatedUserConfig).UserPanelConfigs[oPanel.Name];

                        // Check if the panel is visible
                        if (oPanelUser != null && oPanelUser.Show)
                        {
                            // This point is reached only for an item that is new but hidden. Any
                            // visible new item already ended the loop above.
                            if (oOldOfSame == null)
                            {
                                // The dashboard is new so need to refresh to make it visible
                                bNeedsFullScreenRefresh = true;
                                break;
                            }

                            oPanelOriginal = ((DashboardUserConfig)oOldOfSame).UserPanelConfigs[oPanel.Name];
                            if (oPanelOriginal == null || !oPanelOriginal.Show)
                            {
                                // The panel has changed visibilty, which means the panel is new
                                // gotta refresh
                                bNeedsFullScreenRefresh = true;
                                break;
                            }
                        }
                    }

                    // No need to loop more, already know we need to refresh - no need to wast the time
                    if (bNeedsFullScreenRefresh)
                        break;
                }
            }

            // Second pass: any item shown in the snapshot that is now missing or hidden counts as
            // closed.
            bool bSomethingWasClosed = false;
            foreach (MyWelririxItemUserConfig oOldDashboard in oOriginal)
            {
                MyWelririxItemUserConfig oUpdatedOfSame = oUpdated[oOldDashboard.UserConfigId];
                if (oUpdatedOfSame == null || !oUpdatedOfSame.Show)
                {
                    // This is an original dashboard that does not exist in the updated (To) collection
                    if (oOldDashboard.Show)
                    {
                        // It was visibly shown before but now will be closed, so the screen
                        // needs to be refreshed.
                        bSomethingWasClosed = true;
                        break;
                    }
                }
            }

            Result oResult = Result.Success;

            // A full redraw resets the whole view page. Otherwise each item gets its own client
            // command.
            if (bNeedsFullScreenRefresh || bSomethingWasClosed )
            {
                // Blend everything together and redraw WebContainer
                oResult = RefreshMyWelririxItems();
            }
            else
            {
                foreach (MyWelririxItemUserConfig oUpdatedDashboard in oUpdated)
                {
                    // After one command fails, the remaining items are skipped, but the failed
                    // Result is still returned.
                    if (!oResult.IsSuccess) continue;

                    MyWelririxItemUserConfig oOldOfSame = oOriginal[oUpdatedDashboard.UserConfigId];
                    if (oUpdatedDashboard.Show && (oOldOfSame == null || !oOldOfSame.Show))
                        continue; // Newly shown, nothing to do here

                    if (!oUpdatedDashboard.Show && oOldOfSame != null && oOldOfSame.Show)
                    {
                        //  was visible, now it is not, so do client removal
                        if (oUpdatedDashboard is DashboardUserConfig)
                            oResult += Page.AddCommand(new CmdRemoveDashboard(oUpdatedDashboard.UserConfigId));
                        else if (oUpdatedDashboard is ToDoListUserConfig)
                            oResult += Page.AddCommand(new CmdRemoveToDoList(oUpdatedDashboard.UserConfigId));
			else if (oUpdatedDashboard is CustomBoxUserConfig)
			    oResult += Page.AddCommand(new CmdRemoveCustomBox(oUpdatedDashboard.UserConfigId));
                    }
                    else if (oUpdatedDashboard.Show && oOldOfSame != null && oOldOfSame.Show)
                    {
                        // Was showed and is still showed, so do a client reload
                        bool bAccess = oUpdatedDashboard.GlobalConfig.AccessID == 0 || CurrentUser.HasAccess(oUpdatedDashboard.GlobalConfig.AccessID);
                        // Only dashboards and to-do lists are reloaded in place. Custom boxes get
                        // no command in this branch. For example, if only a dashboard's title
                        // changed, it receives CmdReloadDashboard with the new title and its
                        // refresh rate.
                        if (oUpdatedDashboard is DashboardUserConfig)
                            oResult += Page.AddCommand(new CmdReloadDashboard(oUpdatedDashboard.UserConfigId, oUpdatedDashboard.Title,
                                oUpdatedDashboard.RefreshRate, bAccess));
                        else if (oUpdatedDashboard is ToDoListUserConfig)
                            oResult += Page.AddCommand(new CmdReloadToDoList(oUpdatedDashboard.UserConfigId, oUpdatedDashboard.Title,
                                oUpdatedDashboard.RefreshRate, bAccess));

                    }
                }
            }

            return oResult;
        }

		public Result RefreshToDoList()
		{
			Result oResult = Result.Success;

			// SourceID is expected to be "grid" followed by the user config id. A null SourceID
			// ends the method quietly, and Substring(4) strips the four-letter prefix, so "grid17"
			// becomes "17".
			string sUserConfigId = VContext.SourceID;
			if (sUserConfigId == null)
				return oResult;
			
			sUserConfigId = sUserConfigId.Substring(4);

			MyWelririxItemUserConfigCollection userConfigs = MyWelririxItemUserConfigCollection.Get(CurrentUser, Page.Session);
			MyWelririxItemUserConfig userConfig = userConfigs[sUserConfigId];
			if (userConfig != null)
			{
				// Assumes the item is a to-do list and uses its moniker to find the child applet
				// that owns the grid.
				ToDoListUserConfig toDoListUserConfig = userConfig as ToDoListUserConfig;
				TodoListConfigElement toDoListConfigElement = toDoListUserConfig.ToDoListGlobalConfig;
				Welririx.UI.Web.VisualDelegate childApplet = FindChild(toDoListConfigElement.Moniker);

				sUserConfigId = "grid" + toDoListUserConfig.UserConfigId;
				GridState searchGridState = GetControlValue(sUserConfigId) as GridState;
				IPager pager = searchGridState.DataSource as IPager;
				// A grid with paging enabled refreshes its current page in place. Any other grid
				// is repopulated by the child applet's UpdateToDoListGrid rule.
				if (pager != null && pager.IsPagingEnabled)
				{
					pager.RefreshPage ();
					searchGridState.Refresh (true);
				}
				else
				{
					oResult += CallChildApplet (childApplet, "UpdateToDoListGrid", sUserConfigId, searchGridState, CurrentUser);
				}
			}

			return oResult;
		}

		/// <summary>
		/// This rule is called when a report button is clicked upon in the gauge
		/// </summary>
		/// <param name="sUserConfigId">Unique user id of dashboard user configuration</param>
		/// <param name="sPanelName">Unique user config name of panel user configuration</param>
		/// <param name="sGaugeName">Unique user config name of gauge user configuration</param>
		/// <param name="sItemName"></param>
		/// <returns></returns>
		public Result RequestReport(string sUserConfigId, string sPanelName, string sGaugeName, string sItemName)
		{
			MyWelririxItemUserConfigCollection oCollection = MyWelririxItemUserConfigCollection.Get(CurrentUser, Page.Session);
			DashboardUserConfig oParentUserConfig = oCollection[sUserConfigId] as DashboardUserConfig;
			DashboardPanelUserConfig oPanelUserConfig = oParentUserConfig.UserPanelConfigs[sPanelName];
			DashboardConfigElement oParentGlobalConfig = oParentUserConfig.GlobalConfig as DashboardConfigElement;
			PanelConfigElement oPanelGlobalConfig = oParentGlobalConfig.GetPanel(sPanelName);
			DashboardGaugeUserConfig oGaugeUserConfig = oPanelUserConfig.UserGaugeConfigs[sGaugeName];
			// The map drawer query is resolved for the vendor of the user's default provider
			// before deciding which action to take.
			string sMapDrawerQuery = oPanelGlobalConfig.GetMapDrawerQueryString( CurrentUser.UsersDefaultProvider.PlatformVendor);
			// The panel's report id wins over the dashboard's. An empty panel id is also replaced:
			// "" is not null, so it survives the ternary, and the check below swaps in the
			// dashboard's id.
			string sReportId = (oPanelGlobalConfig.ReportId == null) ? oParentGlobalConfig.ReportId : oPanelGlobalConfig.ReportId;
			if(sReportId == null || sReportId == string.Empty)
			{
				sReportId = oParentGlobalConfig.ReportId;
			}
			if(sReportId != null && sReportId != string.Empty)
			{
				IDictionary oParameters = new Hashtable();
				// The fixed keys are written first and the gauge parameters are copied after them.
				// A gauge entry with the same key, such as ItemKey, overrides the fixed value.
				oParameters["ItemKey"] = sItemName;
				oParameters["GaugeName"] = sGaugeName;
				oParameters["PanelName"] = sPanelName;
				oParameters["UserId"] = (CurrentUser).UserName;
				oParameters["EmpId"] = ((CurrentUser).Employee != null) ? ((CurrentUser).Employee).EmployeeID : "";
				foreach(DictionaryEntry oPair in oGaugeUserConfig.Parameters)
				{
					oParameters[oPair.Key] = oPair.Value;
				}
				// A report takes precedence over the map drawer. When neither is configured, the
				// click does nothing.
				return CallReport(sReportId, oParameters, true);
			}
			else if(sMapDrawerQuery != null && sMapDrawerQuery != string.Empty)
			{
				return RequestMapDrawer(oParentGlobalConfig, oParentUserConfig, oPanelUserConfig, sMapDrawerQuery, sItemName);
			}
			else
			{
				return Result.Success;
			}
		}

		/// <summary>
		/// Private method to handle requesting the map drawer.  Executes the Map Drawer Query
		/// and passes the returned dataset along with the MapDrawerMoniker stored in the
		/// Panel Configuration to the MainMapApplet, which will perform the drawing of
		/// the map.
		/// </summary>
		/// <param name="oGlobalConfig">Global Configuration of the Dashboard that contains the panel</param>
		/// <param name="oUserConfig">User Configuration of the Dashboard that contains the panel</param>
		/// <param name="oUserPanelConfig">User Configuration of the DashboardPanel that requested the drawer</param>
		/// <param name="sQuery">The query to execute to get the dataset</param>
		/// <param name="sItemName">the ItemKey of the map to show</param>
		/// <returns></returns>
		private Result RequestMapDrawer(DashboardConfigElement oGlobalConfig, DashboardUserConfig oUserConfig,
			DashboardPanelUserConfig oUserPanelConfig, string sQuery, string sItemName)
		{
			Result oResult = Result.Success;
			// The moniker comes from the panel's global configuration. Without it, the query is
			// not run and an error is returned.
			string sMapDrawerMoniker = oUserPanelConfig.DashboardPanelGlobalConfig.MapDrawerMoniker;

			if (sMapDrawerMoniker != null && sMapDrawerMoniker != string.Empty)
			{
				DataSet oResultSet = new DataSet();
                SQLQuery oMapDrawerQuery = oUserPanelConfig.DashboardPanelGlobalConfig.MapDrawerQuery;
                CDBProvider oDB = CurrentUser.UsersDefaultProvider;

                string sSQLQuery = oMapDrawerQuery.GetQueryString(oDB.PlatformVendor);
                DBParameterCollection oParameters = new DBParameterCollection();
                // The item key is bound only when "@itemKey" appears in the query text at an index
                // above zero.
                if (sSQLQuery.IndexOf("@itemKey") > 0)
                {
                    oParameters.Add(new DBParameter("@itemKey", sItemName));
                }

                // Fills oResultSet by ref. The call's Result decides whether the map applet is
                // opened.
                oResult = DataServices.ExecSQL(oDB, sSQLQuery, 0, oParameters, ref oResultSet);

				if (oResult.IsSuccess)
				{
					// The main map applet receives the dataset and the moniker as two positional
					// arguments. MapDelegate is its close callback.
					object[] oMapDrawArguments = new object[2];
					oMapDrawArguments[0] = oResultSet;
					oMapDrawArguments[1] = sMapDrawerMoniker;
					oResult = CallChildApplet("Welririx.GIS.MainMapApplet", 
						new EventDelegate(MapDelegate),
						oMapDrawArguments);
				}
			}
			else
				oResult = new Result(MapDrawerMonikerNotSet, ResultSeverity.Error, "Map Drawer Moniker not specified in configuration.");
			return oResult;
		}


		/// <summary>
		/// Called when a preferences button is clicked
		/// </summary>
		/// <remarks>
		/// No need to explicitly save the UserConfigurations as the Applets that are opened on request
		/// will handle the saving of configuration
		/// </remarks>
		/// <returns></returns>
		public Result OpenMyWelririxPrefs ()
		{
            // Same snapshot as OpenPreferences, but this opens the general preferences applet with
            // no item id.
            SaveStateValue(m_OriginalDashboardsKey, MyWelririxItemUserConfigCollection.Get(CurrentUser));
			return CallChildApplet ("Welririx.MyWelririx.MyWelririxPrefsApplet", 
					new EventDelegate(ReloadDashboards));
		}
		public Result RefreshMyWelririxItems()
		{
			Result oResult = Result.Success;
			// Resetting the view page redraws all items at once instead of issuing per-item
			// commands.
			oResult += SetViewPage (PagePath + "/MyWelririxPage.aspx");
			return oResult;
		}

		/// <remarks>
		/// Called after the layout of My Welririx Items have changed.  This can occur after; a new dashboard
		/// is displayed, the layout of the dashbaords have changed, or moving fo the widgets.
		/// </remarks>
		public Result ChangeLayout(string id, string x, string y, string z, string w, string h)
		{
            //town hall #503
            //other features call the method without the id substring.. not sure of what this matters
            //this method and the one on the aspx should be the only places calling this
            id = id.Substring(12);
			// Client coordinates may be decimal, so only the text before the first '.' is parsed.
			// For example, "123.75" gives 123. Non-numeric text makes int.Parse throw.
			int left = int.Parse(x.Split(new char[] { '.' })[0]);
			int top = int.Parse(y.Split(new char[] { '.' })[0]);
			int order = int.Parse(z.Split(new char[] { '.' })[0]);
			int width = int.Parse(w.Split(new char[] { '.' })[0]);
			int height = int.Parse(h.Split(new char[] { '.' })[0]);
			
			MyWelririxItemUserConfigCollection col = MyWelririxItemUserConfigCollection.Get(CurrentUser, Page.Session);
			
			MyWelririxItemUserConfig con = col[id];
		 	if (con != null)
		 	{
		 		con.Left = left;
                con.Top = top;
                con.Width = width;
                con.Height = height;
                con.DisplayOrder = order;
		 	}
		 	// The collection is saved even when no item matches the id.
		 	col.Save ();
		 	return Result.Success;
		}
		
		/// <summary>
		/// Copies a home page item onto the desktop and renders it on the client.
		/// </summary>
		/// <param name="sUserConfigId"></param>
		/// <returns></returns>
		public Result AddToDesktop(string sUserConfigId)
		{
			// The copy is marked as not a home page item, so InitialLoadMultipleDashboards will
			// not render it. The client script then draws it using the copy's id and geometry.
			MyWelririxItemUserConfigCollection oCollection = MyWelririxItemUserConfigCollection.Get(CurrentUser);
			MyWelririxItemUserConfig oConfig = oCollection[sUserConfigId];
			MyWelririxItemUserConfig oNewConfig = oConfig.Clone();
			oNewConfig.IsWelririx8HomePageItem = false;
			oCollection.Add(oNewConfig);
			oCollection.Save();
			return Page.AddCommand(new CmdRenderScript(string.Format(
				"GetCurrentView().addToDesktop({0},{1},{2},{3},{4});",
				JSUtils.Quote(oNewConfig.UserConfigId),
				oNewConfig.Left,
				oNewConfig.Top,
				oNewConfig.Width,
				oNewConfig.Height
				)));
		}

		/// <summary>
		/// The arguments are ignored and the base log-off rule does the work.
		/// </summary>
		public Result LogOff(string sVal, string sTitle)
		{
			Result oResult = Result.Success;
			oResult = base.DefaultLogOffRule();
			return oResult;
		}

		public Result LaunchDashboard(string sValue, string sTitle)
		{
			Result oResult = Result.Success;

			// The menu value text is converted with the TypeConverter registered for MenuValue.
			// Its SubMenuId is used as the family name and its ItemValue as the dashboard title
			// passed to AddDashboard.
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(MenuValue));
			MenuValue oValue = converter.ConvertFrom(sValue) as MenuValue;

			string sSubMenuId = oValue.SubMenuId;
			string sDashboardTitle = oValue.ItemValue;

			oResult = AddDashboard(sSubMenuId, sDashboardTitle);
			return oResult;
		}

		public Result CloseDashboard(string sUserConfigId)
		{
            Result oResult = Result.Success;

            // Stores the snapshot under OriginalDashboardsID, which is the same text as
            // m_OriginalDashboardsKey.
            SaveStateValue(OriginalDashboardsID, MyWelririxItemUserConfigCollection.Get(CurrentUser));

            MyWelririxItemUserConfigCollection oCollection = MyWelririxItemUserConfigCollection.Get(CurrentUser, Page.Session);
            if (oCollection == null)
            {
                oResult = new Result(this, UnableToGetWelririxItemUserConfigurationError, ResultSeverity.Error, UnableToGetWelririxItemUserConfigurationErrorDescription);
            }
            else
            {
                MyWelririxItemUserConfigCollection oConfigsToBeSaved = new MyWelririxItemUserConfigCollection();

                // Every item with the requested id is gathered first. Each one is hidden rather
                // than removed, so its layout and settings stay in the saved collection.
                foreach (MyWelririxItemUserConfig oConfig in oCollection)
                {
                    if (oConfig.UserConfigId == sUserConfigId)
                        oConfigsToBeSaved.Add(oConfig);
                }

                foreach (MyWelririxItemUserConfig oConfig in oConfigsToBeSaved)
                {
                    oConfig.Show = false;

                    // The matching client control is removed by type. An item of any other type is
                    // hidden on the server without a client command.
                    if (oConfig is DashboardUserConfig)
                        oResult += Page.AddCommand(new CmdRemoveDashboard(oConfig.UserConfigId));
                    else if (oConfig is ToDoListUserConfig)
                        oResult += Page.AddCommand(new CmdRemoveToDoList(oConfig.UserConfigId));
					else if (oConfig is CustomBoxUserConfig)
						oResult += Page.AddCommand(new CmdRemoveCustomBox(oConfig.UserConfigId));
                }

                // Saved once after all matches are hidden.
                oCollection.Save();
            }

            return oResult;
		}

        #region Private Methods

        /// <summary>
        /// Determines whether a dashboard is licensed to be shown
        /// </summary>
        /// <param name="oDashboardConfig">Dashboard Configuration element</param>
        /// <returns></returns>
        private bool IsDashboardLicensed(IMyWelririxItemConfigElement oDashboardConfig)
        {
            // Only DashboardUserConfig instances are checked; anything else counts as licensed. A
            // blank license also passes. The cast requires the object to be a
            // DashboardConfigElement as well.
            bool bSuccess = true;
            // Specified in the configuration

            if (oDashboardConfig is DashboardUserConfig)
            {
                if (!String.IsNullOrWhiteSpace(((DashboardConfigElement)oDashboardConfig).License))
                {
                    bSuccess = CurrentUser.HasPurchasedServerLicense(((DashboardConfigElement)oDashboardConfig).License);

                }
            }
            return bSuccess;

        }
        #endregion

		#region To Do List specific methods

		public Result OnToDoListOpenInfoviewers()
		{
			Result oResult = Result.Success;

			// Set as the zoom rule of to-do grid columns. The "grid" prefix is stripped from
			// SourceID in the same way as in RefreshToDoList.
			String sUserConfigId = VContext.SourceID;
			sUserConfigId = sUserConfigId.Substring(4);

			MyWelririxItemUserConfigCollection userConfigs = MyWelririxItemUserConfigCollection.Get(CurrentUser, Page.Session);
			MyWelririxItemUserConfig userConfig = userConfigs[sUserConfigId];
			ToDoListUserConfig toDoListUserConfig = userConfig as ToDoListUserConfig;
			TodoListConfigElement toDoListConfigElement = toDoListUserConfig.ToDoListGlobalConfig;
			VisualDelegate childApplet = FindChild(toDoListConfigElement.Moniker);

			sUserConfigId = "grid" + toDoListUserConfig.UserConfigId;
			GridState searchGridState = GetControlValue(sUserConfigId) as GridState;
			// Passes the grid state together with its selected key and last zoom column to the
			// child applet's ZoomToDoListGrid rule.
			oResult += CallChildApplet (childApplet, "ZoomToDoListGrid", sUserConfigId, searchGridState, searchGridState.SelectedKey, searchGridState.LastZoomColumn , CurrentUser);
			return oResult;
		}
		#endregion

		#region private methods

		private Result InitialLoadMultipleDashboards()
		{
			Result oResult = Result.Success;
           
            //the viewport changed after the search map came back.
		    if (GetStateValue("viewWidth") != null)
            {
                Page.ViewWidth = (int) GetStateValue("viewWidth");
                ClearStateValue("viewWidth");
            }


			// Counts items without a stored position, so each one is placed further down and to
			// the right than the last.
			int iNonPositionedIndex = 0;

			#region Retreiving Collection and removing entries lacking configs
			MyWelririxItemUserConfigCollection oCollection = MyWelririxItemUserConfigCollection.Get (CurrentUser, Page.Session);

			// Need to iterate from the last to the first as new enumerators break
			for (int j = oCollection.Count - 1; j >= 0; j--)
			{
				if (!oCollection[j].DoesGlobalConfigExist)
				{
					// A user may have removed his dashboard configuration from under.
					// We need to treat this dashboard as closed to prevent errors.
					oCollection.RemoveAt (j);
				}
			}
			#endregion

			#region Ipdating shows for global accesses and user licenses
            // (town hall #502) check that every access and liscence still is valid
            // otherwise, hide even if this was saved in the usersconfig usersetting from earlier.
            for (int j = oCollection.Count - 1; j >= 0; j--)
            {
                // The &= means these checks can only hide items, never show them. A saved Show
                // flag is overridden when access is lost.
                oCollection[j].Show &= CurrentUser.HasAccess(oCollection[j].GlobalConfig.AccessID);
                
            }

            for (int j = oCollection.Count - 1; j >= 0; j--)
            {
                oCollection[j].Show &= IsDashboardLicensed(oCollection[j].GlobalConfig);
                // (town hall #502) panels can also have their own liscence requirement that is hidden if not met.
                if(oCollection[j] is DashboardUserConfig)
                {
                    DashboardUserConfig co = (DashboardUserConfig) oCollection[j];
                    foreach (PanelConfigElement oPanel in ((DashboardConfigElement)oCollection[j].GlobalConfig).Panels)
                    {
                        // Panels with a blank license are skipped. A panel whose license has not
                        // been purchased is hidden.
                        if (String.IsNullOrWhiteSpace(oPanel.License)||!(oCollection[j] is DashboardUserConfig))continue;
                       DashboardPanelUserConfig oPanelUser = co.UserPanelConfigs[oPanel.Name];
                        if(oPanelUser!=null)
                        {
                        oPanelUser.Show &= CurrentUser.HasPurchasedServerLicense(oPanel.License);
                        }

                    }


                }


            }

            #endregion

            #region Sorting and Setting Default positions For Client Items
			// Items are sorted with OrderComparer, then numbered from 500 downwards. With three
			// items, the first sorted gets 500, then 499 and 498. These numbers are saved and
			// later handed to the drag script.
			MyWelririxItemUserConfig[] aUserConfig = new MyWelririxItemUserConfig[oCollection.Count];
			oCollection.CopyTo (aUserConfig);

			Array.Sort(aUserConfig, new OrderComparer());
			for(int i=0; i<aUserConfig.Length; i++)
			{
				MyWelririxItemUserConfig oConfig = aUserConfig[i];
				oConfig.DisplayOrder = 500 - i;
			}

			// change certain dashboards with the default values
			oCollection.Save();
			#endregion

			#region Rendering actual visible elements        
			// Only shown home page items that have a global configuration are rendered. Each is
			// built inside its own try, so one failing item adds an error and the rest still
			// appear.
			foreach (MyWelririxItemUserConfig oConfig in aUserConfig)
			{
				if (oConfig.IsWelririx8HomePageItem && oConfig.Show)
				{
					if (oConfig.GlobalConfig != null)
					{
						try
						{
							// To create dynamically added controls (gauges etc), AddMyWelririxItem must be called on PreInit stage
							oResult += AddMyWelririxItem (oConfig, ref iNonPositionedIndex, Page.Form, false);
						}
						catch (Exception ex)
						{
							oResult += new Result(34003, Welririx.Core.ResultSeverity.Error, "Error displaying the MyPortal item", ex);
						}
					}
				}
			}

			// Any failure, including one from the base load, is shown as one error box per Result.
			// The method still returns success so the page loads.
			oResult += base.InitialLoad ();
			if (oResult.HasFailed)
			{
				foreach (Result oResult2 in oResult)
				{
					OpenErrorBox(oResult2);
				}
				oResult = Result.Success;
			}
			#endregion
		
			return oResult;
		}

		/// <summary>
		/// Active desktop mode forces the item to render at 0,0 with no drag script. The initial
		/// load always passes false.
		/// </summary>
		private Result AddMyWelririxItem(MyWelririxItemUserConfig oUserConfig, ref int iNonPositionedIndex,
			Control oContainer, bool bActiveDesktopMode)
		{
			Result oResult = Result.Success;

			if (oUserConfig != null)
			{
				if (oUserConfig.Show || bActiveDesktopMode)
				{
					int left;
					int top;
					if (bActiveDesktopMode)
					{
						left = top = 0;
					}
					else if (!oUserConfig.PositionSet)
					{
						// Unpositioned items cascade. Index 0 goes to (0,0), 1 to (15,20) and 2 to
						// (30,40).
						left = 15 * iNonPositionedIndex;
						top = 20 * iNonPositionedIndex;
						iNonPositionedIndex++;
					}
					else
					{
						left = oUserConfig.Left;
						top = oUserConfig.Top;
					}

					// We round the widths to the nearest 10 for initial width/height
					// This will give consistency on the desktop when we first attempt to draw
					// and when we redraw dashboards, which will optimize the reports
					oUserConfig.Width = (oUserConfig.Width / 10) * 10;
					if(oUserConfig is ToDoListUserConfig)
					{
						oUserConfig.Width += 2;
					} 
					oUserConfig.Height = (oUserConfig.Height / 10) * 10;

					GroupBox oGroupBox = CreateMyWelririxGroupBox(oUserConfig.UserConfigId, oUserConfig.Title, left, top, oUserConfig.Width, oUserConfig.Height);
					oContainer.Controls.Add(oGroupBox);

					string sRestoreMyWelririxCommand = "";
					
					CmdRenderScript oRenderScript;
					
					// A missing global configuration or missing access renders a localized message
					// inside the group box instead of content.
					if (oUserConfig.GlobalConfig == null)
					{
						Literal oLiteral = new Literal();
						string strText = LoadLocalString("MyWelririxGlobalConfigNotAvailableMsg");
						oLiteral.Text = strText;
						oGroupBox.Controls.Add(oLiteral);
					}
					else if (oUserConfig.GlobalConfig.AccessID != 0 && !CurrentUser.HasAccess(oUserConfig.GlobalConfig.AccessID))
					{
						Literal oLiteral = new Literal();
						string strText = LoadLocalString("MyWelririxNoAccessMsg");
						oLiteral.Text = strText;
						oGroupBox.Controls.Add(oLiteral);
					}
					else
					{
						#region create a dashboard or todo list control
						if (oUserConfig is DashboardUserConfig)
						{
							DashboardUserConfig oDUConfig = oUserConfig as DashboardUserConfig;
							DashboardConfigElement oDGConfig = oDUConfig.DashboardGlobalConfig;
							Dashboard dashboard = new Dashboard(oDUConfig);
							dashboard.ID = "db" + oUserConfig.UserConfigId;
							dashboard.Width = oGroupBox.Width;
							// The dashboard takes the group box's width and a height 47 pixels
							// less than the box. On resize it is refreshed through doRefreshSoon
							// with the new size.
							dashboard.Height = Convert.ToInt32(oGroupBox.Height.Value) - 47;
							oGroupBox.Controls.Add(dashboard);

							sRestoreMyWelririxCommand = string.Format("getControl({0}).doRefreshSoon(w,h);", JSUtils.Quote (dashboard.ClientID));
							
							AddPrefsButton(oGroupBox, oUserConfig.UserConfigId);
							AddCloseButton(oGroupBox, oUserConfig.UserConfigId);
						}
							#region custom box
						else if(oUserConfig is CustomBoxUserConfig)
						{
							CustomBoxUserConfig oCUConfig = oUserConfig as CustomBoxUserConfig;
							CustomGroupBoxElement oCGConfig = oCUConfig.CustomBoxGlobalConfig;
							Literal oLiteral = new Literal();
							string url = oCGConfig.WebAddress;
							// Absolute http and https addresses are used unchanged. Other
							// addresses get a leading "/" and the application path, so "r/x.aspx"
							// under "/app" becomes "/app/r/x.aspx".
							if(!url.StartsWith("http://") && !url.StartsWith("https://"))
							{
								if(!url.StartsWith("/"))
								{
									url = "/" + url;
								}
								url = VContext.Page.Request.ApplicationPath + url;
							}
							// The iframe is 2 pixels narrower and 22 pixels shorter than the group
							// box.
							oLiteral.Text = string.Format("<IFRAME class='DashboardIFrame' src='{0}' style='width:{1}px;height:{2}px;' ></IFRAME>", url, (oGroupBox.Width.Value - 2), (oGroupBox.Height.Value - 22));
							oGroupBox.Controls.Add(oLiteral);
							
							AddCloseButton(oGroupBox, oUserConfig.UserConfigId);
						}
							#endregion custom box 
						else if (oUserConfig is ToDoListUserConfig)
						{
							ToDoListUserConfig oTUConfig = oUserConfig as ToDoListUserConfig;
							TodoListConfigElement oTGConfig = oTUConfig.ToDoListGlobalConfig;
							string sAppletInstanceId = null;
							if (oResult.IsSuccess)
							{
								// Each to-do list gets its own child applet instance. The instance
								// id returned by ref is used to find that instance.
								oResult = base.AddChildApplet (oTGConfig.Moniker, ref sAppletInstanceId, null, null, true);
							}
							if (oResult.IsSuccess)
							{
								VisualDelegate childApplet = FindChild (oTGConfig.Moniker, sAppletInstanceId);

								Button actionButton = new Button();
								actionButton.UpImageUrl = "MyWelririxApplet/Icon_Action.gif";
								actionButton.OverImageUrl = "MyWelririxApplet/Icon_Action_mouseover.gif";

								if (oResult.IsSuccess)
									oResult = base.CallChildApplet(childApplet, "PopulateToDoListActionCommands", actionButton.ContextMenu);
								
								if (oResult.IsSuccess)
								{
									int actionMenuCount = 0;
									// Each command the child applet supplied is routed back to
									// this applet's OnToDoListAction rule. Its moniker, original
									// rule, original parameter and item id are packed with '$',
									// for example "M$Approve$$7".
									foreach (MenuCommand command in actionButton.ContextMenu)
									{
										string sAppletMoniker = oTGConfig.Moniker;
										string sServerRule = command.ServerRule;
										command.AppletMoniker = null;
										command.ServerRule = "OnToDoListAction";
										command.ServerRuleParameter = string.Join("$", new string[] { sAppletMoniker, sServerRule, command.ServerRuleParameter, oUserConfig.UserConfigId });
										actionMenuCount++;
									}
									// The action button appears in the header only when at least
									// one command was added.
									if (actionMenuCount > 0)
									{
										oGroupBox.Controls.Add(actionButton);
										actionButton.ID = "action" + oUserConfig.UserConfigId;
										oGroupBox.HeaderButtons.Add(actionButton.ClientID);
									}
								
								}
								if (oResult.IsSuccess)
								{
									Welririx.UI.Web.Controls.Grid grid = new Grid();
									// The "grid" + id form is what RefreshToDoList and
									// OnToDoListOpenInfoviewers rebuild from SourceID.
									// OnRefreshRuleId makes timed refreshes call RefreshToDoList.
									grid.ID = "grid" + oTUConfig.UserConfigId;
									grid.Width = 40;
									grid.Height = 100;
									grid.CanAdd = false; //Override the descriptor, as we don't have any call backs
									grid.CanDelete = false;
									grid.CanEdit = false;
									grid.Style["position"] = "relative";
									grid.Style["top"] = "0px";
									grid.Style["left"] = "0px";
									grid.CanGrow = true;
									grid.MultiSelect = true;
									grid.Title = oGroupBox.GroupBoxTitle;
									grid.FollowsBottomEdge = true;
									grid.FollowsRightEdge = true;
									oGroupBox.CanMinimize = false;
									grid.RefreshRate = oTUConfig.RefreshRate;
									grid.OnRefreshRuleId = "RefreshToDoList";
									grid.TitleContainerId = oGroupBox.ClientID;

									oGroupBox.Controls.Add (grid);

									// Ad hoc report lists also pass their configuration name to
									// the child applet's grid initialization.
									if (oTUConfig.FamilyId == "Ad Hoc Reports")
									{
										oResult = base.CallChildApplet (childApplet, 
											"InitializeToDoListGrid", grid, CurrentUser, oTUConfig.ConfigName);
									}
									else
									{
										oResult = base.CallChildApplet (childApplet, 
											"InitializeToDoListGrid", grid, CurrentUser);
									}

									if (oResult.IsSuccess)
									{
										// Set again after initialization, so the grid keeps the id
										// form that the refresh and zoom rules expect.
										grid.ID = "grid" + oTUConfig.UserConfigId;
									}
									if (oResult.IsSuccess)
									{
										foreach(GridColumn oGridColumn in grid.Columns)
										{
											// Columns with a real zoom rule are rerouted to
											// OnToDoListOpenInfoviewers. Columns with only a Zoom
											// value keep it. Both kinds refresh the grid
											// afterwards through RefreshAfterZoom.
											if (oGridColumn.ZoomRule != null && oGridColumn.ZoomRule != NullDefault.StringDefault)
											{
												oGridColumn.ZoomRule = "OnToDoListOpenInfoviewers";
												oGridColumn.ZoomDelegate = "RefreshAfterZoom";
											}
											else if (oGridColumn.Zoom != null && oGridColumn.Zoom != "")
											{
												oGridColumn.ZoomDelegate = "RefreshAfterZoom";
											}
										}
										sRestoreMyWelririxCommand = "updateControlSize();";

										AddPrefsButton(oGroupBox, oUserConfig.UserConfigId);
										AddCloseButton(oGroupBox, oUserConfig.UserConfigId);
									}
								}
							}
						}

						#endregion
					}

					#region Set the Client Script to hande the Drag Event
					if (!bActiveDesktopMode)
					{
						// The doubled braces print literal braces, so the callback becomes, for
						// example, "function(w,h){ updateControlSize(); }". Dragging reports back
						// through the ChangeLayout rule, and the display order is passed along
						// with it.
						oRenderScript =
							new CmdRenderScript(string.Format(
							"makeElementDraggable (getControl('{0}').getMainContainer(), 'ChangeLayout', true, {1}, function(w,h){{ {2} }});",
							oGroupBox.ClientID,
							oUserConfig.DisplayOrder,
							sRestoreMyWelririxCommand));
						Page.AddCommand(oRenderScript);
					}
					#endregion
				}
			}

			return oResult;
		}

		private GroupBox CreateMyWelririxGroupBox(string uniqueId, string title, int left, int top, int width, int height)
		{
			GroupBox groupBox = new GroupBox();
			groupBox.FixedSize = true;
			// A height of zero or less falls back to 400 by 100, whatever width was asked for.
			if (height > 0)
			{
				groupBox.Width = width;
				groupBox.Height = height;
			}
			else
			{
				groupBox.Width = 400;
				groupBox.Height = 100;
			}
			groupBox.Style["POSITION"] = "absolute";
			groupBox.Style["LEFT"] = string.Concat(left, "px");
			groupBox.Style["TOP"] = string.Concat(top, "px");
			groupBox.GroupBoxTitle = title;
			// ChangeLayout strips this 12-character prefix to get back the user config id.
			groupBox.ID = "welririxItem" + uniqueId;
			groupBox.RemoveContentPadding = true;
			groupBox.CanMinimize = false;
			return groupBox;
		}

		private void AddPrefsButton(GroupBox gb, string uniqueId)
		{
			Button button = new Button();
			button.UpImageUrl = "MyWelririxApplet/Icon_Dashboard_Preferences.gif";
			button.OverImageUrl = "MyWelririxApplet/Icon_Dashboard_Preferences_mouseover.gif";
			button.ButtonText = "Preferences";
			button.ID = "prefs" + uniqueId;
			gb.Controls.Add(button);
			gb.HeaderButtons.Add(button.ClientID);
			// The button queues a client event for this applet's OpenPreferences rule, with a
			// target PARAM carrying the item id.
			string sParameters = JSUtils.Quote(String.Format("<PARAM name='target' val='{0}'/>",uniqueId));
			button.JavaScriptRule = string.Format("addEvent('', 'Welririx.MyWelririx.MyWelririxApplet','{1}',id,{0});eventAdded();", sParameters, "OpenPreferences");
		}

		private void AddExportButton(GroupBox gb, Grid grid)
		{
			Button button = new Button();
			button.UpImageUrl = "../Grid/export.gif";
			button.OverImageUrl = "../Grid/exportover.gif";
			button.ID = "export" + grid.ID;
			button.ButtonText = "Export";
			gb.Controls.Add(button);
			gb.HeaderButtons.Add(button.ClientID);
			// Binds the grid state to an id made from the applet instance and the grid id. The
			// export element then carries that state's session key, file name and delimiter to the
			// frames.cblock channel.
			grid.State.DataID = Grid.GetUniqueGridId(VContext.InstanceId, grid.ID);
			String gridStateSessionKey = grid.State.GetGridStateSessionKey ();
			string command = JSUtils.Quote("<GRIDEXPORT gsession='" + gridStateSessionKey + "' exportfilename='" + grid.State.ExportFileName + "' exportdelimiter='" + grid.State.ExportDelimiter.ToString () + "' />");
			string script = string.Format ("frames.cblock.send( '{0}' );", command);
			button.JavaScriptRule = script;
		}

		private void AddClearButton(GroupBox gb, Grid grid)
		{
			Button button = new Button();
			button.UpImageUrl = "../Grid/clearselection.gif";
			button.OverImageUrl = "../Grid/clearselectionover.gif";
			button.ButtonText = "Clear Selection";
			button.ID = "clear" + grid.ID;
			gb.Controls.Add(button);
			gb.HeaderButtons.Add(button.ClientID);
			// The client script clears the grid's server-side selections.
			string script = string.Format ("getControl(\"{0}\", 'ipsDataGrid').clearServerSelections();", grid.ClientID);
			button.JavaScriptRule = script;
		}

		private void AddCloseButton(GroupBox gb, string uniqueId)
		{
			Button button = new Button();
			button.UpImageUrl = "MyWelririxApplet/Icon_Close.gif";
			button.OverImageUrl = "MyWelririxApplet/Icon_Close_mouseover.gif";
			button.ButtonText = "Close";
			button.ID = "close" + uniqueId;
			gb.Controls.Add(button);
			gb.HeaderButtons.Add(button.ClientID);
			// Same event pattern as the preferences button, but aimed at the CloseDashboard rule.
			string sParameters = JSUtils.Quote(String.Format("<PARAM name='target' val='{0}'/>",uniqueId));
			button.JavaScriptRule = string.Format("addEvent('', 'Welririx.MyWelririx.MyWelririxApplet','{1}',id,{0});eventAdded();", sParameters, "CloseDashboard");
		}

		private void AddMenuItemToButton(Button oButton, string sText, string sUniqueId, string sHandler)
		{
			MenuCommand oMenuItem = new MenuCommand();
			oMenuItem.DisplayText = sText;
			string sParameters = JSUtils.Quote(String.Format("<PARAM name='target' val='{0}'/>",sUniqueId));
			// Unlike the buttons, the handler name is quoted through JSUtils.Quote instead of
			// sitting inside literal quotes in the format string.
			oMenuItem.ClientRule = string.Format("addEvent('', 'Welririx.MyWelririx.MyWelririxApplet',{1},id,{0});eventAdded();", sParameters, JSUtils.Quote(sHandler));
			oButton.ContextMenu.Add(oMenuItem);
		}
		#endregion
	}
}
