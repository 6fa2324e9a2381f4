// Stand-in for the Welririx host: the work management product's backlog preference pane, a custom preference applet
// of My Welririx. Like the other product modules it references the My Welririx module, so it is its own assembly.
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.MyWelririx;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.WorkManagement
{
	/// <summary>
	/// The custom preference pane of the work order backlog. It shows the item's title and refresh rate, as the
	/// standard pane does, and how many days ahead the to-do list looks; StorePreferences hands that value on.
	/// </summary>
	public class BacklogPrefsApplet : ContainedVisualApplet, IMyWelririxPreferenceApplet
	{
		private const string DaysAheadId = "ebBacklogDaysAhead";

		public Result InitView(MyWelririxItemUserConfig itemConfig, Dictionary<string, object> values)
		{
			Result res = Result.Success;
			System.Web.UI.Control container = FindControl(MyWelririxPage.UserControlContainer) as System.Web.UI.Control;
			if (container == null)
			{
				res += new Result(this, 2006, ResultSeverity.Error, "There is no container " + MyWelririxPage.UserControlContainer + ".");
			}
			else
			{
				object days;
				if (values == null || !values.TryGetValue(WorkOrderToDoListApplet.DaysAheadKey, out days))
				{
					days = CurrentUser.Preferences.Get(WorkOrderToDoListApplet.DaysAheadKey) ?? WorkOrderToDoListApplet.DefaultDaysAhead;
				}
				container.Controls.Clear();
				container.Controls.Add(NewEditBox("eb_DashboardTitle", "text", true, itemConfig.Title));
				container.Controls.Add(NewEditBox("eb_DashboardRefresh", "int", true, itemConfig.RefreshRate));
				container.Controls.Add(NewEditBox(DaysAheadId, "int", false, days));
			}
			return res;
		}

		private static EditBox NewEditBox(string id, string dataType, bool required, object value)
		{
			EditBox box = new EditBox();
			box.ID = id;
			box.DataType = dataType;
			box.Required = required;
			((IValueControl)box).Value = Convert.ToString(value);
			return box;
		}

		/// <summary>
		/// Puts the pane's values into the preference values of the dialog.
		/// </summary>
		public virtual void StorePreferences(Dictionary<string, object> values)
		{
			object days = GetControlValueContaining(DaysAheadId);
			if (days != null)
			{
				values[WorkOrderToDoListApplet.DaysAheadKey] = days;
			}
		}
	}
}
