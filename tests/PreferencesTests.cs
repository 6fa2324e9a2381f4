/*
 * Checks the preferences dialog and the single-dashboard dialog, covering tree expansion and
 * selection, ticking items and gauges, pane and grid edits, and Apply, Cancel and clearing. Tree
 * events are sent as a node line that picks the node, followed by the event, as Select and Expand
 * do, and the selected node's pane is read from the page dump. Changes sit in a session working
 * collection until Apply stores them. Most tests therefore check the effect by reopening the home
 * page or the dialog, or by reading Host.CurrentUser.Preferences.
 */
using Welririx.Core;
using Welririx.MyWelririx.Baa;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.MyWelririx.Tests
{
	/// <summary>
	/// The My Welririx preferences dialogs (MyWelririxPrefsApplet, DashboardPrefsApplet and their panes), driven as the
	/// example drives them.
	/// </summary>
	public class PreferencesTests : HostTests
	{
		private const string Home = "open Welririx.MyWelririx.MyWelririxApplet";
		/// <summary>
		/// Prefix that routes an event to the general preferences pane; the event name is appended
		/// after the space.
		/// </summary>
		private const string General = "to Welririx.MyWelririx.EditGeneralPrefsApplet ";

		/// <summary>
		/// The home page, then the dialog on top of it.
		/// </summary>
		private static string OpenDialog()
		{
			return Send(Home, "OpenMyWelririxPrefs");
		}

		/// <summary>
		/// Picks the node, then raises the tree's select event; the reply focuses the node and the
		/// pane it loads shows up in the next dump.
		/// </summary>
		private static string Select(string node)
		{
			return Send("node PreferencesTree " + node, "evt_TreeNodeSelect PreferencesTree");
		}

		/// <summary>
		/// Picks the node, then asks for its children; the reply holds one add-node command per
		/// child the user may see.
		/// </summary>
		private static string Expand(string node)
		{
			return Send("node PreferencesTree " + node, "evt_GetNodeChildren PreferencesTree");
		}

		[Fact]
		public void OpenShowsTheDialogWithOnlyTheStaticNodes()
		{
			// The dialog opens at 850x736, and its tree starts with only General and the items
			// node, the latter marked as expandable.
			Assert.Contains("ModalWindow MyWelririxPrefs.aspx \"My Welririx Preferences\" 850x736", OpenDialog());
			string page = Send("show");

			Assert.Contains("title \"My Contoso Preferences\"", page);
			Assert.Contains("Tree PreferencesTree nodes [GeneralPreferences \"General\"; MyWelririxItemPreferences \"My Welririx Items\" [+]]", page);
		}

		/// <summary>
		/// Expansion goes level by level. The items node lists families, a family lists the user's
		/// items with Copy and Delete menus, and an item lists its gauges. Items and gauges the
		/// user may not see are left out.
		/// </summary>
		[Fact]
		public void ExpandListsFamiliesItemsAndGaugesTheUserMaySee()
		{
			OpenDialog();

			string families = Expand("MyWelririxItemPreferences");
			string items = Expand("ItemFamily|Operations");
			string gauges = Expand("UserItem|backlog");

			Assert.Contains("CmdAddTreeNode(PreferencesTree, MyWelririxItemPreferences, ItemFamily|Work Management \"Work Management\")", families);
			Assert.Contains("UserItem|backlog \"Work Order Backlog\" LeaningTowardChecked menu [Copy -> OnCopyItem(); Delete -> OnDeleteItem()] [+]", items);
			Assert.Contains("UserItem|news \"City News\" LeaningTowardChecked", items);
			Assert.DoesNotContain("Fleet Costs", items);
			Assert.Contains("UserDashboardGauge|backlog|Assets|ByAsset \"Work orders by asset\" LeaningTowardChecked", gauges);
			Assert.DoesNotContain("CrewLoad", gauges);
		}

		/// <summary>
		/// Module nodes expand to their child panes; General has none, so the reply says no more
		/// nodes follow.
		/// </summary>
		[Theory]
		[InlineData("AssetPreferences", "AssetLifeHistoryPreferences \"Asset Life History\")")]
		[InlineData("WorkManagementPreferences", "WOInfoviewer \"Work Order Summary\" [+])")]
		[InlineData("WOInfoviewer", "WOInfoviewer_QuickLinks \"Quick Links\")")]
		[InlineData("InventoryPreferences", "InvApprovalsForReview \"Requisition Approvals for Review\")")]
		[InlineData("GeneralPreferences", "CmdNoMoreTreeNodes(PreferencesTree, GeneralPreferences)")]
		public void ExpandModuleNodesBehindTheLicenceCheck(string node, string added)
		{
			OpenDialog();

			Assert.Contains(added, Expand(node));
		}

		/// <summary>
		/// Each row pairs a node id with text its pane puts in the dump. An id with no pane of its
		/// own, like Unknown, falls back to the no-preferences pane.
		/// </summary>
		[Theory]
		[InlineData("UserItem|backlog", "EditBox eb_DashboardRefresh = \"60\"")]
		[InlineData("UserItem|mywork", "EditBox ebBacklogDaysAhead = \"30\"")]
		[InlineData("UserDashboardGauge|backlog|Status|OpenOrders", "ColorSelector _ebWarningColor = Yellow")]
		[InlineData("GeneralPreferences", "DropDownBox theme = \"\" [\" \", \"classic\", \"slate\", \"highcontrast\"]")]
		[InlineData("GISPreferences", "CheckBox cbMapBrowserMyWelririx = false")]
		[InlineData("AssetLifeHistoryPreferences", "1 (2, ServiceRequests, Service Requests, Expanded)")]
		[InlineData("AssetPreferences", "There are no preferences to set here.")]
		[InlineData("WOApprovalsForReview", "Grid gWorkOrderApprovals 4 rows")]
		[InlineData("InvApprovalsForReview", "Grid gInventoryApprovals 3 rows")]
		[InlineData("WOInfoviewer_Panels", "3 (3, Materials, false, 4)")]
		[InlineData("WOInfoviewer_QuickLinks", "2 (2, History, false, 3)")]
		[InlineData("Unknown", "There are no preferences to set here.")]
		public void SelectShowsThePaneOfTheNode(string node, string shown)
		{
			OpenDialog();

			Assert.Contains("CmdTreeSetFocusNode(PreferencesTree, " + node + ")", Select(node));
			Assert.Contains(shown, Send("show"));
		}

		/// <summary>
		/// Each evt_UpdateSample takes the ticks made since the previous one. Ticking the global
		/// City News node replaces it with a new ticked user item, while the unticked user copy of
		/// news is gone from the home page after Apply. Expanding backlog shows the gauge just
		/// ticked as checked and Overdue as unchecked.
		/// </summary>
		[Fact]
		public void TickingShowsHidesAndBringsToTheFront()
		{
			OpenDialog();
			Send("uncheck PreferencesTree UserItem|mywork", "evt_UpdateSample PreferencesTree");
			Send("check PreferencesTree UserItem|mywork", "uncheck PreferencesTree UserItem|backlog", "evt_UpdateSample PreferencesTree");
			string realized = Send("check PreferencesTree Item|Operations|CityNews", "uncheck PreferencesTree UserItem|news", "evt_UpdateSample PreferencesTree");
			Send("check PreferencesTree UserDashboardGauge|backlog|Assets|ByAsset", "evt_UpdateSample PreferencesTree");
			string gauges = Expand("UserItem|backlog");
			// Apply stores the working ticks, and the home page is opened again to read their
			// effect.
			Send("evt_Apply", Home);
			string home = Send("show");

			Assert.Contains("CmdTreeReplaceNode(PreferencesTree, Item|Operations|CityNews, UserItem|", realized);
			Assert.Contains("\"City News\" LeaningTowardChecked", realized);
			Assert.Contains("Overdue \"Overdue work orders\" LeaningTowardUnchecked", gauges);
			Assert.Contains("ByAsset \"Work orders by asset\" LeaningTowardChecked", gauges);
			Assert.DoesNotContain("welririxItemnews", home);
			Assert.True(home.IndexOf("welririxItembacklog") < home.IndexOf("welririxItemmywork"));
		}

		/// <summary>
		/// A dashboard closed from the home page shows unticked in the dialog. Ticking it with
		/// Apply brings it back to the home page, and unticking it with Apply removes it again.
		/// </summary>
		[Fact]
		public void UntickingADashboardHidesItAndTickingBringsItBack()
		{
			Send(Home, "CloseDashboard backlog", "OpenMyWelririxPrefs");
			Expand("MyWelririxItemPreferences");
			Assert.Contains("UserItem|backlog \"Work Order Backlog\" LeaningTowardUnchecked", Expand("ItemFamily|Operations"));
			Send("check PreferencesTree UserItem|backlog", "evt_Apply", Home);
			Assert.Contains("welririxItembacklog", Send("show"));

			Send("OpenMyWelririxPrefs");
			Expand("MyWelririxItemPreferences");
			Expand("ItemFamily|Operations");
			Send("uncheck PreferencesTree UserItem|backlog", "evt_Apply", Home);
			Assert.DoesNotContain("welririxItembacklog", Send("show"));
		}

		/// <summary>
		/// Edits in three panes, the header and theme in General, a gauge maximum and an item's
		/// title and refresh, are all stored by one Apply, so each pane keeps its values when
		/// another node is selected. The closing reply names the edited item.
		/// </summary>
		[Fact]
		public void ApplySavesThePanesAndCloses()
		{
			OpenDialog();
			Select("GeneralPreferences");
			// ChangeTheme takes the name of the dropdown whose value was just set.
			Send(General + "HideHeader", "set theme slate", General + "ChangeTheme theme");
			Select("UserDashboardGauge|backlog|Status|OpenOrders");
			Send("set _ebMaxValue 250");
			Select("UserItem|backlog");
			Send("set eb_DashboardTitle \"Backlog Now\"", "set eb_DashboardRefresh 30");

			Assert.Contains("Closed Welririx.MyWelririx.MyWelririxPrefsApplet(backlog)", Send("evt_Apply"));
			Send(Home);
			Assert.Contains("Dashboard dbbacklog \"Backlog Now\" refresh 30", Send("show"));
			Assert.True(Host.CurrentUser.Preferences.HeaderHidden);
			Assert.Equal("slate", Host.CurrentUser.Preferences.Theme);
			Send("OpenMyWelririxPrefs");
			Select("UserDashboardGauge|backlog|Status|OpenOrders");
			Assert.Contains("EditBox _ebMaxValue = \"250\"", Send("show"));
		}

		/// <summary>
		/// Cancel closes the dialog and drops the pane edits: the title and refresh stay as at
		/// start and the header is not hidden.
		/// </summary>
		[Fact]
		public void CancelClosesAndSavesNothing()
		{
			OpenDialog();
			Select("GeneralPreferences");
			Send(General + "HideHeader");
			Select("UserItem|backlog");
			Send("set eb_DashboardTitle Changed");

			Assert.Contains("Closed Welririx.MyWelririx.MyWelririxPrefsApplet", Send("evt_Cancel"));
			Send(Home);
			Assert.Contains("Dashboard dbbacklog \"Work Order Backlog\" refresh 60", Send("show"));
			Assert.False(Host.CurrentUser.Preferences.HeaderHidden);
		}

		/// <summary>
		/// Copying the user news item adds a ticked Copy of City News whose working entry has no
		/// position set yet. Deleting that copy resets the nodes around it and leaves the original
		/// news item.
		/// </summary>
		[Fact]
		public void CopyAddsAnUnplacedCopyAndDeleteRemovesIt()
		{
			OpenDialog();
			Expand("ItemFamily|Operations");

			string copied = Send("node PreferencesTree UserItem|news", "OnCopyItem PreferencesTree");
			// The copy's node id is cut from the reply between the last UserItem| and the quoted
			// Copy of title, because the new id is only known from the reply.
			string copyId = copied.Substring(copied.LastIndexOf("UserItem|"), copied.LastIndexOf(" \"Copy of") - copied.LastIndexOf("UserItem|"));
			// The session working collection is keyed by the item id without the UserItem| prefix.
			MyWelririxItemUserConfigCollection working = (MyWelririxItemUserConfigCollection)Host.Session[SessionConstants.TempUserDashboardConfigs];
			Assert.False(working[copyId.Substring("UserItem|".Length)].PositionSet);
			string deleted = Send("node PreferencesTree " + copyId, "OnDeleteItem PreferencesTree");

			Assert.Contains("CmdResetNodeAndSiblings(PreferencesTree, UserItem|news)", copied);
			Assert.Contains("\"Copy of City News\" LeaningTowardChecked", copied);
			Assert.Contains("CmdResetNodeAndSiblings(PreferencesTree, " + copyId + ")", deleted);
			Assert.Contains("UserItem|news \"City News\"", deleted);
			Assert.DoesNotContain("Copy of City News", deleted);
		}

		/// <summary>
		/// ClearPreferences deletes what Apply stored, here the collapsed menu. It swaps in the
		/// no-preferences pane and turns the user's items back into unticked global item nodes.
		/// </summary>
		[Fact]
		public void ClearPreferencesDeletesEverythingSaved()
		{
			OpenDialog();
			Select("GeneralPreferences");
			Send(General + "HideMenu", "evt_Apply", "OpenMyWelririxPrefs");

			string cleared = Send("ClearPreferences");

			Assert.Contains("MessageBox(OK, Your preferences have been deleted.)", cleared);
			Assert.Contains("SwapView UserControlContainer1 NoPrefs.ascx", cleared);
			Assert.False(Host.CurrentUser.Preferences.MenuCollapse);
			Assert.Contains("Item|Operations|WorkOrderBacklog \"Work Order Backlog\" LeaningTowardUnchecked", Expand("ItemFamily|Operations"));
		}

		/// <summary>
		/// Grid edits are taken at different times. The asset life history grid writes straight
		/// into the user's preferences, which AssetLHPreferenceConfig.Load reads back. The work
		/// order panel and quick link grids keep their edits when another node is selected, and
		/// evt_UpdateSample copies an item's title into the session working collection.
		/// </summary>
		[Fact]
		public void GridEditsOfThePanesAreTaken()
		{
			OpenDialog();
			Select("AssetLifeHistoryPreferences");
			Send("edit AssetLifeHistoryPrefGrid 1 gcDisplay Hidden", "OnUpdateAssetLHPrefGrid AssetLifeHistoryPrefGrid");
			// The stored value joins the key, the id and the display choice with semicolons: 2,
			// ServiceRequests and Hidden.
			Assert.Equal("2;ServiceRequests;Hidden", Host.CurrentUser.Preferences.Get("AssetLifeHistory.ServiceRequests"));
			AssetLHPreferenceConfig history = new AssetLHPreferenceConfig();
			history.Load();
			Assert.Equal("Hidden", history.Items.Find(i => i.ID == "ServiceRequests").Selected);

			Select("WOInfoviewer_Panels");
			Send("edit gdWOPanel 3 gcDisplay true", "OnUpdateWOSummaryPanel gdWOPanel");
			Select("WOInfoviewer_QuickLinks");
			Send("edit gdWOQuickLink 0 gcSortOrder 7", "OnUpdateWOSummaryQuickLink gdWOQuickLink");
			Assert.Contains("0 (0, Asset, true, 7)", Send("show"));
			Select("WOInfoviewer_Panels");
			Assert.Contains("3 (3, Materials, true, 4)", Send("show"));

			Select("UserItem|backlog");
			Send("set eb_DashboardTitle Sampled", "evt_UpdateSample PreferencesTree");
			MyWelririxItemUserConfigCollection working = (MyWelririxItemUserConfigCollection)Host.Session[SessionConstants.TempUserDashboardConfigs];
			Assert.Equal("Sampled", working["backlog"].Title);
		}

		/// <summary>
		/// Setting the key of row 11 to 2 moves Usage Area History to position 2, and it stays
		/// there after Apply and reopening.
		/// </summary>
		[Fact]
		public void ANewOrderOfTheAssetLifeHistoryOutlivesApply()
		{
			OpenDialog();
			Select("AssetLifeHistoryPreferences");
			Send("edit AssetLifeHistoryPrefGrid 11 gcKey 2", "OnUpdateAssetLHPrefGrid AssetLifeHistoryPrefGrid", "evt_Apply", "OpenMyWelririxPrefs");

			Select("AssetLifeHistoryPreferences");

			Assert.Contains("2 (2, UsageAreaHistory, Usage Area History, Expanded)", Send("show"));
		}

		/// <summary>
		/// OpenPreferences with an item id opens the dashboard dialog on that item and lists all
		/// its gauges, ticked or not. Unticking a gauge and applying is kept for the next open.
		/// </summary>
		[Fact]
		public void DashboardPreferencesEditOneDashboard()
		{
			Send(Home);

			Assert.Contains("CmdTreeSelectNode(PreferencesTree, UserItem|backlog)", Send("OpenPreferences backlog"));
			Assert.Contains("UserDashboardGauge|backlog|Status|OpenOrders \"OpenOrders\" LeaningTowardChecked", Send("show"));
			Assert.Contains("CrewLoad \"CrewLoad\" LeaningTowardUnchecked", Send("show"));
			Send("uncheck PreferencesTree UserDashboardGauge|backlog|Status|OpenOrders", "evt_Apply");
			Send("OpenPreferences backlog");
			Assert.Contains("OpenOrders \"OpenOrders\" LeaningTowardUnchecked", Send("show"));
		}

		[Fact]
		public void SampleDashboardShowsTheVisiblePanels()
		{
			OpenDialog();

			// The sample applet renders the backlog item into the Sample container, listing only
			// its visible panels and gauges, with refresh 0 and width 600px.
			Assert.Contains("SwapView Sample SampleDashboard.ascx", Send("to Welririx.MyWelririx.SampleDashboardApplet InitView backlog"));
			Assert.Contains("GroupBox welririxItembacklog \"Work Order Backlog\"", Send("show"));
			Assert.Contains("refresh 0 panels: Status (OpenOrders, Overdue); Assets (ByAsset) width 600px", Send("show"));
		}

		/// <summary>
		/// An empty title makes Apply fail with a required message and a validation error, and the
		/// dialog stays on top.
		/// </summary>
		[Fact]
		public void ApplyWithAnEmptyTitleKeepsTheDialogOpen()
		{
			OpenDialog();
			Select("UserItem|backlog");

			string sent = Send("set eb_DashboardTitle \"\"", "evt_Apply");

			Assert.Contains("ValidationMessage(eb_DashboardTitle, required)", sent);
			Assert.Contains("Failed: Error 2: Validation failed", sent);
			Assert.Contains("On top: MyWelririxPrefs.aspx", sent);
		}

		/// <summary>
		/// Deleting is refused both for the user's only copy of an item and, after clearing, for a
		/// global item node, and no node reset is sent.
		/// </summary>
		[Theory]
		[InlineData(false, "UserItem|backlog")]
		[InlineData(true, "Item|Operations|WorkOrderBacklog")]
		public void DeletingTheOnlyCopyOrAGlobalItemIsRefused(bool clearFirst, string node)
		{
			OpenDialog();
			if (clearFirst)
			{
				Send("ClearPreferences");
			}

			string sent = Send("node PreferencesTree " + node, "OnDeleteItem PreferencesTree");

			Assert.Contains("MessageBox(OK, This item cannot be deleted: it is the only copy of its configured item.)", sent);
			Assert.DoesNotContain("CmdResetNodeAndSiblings", sent);
		}

		/// <summary>
		/// Rows 0 and 2 picked in an approval grid are stored by Apply even though another node was
		/// selected first, and the grid shows selected [1, 3] on reopening.
		/// </summary>
		[Theory]
		[InlineData("WOApprovalsForReview", "gWorkOrderApprovals")]
		[InlineData("InvApprovalsForReview", "gInventoryApprovals")]
		public void ApprovalSelectionsAreSavedAndShownAgain(string node, string grid)
		{
			OpenDialog();
			Select(node);
			Send("row " + grid + " 0", "row " + grid + " 2");
			Select("GeneralPreferences");
			Send("evt_Apply", "OpenMyWelririxPrefs");

			Select(node);

			Assert.Contains("Grid " + grid + " ", Send("show"));
			Assert.Contains("selected [1, 3]", Send("show"));
		}

		/// <summary>
		/// Values typed into the to-do list's own pane survive selecting another node without an
		/// error. Apply then reloads the list with refresh 45, and a days-ahead value of 3 leaves
		/// two rows on the home page.
		/// </summary>
		[Fact]
		public void LeavingACustomPreferencePaneKeepsItsValuesForApply()
		{
			OpenDialog();
			Select("UserItem|mywork");
			Send("set eb_DashboardRefresh 45", "set ebBacklogDaysAhead 3");

			Assert.DoesNotContain("Failed", Select("GeneralPreferences"));
			Assert.Contains("CmdReloadToDoList(mywork, My Work Orders, 45, true)", Send("evt_Apply"));
			Send(Home);
			Assert.Contains("Grid gridmywork 2 rows", Send("show"));
		}
	}
}
