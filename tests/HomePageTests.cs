/*
 * Checks the home page applet by sending text event lines through Send and asserting on the joined
 * replies. A "show" line returns a dump of the current page. Because the base constructor restarts
 * the host for every test, each test begins with the same user and saved preferences. State built
 * by one Send call carries only to later Send calls in the same test, such as the opened page,
 * changed preferences or session flags.
 */
using System.Web.UI.WebControls;
using Welririx.GIS;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.MyWelririx.Tests
{
	/// <summary>
	/// The My Welririx home page (MyWelririxApplet), driven as the example drives it.
	/// </summary>
	public class HomePageTests : HostTests
	{
		/// <summary>
		/// Command line that opens the home page applet. Most tests send it first, and some send it
		/// again to see what the next open shows after an earlier change was stored.
		/// </summary>
		private const string Open = "open Welririx.MyWelririx.MyWelririxApplet";

		/// <summary>
		/// Expects the open reply to switch to the home page view and add the drag hook for the
		/// news item. The page dump should hold the dashboard with its refresh and panels, a
		/// four-row to-do grid and two iframes, and should leave out Capital Projects.
		/// </summary>
		[Fact]
		public void OpenShowsTheVisibleItemsOfTheUser()
		{
			string sent = Send(Open);
			// The open reply holds the commands sent to the browser, while "show" returns the
			// page's controls, so each assert below reads the text that fits what it checks.
			string page = Send("show");

			Assert.Contains("View MyWelririxPage.aspx", sent);
			Assert.Contains("title \"My Welririx\"", page);
			Assert.Contains("Dashboard dbbacklog \"Work Order Backlog\" refresh 60 panels: Status (OpenOrders, Overdue); Assets (ByAsset) width", page);
			Assert.Contains("Button actionmywork", page);
			Assert.Contains("Grid gridmywork 4 rows", page);
			Assert.Contains("<IFRAME class='DashboardIFrame' src='http://www.example.com/news'", page);
			Assert.Contains("<IFRAME class='DashboardIFrame' src='/Welririx/docs/procedures.html'", page);
			Assert.Contains("makeElementDraggable (getControl('welririxItemnews')", sent);
			Assert.DoesNotContain("Capital Projects", page);
		}

		/// <summary>
		/// With ReplaceMyWelririx saved before opening, the open goes to the map browser instead,
		/// so the reply names the browser applet and never the home page view.
		/// </summary>
		[Fact]
		public void OpenGoesToTheMapBrowserWhenTheUserPrefersIt()
		{
			// Built from the stored preferences, changed, then saved back with the user, so the
			// applet opened next reads the new flag.
			GISPreferences prefs = new GISPreferences(Host.CurrentUser.Preferences);
			prefs.ReplaceMyWelririx = true;
			prefs.SavePreferences(Host.CurrentUser.Preferences, Host.CurrentUser);

			string sent = Send(Open);

			Assert.Contains("Opened Welririx.GIS.BrowserApplet(True)", sent);
			Assert.DoesNotContain("MyWelririxPage.aspx", sent);
		}

		/// <summary>
		/// The first open, with the session as the host starts it, expects the hide-sign-out
		/// command; after LoggedInUsingSSO is set to false, a second open no longer sends it.
		/// </summary>
		[Fact]
		public void SignInThroughSsoHidesTheSignOutButton()
		{
			Assert.Contains("CmdHideSignOutButton()", Send(Open));

			Host.Session["LoggedInUsingSSO"] = false;
			Assert.DoesNotContain("CmdHideSignOutButton()", Send(Open));
		}

		/// <summary>
		/// Of the launch requests, the denied family item returns no home page view and the allowed
		/// one does. The third shows up only as an extra iframe in the dump, and items added this
		/// way appear as a Dashboard whose id starts with dbitem.
		/// </summary>
		[Fact]
		public void LaunchDashboardAddsTheItemOnlyWhereTheUserHasAccess()
		{
			Send(Open);

			// The argument is a family and an item name joined by a bar; the trailing x is a
			// further argument the asserts do not depend on.
			string denied = Send("LaunchDashboard \"Work Management|Capital Projects\" x");
			string added = Send("LaunchDashboard \"Operations|Work Order Backlog\" x");
			Send("LaunchDashboard \"Operations|Safety Standards\" x");

			Assert.DoesNotContain("View MyWelririxPage.aspx", denied);
			Assert.Contains("View MyWelririxPage.aspx", added);
			Assert.Contains("Dashboard dbitem", Send("show"));
			Assert.Contains("<IFRAME class='DashboardIFrame' src='https://www.example.com/standards'", Send("show"));
		}

		/// <summary>
		/// Closing the dashboard and the to-do list each returns its own remove command. A later
		/// open shows neither, so the close is stored and not only hidden in the browser.
		/// </summary>
		[Fact]
		public void CloseDashboardRemovesTheItemForGood()
		{
			Send(Open);

			Assert.Contains("CmdRemoveDashboard(backlog)", Send("CloseDashboard backlog"));
			Assert.Contains("CmdRemoveToDoList(mywork)", Send("CloseDashboard mywork"));
			Send(Open);
			string page = Send("show");
			Assert.DoesNotContain("dbbacklog", page);
			Assert.DoesNotContain("gridmywork", page);
		}

		/// <summary>
		/// ChangeLayout passes left, top, a third value, width and height as decimals. After
		/// reopening, left 12.5 and top 30.2 come back as 12px and 30px, while width 333.3 becomes
		/// 330 and height 288.9 becomes 280, each ending on the lower multiple of ten.
		/// </summary>
		[Fact]
		public void ChangeLayoutIsKeptForTheNextOpen()
		{
			Send(Open, "ChangeLayout welririxItembacklog 12.5 30.2 4 333.3 288.9", Open);

			// Host.CurrentPage is the page built by the second open, so the sizes are read from
			// the reopened page.
			WebControl box = (WebControl)Host.CurrentPage.FindControl("welririxItembacklog");
			Assert.Equal("12px", box.Style["LEFT"]);
			Assert.Equal("30px", box.Style["TOP"]);
			Assert.Equal(330, box.Width.Value);
			Assert.Equal(280, box.Height.Value);
		}

		/// <summary>
		/// The desktop reply asks the browser to add a copy whose id starts with item, and the next
		/// open shows no extra dbitem dashboard, so the copy does not join the home page.
		/// </summary>
		[Fact]
		public void AddToDesktopSendsACloneThatIsNotAHomePageItem()
		{
			Send(Open);

			Assert.Contains("addToDesktop('item", Send("AddToDesktop backlog"));
			Send(Open);
			Assert.DoesNotContain("Dashboard dbitem", Send("show"));
		}

		/// <summary>
		/// Opening an item's preferences shows the dashboard dialog with that item's node selected.
		/// Cancelling sends reload commands for the dashboard, with its title, refresh and a true
		/// flag, and for the to-do list, and puts the home page back on top.
		/// </summary>
		[Fact]
		public void PreferencesOfAnItemOpenAndTheirCloseReloadsTheItems()
		{
			Send(Open);

			string opened = Send("OpenPreferences backlog");
			string closed = Send("evt_Cancel");

			Assert.Contains("ModalWindow DashboardPrefs.aspx", opened);
			Assert.Contains("CmdTreeSelectNode(PreferencesTree, UserItem|backlog)", opened);
			Assert.Contains("CmdReloadDashboard(backlog, Work Order Backlog, 60, true)", closed);
			Assert.Contains("CmdReloadToDoList(mywork", closed);
			Assert.Contains("On top: MyWelririxPage.aspx", closed);
		}

		[Fact]
		public void MyWelririxPreferencesOpenAndTheirCloseCallsBack()
		{
			Send(Open);

			Assert.Contains("ModalWindow MyWelririxPrefs.aspx", Send("OpenMyWelririxPrefs"));
			Assert.Contains("CmdReloadDashboard(backlog", Send("evt_Cancel"));
		}

		/// <summary>
		/// With row 1 selected, the infoviewer reply names its work order; after the complete
		/// action on the selection and a refresh, the grid shows three rows where the open showed
		/// four.
		/// </summary>
		[Fact]
		public void ToDoListRefreshesZoomsAndRunsItsActions()
		{
			Send(Open);

			Send("row gridmywork 1");
			Assert.Contains("WO-1001", Send("OnToDoListOpenInfoviewers gridmywork"));
			// The argument joins an applet type, the action name and the list id mywork with
			// dollar signs.
			Send("OnToDoListAction \"Welririx.WorkManagement.WorkOrderToDoListApplet$CompleteSelected$$mywork\"");
			Send("RefreshToDoList gridmywork");
			Assert.Contains("Grid gridmywork 3 rows", Send("show"));
		}

		/// <summary>
		/// A drill-down takes the dashboard id, panel, gauge and a number. Status OpenOrders builds
		/// a report request carrying panel, gauge and user values, Assets ByAsset opens the main
		/// map with a work-order drawer over one row, and Crews CrewLoad fails because no map
		/// drawer moniker is set for it.
		/// </summary>
		[Fact]
		public void GaugeDrillDownRequestsTheReportOrTheMap()
		{
			Send(Open);

			Assert.Contains("Report(2, PanelName=Status, GaugeName=OpenOrders, Status=Open, UserId=jsmith, ItemKey=1, EmpId=E1001)",
				Send("RequestReport backlog Status OpenOrders 1"));
			string map = Send("RequestReport backlog Assets ByAsset 2");
			Assert.Contains("Opened Welririx.GIS.MainMapApplet(System.Data.DataSet, Welririx.GIS.WorkOrderMapDrawer)", map);
			Assert.Contains("drawing 1 rows", map);
			// The map applet is on top after the drill-down, so its close is sent to it by type
			// name.
			Assert.Contains("Closed Welririx.GIS.MainMapApplet", Send("to Welririx.GIS.MainMapApplet OnClose"));
			Assert.Contains("Failed: Error 3: Map Drawer Moniker not specified", Send("RequestReport backlog Crews CrewLoad 2"));
		}

		[Fact]
		public void LogOffEndsTheSession()
		{
			Send(Open);

			// LogOff takes two arguments that nothing here depends on; afterwards the dump reports
			// no page at all.
			Assert.Contains("LogOff: the session has ended", Send("LogOff x y"));
			Assert.StartsWith("Page (none)", Send("show"));
		}

		/// <summary>
		/// Open sends the module settings command, and RefreshMyWelririxItems answers with the home
		/// page view again.
		/// </summary>
		[Fact]
		public void SavedControlPreferencesSendTheModuleSettingsCommand()
		{
			Assert.Contains("CmdAddModuleSettingsCommands()", Send(Open));
			Assert.Contains("View MyWelririxPage.aspx", Send("RefreshMyWelririxItems"));
		}
	}
}
