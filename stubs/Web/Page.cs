// Stand-in for the Welririx host: the framework's page, the base of the module's .aspx code-behind, and the
// container that contained views are swapped into.
using System;
using System.Reflection;
using System.Web.SessionState;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A page of the framework: commands for the browser and the session of the run.
	/// </summary>
	public class Page : System.Web.UI.Page
	{
		/// <summary>
		/// A page that answers Request with the request of the run.
		/// </summary>
		public Page()
		{
			typeof(System.Web.UI.Page).GetField("_request", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, Host.Request);
		}

		/// <summary>
		/// The title shown in the page's header.
		/// </summary>
		public string HeaderTitle { get; set; }

		public int ViewWidth { get; set; }

		/// <summary>
		/// The view file this page was read from.
		/// </summary>
		public object ViewPage { get; internal set; }

		public override HttpSessionState Session
		{
			get { return Host.Session; }
		}

		/// <summary>
		/// Finds a control of this page by id, also inside its user controls.
		/// </summary>
		public override System.Web.UI.Control FindControl(string id)
		{
			return base.FindControl(id) ?? Host.FindControl(this, id, false);
		}

		/// <summary>
		/// Sends a command to the browser.
		/// </summary>
		public Result AddCommand(object command)
		{
			return Host.Send(command);
		}
	}

	/// <summary>
	/// A place on a page that a user control (.ascx) is loaded into.
	/// </summary>
	public class UserControlContainer : System.Web.UI.Control
	{
		public override string ToString()
		{
			return "UserControlContainer " + ID;
		}
	}
}
