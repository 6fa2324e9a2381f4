/*
 * Drives an editor for map drawer preferences: a checkbox and a grid of map queries, each shown
 * with a display preference taken from the GISPreferences object held in `_pref`. InitView
 * supplies that object and swaps in the user control, and the state overrides carry `_pref` across
 * postbacks under a single key. The turn-on, turn-off and no-show handlers move selected query
 * keys between the ShowTurnedOn and ShowTurnedOff lists and reload the grid. LoadMyQueriesGrid
 * fetches the queries, adds and fills a DisplayPreference column, and hooks paging so later pages
 * are filled too. Only deletion saves the preferences back to the current user.
 */
using System;
using System.Data;

using Welririx.Core;
using Welririx.Core.Data.Paging;
using Welririx.GIS;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.MyWelririx
{
	public class EditMapDrawerPrefsApplet : Welririx.UI.Web.ContainedVisualApplet
	{
		/// <summary>
		/// State key shared by SaveStateSettings, RetrieveStateSettings and CleanUpStateSettings;
		/// all three must use the same key.
		/// </summary>
		private const string							GISPreferencesState					= "GISPreferences";

		/// <summary>
		/// Set by InitView and restored from state on postback; every handler dereferences it
		/// without a null check.
		/// </summary>
		private GISPreferences						_pref;

		protected override string PageUrl
		{
			get
			{
				return PagePath + @"/EditMapDrawerPrefs.ascx";
			}
		}

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result = base.SetDefaultValues();
			// Registered under the ID "MapQueries", which LoadMyQueriesGrid uses to fetch it back.
			CompList.Add(NewComponent<IMapQueryCollection>(), "MapQueries");

			return result;
		}

		/// <summary>
		/// Must be called before the view loads, because InitialLoad reads
		/// `_pref.ReplaceMyWelririx`.
		/// </summary>
		public Result InitView(GISPreferences preference)
		{
			_pref = preference;
			return SwapView(MyWelririxPage.UserControlContainer, PageUrl);
		}

		/// <summary>
		/// Used by the Applet architecture to save state information
		/// for the page. Generally called on page postback.
		/// </summary>
		protected override void SaveStateSettings()
		{
			this.SaveStateValue(GISPreferencesState, _pref);
			base.SaveStateSettings();
		}

		/// <summary>
		/// Used by the Applet architecture to retrieve state information
		/// for the page. Generally called on page postback.
		/// </summary>
		/// <returns>Result - success or more information returned.</returns>
		protected override Result RetrieveStateSettings()
		{
			_pref = (GISPreferences)GetStateValue(GISPreferencesState);

			return base.RetrieveStateSettings();
		}

		/// <summary>
		/// Used by the Applet architecture to clean up state information
		/// for the page. Generally called on page postback.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			this.ClearStateValue(GISPreferencesState);
			base.CleanUpStateSettings();
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			CheckBox checkBox = FindControl<CheckBox>("cbMapBrowserMyWelririx");
			if (checkBox != null)
			{
				checkBox.Value = _pref.ReplaceMyWelririx;
			}

			result += LoadMyQueriesGrid();
			result += base.InitialLoad();

			return result;
		}

		public Result OnQueryAdd()
		{
			Result result = Result.Success;
			// ReloadMyQueriesGrid is handed to the child applet as its callback delegate.
			result += this.CallChildApplet("Welririx.MyWelririx.DorverenGISQueryApplet", new EventDelegate(ReloadMyQueriesGrid));
			return result;
		}

		public Result OnQueryEdit(int queryKey)
		{
			Result result = Result.Success;
			// Same child applet and callback as OnQueryAdd, with the key of the query to edit
			// passed on.
			result += this.CallChildApplet("Welririx.MyWelririx.DorverenGISQueryApplet", new EventDelegate(ReloadMyQueriesGrid), queryKey);
			return result;
		}

		public Result OnQueryDelete()
		{
			Result result = Result.Success;

			GridState gridState = GetControlValueContaining<GridState>("gdMyQueries");
			// Only the first deleted key is acted on.
			if (gridState != null && gridState.DeletedKeys.Count > 0)
			{
				int mapQueryKey = Converter.CastToInt(gridState.DeletedKeys[0]);
				IMapQuery query = NewComponent<IMapQuery>();
				query.MapQueryKey = mapQueryKey;
				result += query.LoadByKey();
				// Continues only when the load succeeded and actually found the query row.
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					// System queries are refused with a business-rule error, and the grid is
					// refreshed so the row reappears.
					if (!query.IsSystem)
					{
						result += query.Delete();
						// The deleted key is removed from both lists, and the preferences are then
						// saved to the current user. The other handlers change `_pref` only in
						// memory.
						if (_pref.ShowTurnedOff.Contains(mapQueryKey))
						{
							_pref.ShowTurnedOff.Remove(mapQueryKey);
						}
						if (_pref.ShowTurnedOn.Contains(mapQueryKey))
						{
							_pref.ShowTurnedOn.Remove(mapQueryKey);
						}
						_pref.SavePreferences(CurrentUser.Preferences, CurrentUser);
						result += LoadMyQueriesGrid();
					}
					else
					{
						string message = "";
						result += ServerApplication.Strings.LoadLocalString(ref message, this, "CannotDeleteDorverenQuery");
						result += new Result(this, Result.ERROR_BUS_RULE, ResultSeverity.EXCEPTION, message);
						result += gridState.Refresh();
					}
				}
			}

			return result;
		}

		public Result OnShowTurnedOn()
		{
			Result result = Result.Success;

			GridState gdMyQueries = (GridState)GetControlValueContaining("gdMyQueries");
			if (gdMyQueries != null)
			{
				foreach (GridState.GridRow row in gdMyQueries.SelectedRows)
				{
					// The key is moved out of ShowTurnedOff and added to ShowTurnedOn only if
					// absent, so a key sits in at most one list, once. Example: key 7 in
					// ShowTurnedOff ends up only in ShowTurnedOn.
					if (_pref.ShowTurnedOff.Contains((int)row.Cells["MapQueryKey"].Value))
					{
						_pref.ShowTurnedOff.Remove((int)row.Cells["MapQueryKey"].Value);
					}
					if (!_pref.ShowTurnedOn.Contains((int)row.Cells["MapQueryKey"].Value))
					{
						_pref.ShowTurnedOn.Add((int)row.Cells["MapQueryKey"].Value);
					}
				}
				result += LoadMyQueriesGrid();
			}

			return result;
		}

		public Result OnShowTurnedOff()
		{
			Result result = Result.Success;

			GridState gdMyQueries = (GridState)GetControlValueContaining("gdMyQueries");
			if (gdMyQueries != null)
			{
				foreach (GridState.GridRow row in gdMyQueries.SelectedRows)
				{
					// Mirror of OnShowTurnedOn: the key leaves ShowTurnedOn and is added once to
					// ShowTurnedOff.
					if (_pref.ShowTurnedOn.Contains((int)row.Cells["MapQueryKey"].Value))
					{
						_pref.ShowTurnedOn.Remove((int)row.Cells["MapQueryKey"].Value);
					}
					if (!_pref.ShowTurnedOff.Contains((int)row.Cells["MapQueryKey"].Value))
					{
						_pref.ShowTurnedOff.Add((int)row.Cells["MapQueryKey"].Value);
					}
				}
				result += LoadMyQueriesGrid();
			}

			return result;
		}

		public Result OnNoShow()
		{
			Result result = Result.Success;

			GridState gdMyQueries = (GridState)GetControlValueContaining("gdMyQueries");
			if (gdMyQueries != null)
			{
				foreach (GridState.GridRow row in gdMyQueries.SelectedRows)
				{
					// Removing the key from both lists leaves its display preference to whatever
					// GetDisplayPreference returns for an unlisted key.
					if (_pref.ShowTurnedOff.Contains((int)row.Cells["MapQueryKey"].Value))
					{
						_pref.ShowTurnedOff.Remove((int)row.Cells["MapQueryKey"].Value);
					}
					if (_pref.ShowTurnedOn.Contains((int)row.Cells["MapQueryKey"].Value))
					{
						_pref.ShowTurnedOn.Remove((int)row.Cells["MapQueryKey"].Value);
					}
				}
				result += LoadMyQueriesGrid();
			}

			return result;
		}

		public Result OnNoShowAll()
		{
			Result result = Result.Success;

			GridState gdMyQueries = (GridState)GetControlValueContaining("gdMyQueries");
			if (gdMyQueries != null)
			{
				// Clears the preferences of every query, not just the selected rows; this happens
				// only when the grid state is present.
				_pref.ShowTurnedOff.Clear();
				_pref.ShowTurnedOn.Clear();
				result += LoadMyQueriesGrid();
			}

			return result;
		}

		private Result LoadMyQueriesGrid()
		{
			Result result = Result.Success;
			DataTablePager dataTablePager = null;

			IMapQueryCollection queries = (IMapQueryCollection)CompList.GetByID("MapQueries");
			// GetQueries creates the pager through the ref argument.
			result += queries.GetQueries(ref dataTablePager);
			// Each reload attaches OnAfterPage to the new pager, so rows of later pages also get
			// their DisplayPreference filled.
			dataTablePager.AfterPage += new EventHandler<Core.Data.Paging.PagerEventArgs>(OnAfterPage);
			// The column is added after the fetch and filled row by row from `_pref`.
			dataTablePager.Columns.Add("DisplayPreference", typeof(string));
			UpdateQueriesWithDisplayPref(dataTablePager);

			// A Grid control is filled when one is found; otherwise the posted GridState is
			// filled, its pager marked clean, and the grid refreshed.
			Grid grdMyQueries = FindControl("gdMyQueries") as Grid;
			if (grdMyQueries != null)
			{
				result += grdMyQueries.AddData(dataTablePager);
			}
			else
			{
				GridState gridState = GetControlValueContaining<GridState>("gdMyQueries");
				if (gridState != null)
				{
					gridState.AddData(dataTablePager);
					gridState.DataTablePager.SetClean();
					result += gridState.Refresh();
				}
			}

			return result;
		}

		/// <summary>
		/// The arguments are ignored; the params signature lets it serve as the EventDelegate
		/// callback.
		/// </summary>
		public Result ReloadMyQueriesGrid(params object[] info)
		{
			Result result = Result.Success;

			result += LoadMyQueriesGrid();

			return result;
		}

		private void UpdateQueriesWithDisplayPref(Core.Data.Paging.DataTablePager dataTablePager)
		{
			for (int pos = 0; pos < dataTablePager.Rows.Count; pos++)
			{
				DataRow row = dataTablePager.Rows[pos];
				int mapQueryKey = Converter.CastToInt(row["MapQueryKey"]);
				row["DisplayPreference"] = _pref.GetDisplayPreference(mapQueryKey);
			}

			// Commits the written DisplayPreference values so they are not left as pending row
			// changes.
			dataTablePager.AcceptChanges();
		}

		private void OnAfterPage(object sender, Core.Data.Paging.PagerEventArgs e)
		{
			// The `as` cast yields null when the pager is not a DataTablePager.
			Core.Data.Paging.DataTablePager dataTablePager = e.Pager as Core.Data.Paging.DataTablePager;
			UpdateQueriesWithDisplayPref(dataTablePager);
		}
	}
}
