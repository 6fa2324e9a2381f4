// Stand-in for the Welririx host: the work management product's to-do list of work orders.
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.WorkManagement
{
	/// <summary>
	/// A to-do list of the work orders not yet completed and due within the user's backlog window
	/// (preference "WorkOrderBacklog.DaysAhead", 30 days by default). My Welririx calls its rules by name.
	/// </summary>
	public class WorkOrderToDoListApplet : ChildVisualApplet
	{
		public const string DaysAheadKey = "WorkOrderBacklog.DaysAhead";
		public const int DefaultDaysAhead = 30;

		public Result InitView(bool contained)
		{
			return Result.Success;
		}

		/// <summary>
		/// Adds the list's actions to the action menu.
		/// </summary>
		public Result PopulateToDoListActionCommands(List<MenuCommand> menu)
		{
			MenuCommand complete = new MenuCommand();
			complete.DisplayText = "Complete selected work orders";
			complete.ServerRule = "CompleteSelected";
			complete.ServerRuleParameter = "";
			menu.Add(complete);
			MenuCommand reopen = new MenuCommand();
			reopen.DisplayText = "Reopen completed work orders";
			reopen.ServerRule = "ReopenCompleted";
			reopen.ServerRuleParameter = "all";
			menu.Add(reopen);
			return Result.Success;
		}

		public Result InitializeToDoListGrid(Grid grid, User user)
		{
			Result res = Result.Success;
			res += grid.AddData(WorkOrders(user));
			GridColumn column = grid.Columns["WorkOrderID"];
			if (column != null)
			{
				column.ZoomRule = "ZoomToDoListGrid";
			}
			return res;
		}

		/// <summary>
		/// The ad hoc report form of the list: the same work orders.
		/// </summary>
		public Result InitializeToDoListGrid(Grid grid, User user, string configName)
		{
			return InitializeToDoListGrid(grid, user);
		}

		public Result UpdateToDoListGrid(string gridId, GridState state, User user)
		{
			Result res = Result.Success;
			state.AddData(WorkOrders(user));
			res += state.Refresh(true);
			return res;
		}

		/// <summary>
		/// Shows the work order of the row zoomed on (the stand-in of the work order viewer).
		/// </summary>
		public Result ZoomToDoListGrid(string gridId, GridState state, object selectedKey, object lastZoomColumn, User user)
		{
			Result res = Result.Success;
			DataTable rows = SampleDatabase.Select("SELECT w.WorkOrderID, w.Description, w.Status, w.DateDue, a.AssetID FROM WorkOrder w "
				+ "LEFT JOIN Asset a ON a.AssetKey = w.AssetKey WHERE w.WorkOrderKey = @key", new Dictionary<string, object> { { "key", selectedKey } });
			if (rows.Rows.Count == 0)
			{
				res += new Result(this, Result.NO_DATA_FOUND, ResultSeverity.Error, "There is no work order " + selectedKey + ".");
			}
			else
			{
				DataRow row = rows.Rows[0];
				res += OpenMessageBox(string.Format("Work order {0}: {1}, {2}, due {3:yyyy-MM-dd}, asset {4}", row["WorkOrderID"], row["Description"],
					row["Status"], row["DateDue"], row["AssetID"]), CmdShowMessageBox.MessageBoxType.Information);
			}
			return res;
		}

		/// <summary>
		/// Action: completes the work orders selected in the list's grid.
		/// </summary>
		public Result CompleteSelected(string gridId)
		{
			Result res = Result.Success;
			GridState state = GetControlValue(gridId) as GridState;
			if (state == null)
			{
				res += new Result(this, 2005, ResultSeverity.Error, "There is no grid " + gridId + ".");
			}
			else
			{
				foreach (GridState.GridRow row in state.SelectedRows)
				{
					SampleDatabase.Execute("UPDATE WorkOrder SET Status = 'Completed' WHERE WorkOrderKey = @key",
						new Dictionary<string, object> { { "key", row.Cells["WorkOrderKey"].Value } });
				}
				res += UpdateToDoListGrid(gridId, state, CurrentUser);
			}
			return res;
		}

		/// <summary>
		/// Action: reopens every completed work order.
		/// </summary>
		public Result ReopenCompleted()
		{
			Result res = Result.Success;
			int count = SampleDatabase.Execute("UPDATE WorkOrder SET Status = 'Open' WHERE Status = 'Completed'", null);
			res += OpenMessageBox(count + " work orders reopened", CmdShowMessageBox.MessageBoxType.Information);
			return res;
		}

		/// <summary>
		/// The work orders of the list: not completed and due within the user's backlog window, soonest first.
		/// </summary>
		private static DataTable WorkOrders(User user)
		{
			object days = user.Preferences.Get(DaysAheadKey);
			return SampleDatabase.Select("SELECT WorkOrderKey, WorkOrderID, Description, Status, Priority, DateDue FROM WorkOrder "
				+ "WHERE Status <> 'Completed' AND DateDue <= @last ORDER BY DateDue",
				new Dictionary<string, object> { { "last", DateTime.Today.AddDays(days == null ? DefaultDaysAhead : Convert.ToInt32(days)) } });
		}
	}
}
