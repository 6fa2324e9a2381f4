/*
 * Checks the map query pane reached from the home page preferences dialog, the query editor it
 * opens and the component picker, asserting on replies and page dumps. Pane events go to the
 * drawer preferences applet through the Pane prefix. Editor events such as OnSaveQuery go to
 * whatever dialog is on top, and Closed is the reply text showing the editor has closed. Saved
 * rebuilds GISPreferences from the current user on each read, so asserts on it see only what Apply
 * or SavePreferences stored.
 */
using System.IO;
using Welririx.GIS;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.MyWelririx.Tests
{
	/// <summary>
	/// The GIS map queries: the map-drawer preferences pane, the query editor and the component picker,
	/// driven as the example drives them from the preferences dialog.
	/// </summary>
	public class MapQueryTests : HostTests
	{
		/// <summary>
		/// Prefix that routes an event to the map drawer preferences pane; the event name and its
		/// arguments are appended after the space.
		/// </summary>
		private const string Pane = "to Welririx.MyWelririx.EditMapDrawerPrefsApplet ";
		/// <summary>
		/// Reply text sent when the query editor closes. Asserts use its absence to show the editor
		/// stayed open after a refused save.
		/// </summary>
		private const string Closed = "Closed Welririx.MyWelririx.DorverenGISQueryApplet";

		/// <summary>
		/// Opens the home page, its preferences dialog, and the GIS node (named directly: the licence check refuses it).
		/// </summary>
		private static string OpenPane()
		{
			// Returns the joined reply of all four lines, so callers can find the SwapView that
			// loads the pane.
			return Send("open Welririx.MyWelririx.MyWelririxApplet", "OpenMyWelririxPrefs", "node PreferencesTree GISPreferences", "evt_TreeNodeSelect");
		}

		private static GISPreferences Saved
		{
			// A new object on every read, so each assert sees the stored preferences and not a
			// copy taken earlier in the test.
			get { return new GISPreferences(Host.CurrentUser.Preferences); }
		}

		/// <summary>
		/// Key 1 saved as turned off before opening shows as Off in the first row of page 1, and
		/// the checkbox starts false. Ticking it and then Apply stores ReplaceMyWelririx.
		/// </summary>
		[Fact]
		public void PaneShowsThePreferencesAlsoAfterPagingAndApplySavesTheMapBrowser()
		{
			GISPreferences prefs = Saved;
			prefs.ShowTurnedOff.Add(1);
			prefs.SavePreferences(Host.CurrentUser.Preferences, Host.CurrentUser);

			Assert.Contains("SwapView UserControlContainer1 EditMapDrawerPrefs.ascx", OpenPane());
			string page = Send("show");
			Assert.Contains("CheckBox cbMapBrowserMyWelririx = false", page);
			Assert.Contains("Grid gdMyQueries 3 rows", page);
			// Row text is the row index, then the values in column order: key, name, description,
			// type, symbol, IsSystem and display preference.
			Assert.Contains("0 (1, Open work orders, Work orders not yet completed, SQLQuery, RedFlag, 1, Off)", Send("page gdMyQueries 1", "show"));

			Send("set cbMapBrowserMyWelririx true", "evt_Apply");

			Assert.True(Saved.ReplaceMyWelririx);
		}

		/// <summary>
		/// Rows 0 and 2 selected with OnShowTurnedOn are both marked On. Row 2 then goes Off and,
		/// with OnNoShow, blank. After Apply, only key 3 is stored as turned on and nothing as
		/// turned off, and OnNoShowAll followed by Apply empties the turned-on list.
		/// </summary>
		[Fact]
		public void DisplayPreferencesMoveTheSelectedQueriesAndApplySavesThem()
		{
			OpenPane();

			Send("row gdMyQueries 0", "row gdMyQueries 2", Pane + "OnShowTurnedOn");
			string on = Send("show");
			Assert.Contains("BlueDot, 1, On)", on);
			Assert.Contains("GreenFlag, 0, On)", on);
			Send("row gdMyQueries 2", Pane + "OnShowTurnedOff");
			Assert.Contains("BlueDot, 1, Off)", Send("show"));
			Send(Pane + "OnNoShow");
			Assert.Contains("BlueDot, 1, )", Send("show"));
			Send("evt_Apply");

			// The row that went Off was cleared again by OnNoShow, so it reaches neither list.
			Assert.Equal(new[] { 3 }, Saved.ShowTurnedOn);
			Assert.Empty(Saved.ShowTurnedOff);
			OpenPane();
			Send(Pane + "OnNoShowAll", "evt_Apply");
			Assert.Empty(Saved.ShowTurnedOn);
		}

		/// <summary>
		/// Deleting the user query on row 2 also drops its key 3 from the saved turned-on list.
		/// Deleting row 0, a system query, brings the refusal message, and the dump shows an empty
		/// selection with the system row still listed.
		/// </summary>
		[Fact]
		public void DeleteDropsAUserQueryAndRefusesASystemOne()
		{
			GISPreferences prefs = Saved;
			prefs.ShowTurnedOn.Add(3);
			prefs.SavePreferences(Host.CurrentUser.Preferences, Host.CurrentUser);
			OpenPane();

			// The delete line marks a grid row, and the pane's OnQueryDelete event acts on that
			// mark.
			Send("delete gdMyQueries 2", Pane + "OnQueryDelete");
			Assert.DoesNotContain("My work orders", Send("show"));
			Assert.Empty(Saved.ShowTurnedOn);

			string refused = Send("delete gdMyQueries 0", Pane + "OnQueryDelete");
			Assert.Contains("System map queries cannot be deleted.", refused);
			Assert.Contains("Grid gdMyQueries 3 rows [MapQueryKey, Name, Description, QueryType, MapSymbol, IsSystem, DisplayPreference] selected []; 0 (2, All assets", Send("show"));
		}

		/// <summary>
		/// OnQueryAdd opens the editor under the Add title with the duplicate command hidden.
		/// Choosing AdHocReport and raising OnQueryTypeSelected disables the SQL box and makes the
		/// report box enabled and required. Editing a query opens the Update title with the name
		/// locked, and cancelling closes the editor and leaves the grid unchanged.
		/// </summary>
		[Fact]
		public void AddAndEditOpenTheEditorWhoseTypeSetsTheFields()
		{
			OpenPane();

			string add = Send(Pane + "OnQueryAdd");
			Assert.Contains("ModalWindow DorverenGISQuery.aspx \"Add Map Query\"", add);
			Assert.Contains("CmdSetActionButtonCommandsVisibility(btnAction, true, cmdIdDuplicateQuery, false)", add);
			string adHoc = Send("set ddbType AdHocReport", "OnQueryTypeSelected", "show");
			Assert.Contains("ebSQLQuery = \"\" [Required=False, Enabled=False]", adHoc);
			Assert.Contains("ebAdHocReport = \"\" [Enabled=True, Required=True]", adHoc);
			Send("OnCancel");

			Send("page gdMyQueries 1");
			// OnQueryEdit takes a map query key rather than a row index, as the theory at the end
			// also passes keys.
			Assert.Contains("ModalWindow DorverenGISQuery.aspx \"Update Map Query\"", Send(Pane + "OnQueryEdit 1"));
			Assert.Contains("ebName = \"Open work orders\" [Enabled=False]", Send("show"));
			Assert.Contains(Closed, Send("OnCancel"));
			Assert.Contains("Grid gdMyQueries 3 rows", Send("show"));
		}

		/// <summary>
		/// An empty save gives a required message on the name and keeps the editor open. With name,
		/// component and SQL set, the save closes it and adds key 5. Renaming query 3 to an
		/// existing name is refused until a unique name is given, and the update keeps key 3.
		/// </summary>
		[Fact]
		public void SaveValidatesAddsUpdatesAndReportsADuplicateName()
		{
			OpenPane();
			Send(Pane + "OnQueryAdd");

			string empty = Send("OnSaveQuery");
			Assert.Contains("ValidationMessage(ebName, required)", empty);
			Assert.DoesNotContain(Closed, empty);
			Send("set ebName \"Assets by type\"", "set ebComponent Welririx.AssetManagement.Asset", "set ebSQLQuery \"SELECT * FROM Asset\"");
			Assert.Contains(Closed, Send("OnSaveQuery"));
			// The new query is listed as row 1 with an empty description, since none was set.
			Assert.Contains("1 (5, Assets by type, , SQLQuery", Send("show"));

			Send(Pane + "OnQueryEdit 3", "set ebName \"All assets\"");
			string duplicate = Send("OnSaveQuery");
			Assert.Contains("ValidationMessage(ebName, A map query with this name already exists.)", duplicate);
			Assert.DoesNotContain(Closed, duplicate);
			Assert.Contains(Closed, Send("set ebName Mine", "set ebDescription \"\"", "OnSaveQuery"));
			Assert.Contains("(3, Mine, , SQLQuery", Send("page gdMyQueries 1", "show"));
		}

		/// <summary>
		/// OnCheckQuery runs the query text: query 1 passes with an information box, while SQL
		/// naming a missing table fails with the database error and no success box.
		/// </summary>
		[Fact]
		public void CheckRunsTheQueryAndShowsTheSuccessOrTheError()
		{
			OpenPane();

			Assert.Contains("MessageBox(Information, The query is valid.)", Send(Pane + "OnQueryEdit 1", "OnCheckQuery"));
			Send("OnCancel", Pane + "OnQueryEdit 3", "set ebSQLQuery \"SELECT * FROM Nowhere\"");
			string bad = Send("OnCheckQuery");
			Assert.Contains("Failed: Error 2001: SQLite error: no such table: Nowhere", bad);
			Assert.DoesNotContain("The query is valid.", bad);
		}

		/// <summary>
		/// The picker opens on the product family tree, and PopulateNodeChildren on a family adds
		/// its child families or its tables, some of which are left out. OnTableSelect refuses a
		/// family node; on a table it closes the picker and fills ebComponent with the table's full
		/// type name.
		/// </summary>
		[Fact]
		public void ComponentPickerListsTheGisTablesAndReturnsTheChosenOne()
		{
			OpenPane();
			Send(Pane + "OnQueryAdd");

			string opened = Send("OnSelectComponent");
			Assert.Contains("ModalWindow SelectComponent.aspx \"Select GIS Component\"", opened);
			Assert.Contains("ProdFamWelririx \"Standard Product Families\" {PF_3 \"AssetManagement\"", opened);
			Assert.Contains("CmdAddTreeNode(trProdFamily, PF_4, PF_5 \"MaterialsManagement\")", Send("node trProdFamily PF_4", "PopulateNodeChildren"));
			string family = Send("node trProdFamily PF_2", "PopulateNodeChildren");
			Assert.Contains("CmdAddTreeNode(trProdFamily, PF_2, Tbl_3 \"Work Order (WorkOrder)\")", family);
			Assert.DoesNotContain("Approval", family);
			// The picked node is still the family PF_2, so the select is refused with a message.
			Assert.Contains("MessageBox(OK, The selection is not a table. Select a table.)", Send("OnTableSelect"));

			Assert.Contains("Closed Welririx.MyWelririx.ComponentSelectionApplet", Send("node trProdFamily Tbl_3", "OnTableSelect"));
			Assert.Contains("ebComponent = \"Welririx.WorkManagement.WorkOrder\"", Send("show"));
		}

		/// <summary>
		/// Report 4 is refused because its component is not a map component, while report 2 fills
		/// ebAdHocReport. The filter popup opens for report 2, filter 1 is refused as
		/// user-dependent and filter 3 is taken. Running then opens the viewer for the chosen
		/// report.
		/// </summary>
		[Fact]
		public void AdHocReportAndFilterAreCheckedAndTheReportRuns()
		{
			OpenPane();
			Send(Pane + "OnQueryAdd", "set ddbType AdHocReport", "OnQueryTypeSelected");
			const string Report = "to Welririx.Core.Reporting.AdHocReportPopupApplet OnSelect ";
			const string Filter = "to Welririx.Core.Reporting.AdHocReportFilterPopupApplet OnSelect ";

			Assert.Contains("Welririx.Inventory.MaterialsManagement.Requisition is not a map component.", Send("OnSelectAdHocReport", Report + "4"));
			Send("OnSelectAdHocReport", Report + "2", "set cbAllowDateFiltering true");
			Assert.Contains("ebAdHocReport = \"Open work orders\"", Send("show"));
			Assert.Contains("Opened Welririx.Core.Reporting.AdHocReportFilterPopupApplet(2)", Send("OnSelectAdHocReportFilter"));
			Assert.Contains("MessageBox(Error, This filter depends on the signed-in user", Send(Filter + "1"));
			Send("OnSelectAdHocReportFilter", Filter + "3");
			Assert.Contains("ebAdHocReportFilter = \"Due in the date window\"", Send("show"));

			Assert.Contains("Report viewer (stand-in): Open work orders", Send("OnRunAdHocReport"));
		}

		/// <summary>
		/// Duplicating an edited query reopens the editor under the Add title with the same name.
		/// Saving a rename adds key 5 with the original's description and symbol, but IsSystem 0
		/// and no display preference. Editing query 3 and cancelling keeps its old name.
		/// </summary>
		[Fact]
		public void DuplicateOpensAnEditableCopyAndCancelSavesNothing()
		{
			OpenPane();
			Send(Pane + "OnQueryEdit 1");

			Assert.Contains("ModalWindow DorverenGISQuery.aspx \"Add Map Query\"", Send("OnDuplicateQuery"));
			// The newline right after the value means no flags follow, unlike the Enabled=False
			// shown when editing, so the copy's name can be changed.
			Assert.Contains("ebName = \"Open work orders\"\n", Send("show"));
			Send("set ebName \"Open work orders copy\"", "OnSaveQuery", "OnCancel");
			Assert.Contains("(5, Open work orders copy, Work orders not yet completed, SQLQuery, RedFlag, 0, )", Send("page gdMyQueries 1", "show"));

			Send(Pane + "OnQueryEdit 3", "set ebName Changed");
			Assert.Contains(Closed, Send("OnCancel"));
			Assert.DoesNotContain("Changed", Send("show"));
		}

		/// <summary>
		/// A user with only access 1810 gets no disabled-button command when adding, but editing
		/// query 3 disables the save button and locks the name.
		/// </summary>
		[Fact]
		public void WithoutAccess42700AnEditedQueryIsReadOnly()
		{
			string user = Path.GetTempFileName();
			// GetTempFileName creates an empty file, which is filled with the user XML here and
			// deleted at the end of the test.
			File.WriteAllText(user, "<user name=\"viewer\"><employee id=\"E1002\" name=\"Sam Viewer\" /><access id=\"1810\" /></user>");
			// Starting again with a path replaces the user the constructor's start gave, so the
			// pane is opened as that user.
			Host.Start(user);
			OpenPane();

			Assert.DoesNotContain("CmdSetInternalButtonDisabled", Send(Pane + "OnQueryAdd", "OnCancel"));
			Assert.Contains("CmdSetInternalButtonDisabled(btSave, true)", Send(Pane + "OnQueryEdit 3"));
			Assert.Contains("ebName = \"My work orders\" [Enabled=False]", Send("show"));
			File.Delete(user);
		}

		/// <summary>
		/// Required fields follow the type: an ad hoc query saved without a report is refused on
		/// ebAdHocReport and says nothing of ebSQLQuery. With date filtering ticked and enabled,
		/// ebDateFilter becomes required, and after DisableDateFilter the same save closes the
		/// editor.
		/// </summary>
		[Fact]
		public void RequiredFieldsFollowTheTypeAndTheDateFilter()
		{
			OpenPane();
			Send(Pane + "OnQueryAdd", "set ebName Reports", "set ddbType AdHocReport", "OnQueryTypeSelected");
			string adHoc = Send("OnSaveQuery");
			Assert.Contains("ValidationMessage(ebAdHocReport, required)", adHoc);
			Assert.DoesNotContain("ebSQLQuery", adHoc);
			Send("OnCancel", Pane + "OnQueryEdit 3", "set cbAllowDateFiltering true", "EnableDateFilter");

			Assert.Contains("ValidationMessage(ebDateFilter, required)", Send("OnSaveQuery"));
			Assert.Contains(Closed, Send("DisableDateFilter", "OnSaveQuery"));
		}

		/// <summary>
		/// Each row pairs a query key with an editor event that must do nothing for that query: no
		/// popup opens, nothing fails, and the editor stays on top.
		/// </summary>
		[Theory]
		[InlineData(4, "OnSelectComponent")]
		[InlineData(3, "OnSelectAdHocReport")]
		[InlineData(4, "OnSelectAdHocReportFilter")]
		[InlineData(3, "OnRunAdHocReport")]
		public void PopupsOfTheOtherTypeOrWithoutAReportDoNotOpen(int queryKey, string rule)
		{
			OpenPane();
			Send(Pane + "OnQueryEdit " + queryKey);

			string sent = Send(rule);

			Assert.DoesNotContain("Opened", sent);
			Assert.DoesNotContain("Failed", sent);
			Assert.Contains("On top: DorverenGISQuery.aspx", sent);
		}
	}
}
