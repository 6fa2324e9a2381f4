// Stand-in for the Welririx host: the applet base classes of the web framework. The host (Host.cs) creates
// applets, restores their state for each event, calls their rules and saves their state again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Prefs;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
	/// <summary>
	/// A rule of an applet handed on as a callback; the host calls it by name on a fresh instance.
	/// </summary>
	public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
	/// <summary>
	/// Base of every applet: state kept per instance, views, child applets and control values of the current page.
	/// </summary>
	public class VisualApplet
	{
		internal AppletRecord Record;
		internal VisualContext EventContext;
		private ComponentList m_CompList = new ComponentList();

		public VisualApplet()
		{
		}

		#region Overridable lifecycle
		public virtual Result InitView()
		{
			return Result.Success;
		}

		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		protected virtual void CleanUpStateSettings()
		{
		}

		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		protected virtual void SaveStateSettings()
		{
		}

		protected virtual Result RetrieveStateSettings()
		{
			return Result.Success;
		}

		protected virtual string PageUrl
		{
			get { return null; }
		}

		public virtual Result DefaultCancelRule()
		{
			return Result.Success;
		}

		public virtual Result DefaultCloseRule()
		{
			return Result.Success;
		}

		protected virtual Result ApplyPreferences()
		{
			return Result.Success;
		}

		internal Result CallInitialLoad() { return InitialLoad(); }
		internal void CallCleanUp() { CleanUpStateSettings(); }
		internal Result CallSetDefaultValues() { return SetDefaultValues(); }
		internal void CallSave() { SaveStateSettings(); }
		internal Result CallRetrieve() { return RetrieveStateSettings(); }
		internal Result CallApplyPreferences() { return ApplyPreferences(); }
		#endregion

		#region Context
		/// <summary>
		/// The event that this instance handles.
		/// </summary>
		public VisualContext VContext
		{
			get { return EventContext ?? new VisualContext(null, Page, null, Record.Id, Record.Moniker, null); }
		}

		public object Context
		{
			get { return VContext; }
		}

		public User CurrentUser
		{
			get { return Host.CurrentUser; }
		}

		/// <summary>
		/// The page this applet shows on: its own view, else the page of the container it sits in, else the page on top.
		/// </summary>
		public Welririx.UI.Web.Controls.Page Page
		{
			get { return Host.PageOf(Record); }
		}

		/// <summary>
		/// The folder of the module's views; the host finds a view by its file name.
		/// </summary>
		public string PagePath
		{
			get { return "~/MyWelririx"; }
		}

		public ComponentList CompList
		{
			get { return m_CompList; }
			internal set { m_CompList = value; }
		}

		public object PreferenceService
		{
			get { return new ControlPreferenceService(CurrentUser.Preferences); }
		}

		/// <summary>
		/// Tells the browser whether the page has unsaved changes; nothing on this host reads it.
		/// </summary>
		public bool IsClean
		{
			set { }
		}
		#endregion

		#region State
		public void SaveStateValue(string id, object value)
		{
			Record.State[id] = value;
		}

		public object GetStateValue(string id)
		{
			object value;
			return Record.State.TryGetValue(id, out value) ? value : null;
		}

		public T GetStateValue<T>(string id)
		{
			object value = GetStateValue(id);
			return value is T ? (T)value : default(T);
		}

		public void ClearStateValue(string id)
		{
			Record.State.Remove(id);
		}
		#endregion

		#region Views
		public Result SetViewPage(string url, bool a = false, bool b = false)
		{
			return Host.SetViewPage(this, url);
		}

		public Result SwapView(string containerId, string url)
		{
			return Host.SwapView(this, containerId, url);
		}
		#endregion

		#region Child applets
		public Result CallChildApplet(string moniker, EventDelegate callback, params object[] args)
		{
			return Host.CallChildApplet(this, moniker, callback == null ? null : callback.Method.Name, args);
		}

		public Result CallChildApplet(VisualDelegate child, string rule, params object[] args)
		{
			if (child == null)
			{
				return new Result(this, 1, ResultSeverity.Error, "No child applet to call " + rule + " on.");
			}
			return Host.CallRule(Host.FindRecord(child.AppletID), rule, args);
		}

		public Result AddChildApplet(string moniker, ref string instanceId, object callback, string containerId, params object[] args)
		{
			return Host.AddChildApplet(this, moniker, ref instanceId, containerId, args);
		}

		public VisualDelegate FindChild(string moniker, string instanceId = null)
		{
			AppletRecord child = Host.Children(Record).LastOrDefault(r => r.Moniker == moniker && (instanceId == null || r.Id == instanceId));
			return child == null ? null : new VisualDelegate(child);
		}

		/// <summary>
		/// Gets the instance that a context names (naming none, the latest of its moniker), its state restored; it is
		/// saved with the others at the end of the event.
		/// </summary>
		public static Result GetAppletInstance(out VisualApplet applet, VisualContext context)
		{
			AppletRecord record = context.InstanceId == null ? Host.FindLast(context.Moniker) : Host.FindRecord(context.InstanceId as string);
			applet = record == null ? null : Host.Instance(record, context);
			return applet == null ? new Result(1, ResultSeverity.Error, "No applet instance " + context.InstanceId) : Result.Success;
		}

		public Result CallReport(string reportId, IDictionary parameters, bool a)
		{
			return Host.Send("Report(" + reportId + ", " + string.Join(", ", parameters.Keys.Cast<object>().Select(k => k + "=" + parameters[k])) + ")");
		}

		public Result DefaultLogOffRule()
		{
			return Host.LogOff();
		}
		#endregion

		#region Controls of the current page
		public object FindControl(string id)
		{
			return Host.FindControl(Page, id, false);
		}

		public object FindControlChild(System.Web.UI.Control parent, string id)
		{
			return Host.FindControl(parent, id, false);
		}

		public object GetControlValue(string id)
		{
			return Host.ValueOf(Host.FindControl(Page, id, false));
		}

		public object GetControlValueContaining(string id)
		{
			return Host.ValueOf(Host.FindControl(Page, id, true));
		}

		public T GetControlValueContaining<T>(string id)
		{
			object value = GetControlValueContaining(id);
			return value is T ? (T)value : default(T);
		}

		public IComponent NewComponent(string moniker)
		{
			return Components.New(moniker, CurrentUser);
		}

		public T NewComponent<T>()
		{
			return (T)Components.New(typeof(T), CurrentUser);
		}

		public string LoadLocalString(string id, params object[] args)
		{
			string value;
			ServerApplication.Strings.LoadLocalString(out value, this, id, args);
			return value;
		}

		public void OpenErrorBox(Result result)
		{
			Host.Send("ErrorBox(" + result.Message + ")");
		}
		#endregion
	}

	/// <summary>
	/// An applet opened by another one, mostly in a modal window; closing it calls its opener back.
	/// </summary>
	public class ChildVisualApplet : VisualApplet
	{
		public virtual Result InitView(object arg)
		{
			return Result.Success;
		}

		protected override void SaveStateSettings()
		{
			SaveStateSettings(false);
		}

		protected virtual void SaveStateSettings(bool final)
		{
		}

		public IEnumerable<VisualDelegate> ChildDelegates
		{
			get { return Host.Children(Record).Select(r => new VisualDelegate(r)).ToList(); }
		}

		public Result CloseModalView(bool a = false, object value = null)
		{
			return Host.Close(Record, value == null ? new object[0] : new object[] { value });
		}

		public Result OpenApplet(string moniker, params object[] args)
		{
			return Host.CallChildApplet(this, moniker, null, args);
		}

		public Result OpenModalWindow(string url, int width, int height, string title)
		{
			return Host.OpenModalWindow(this, url, width, height, title);
		}

		public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.OK)
		{
			return Host.Send("MessageBox(" + type + ", " + message + ")");
		}

		/// <summary>
		/// The client id of the control of the current page whose id is or contains this one.
		/// </summary>
		public string GetDecoratedName(string id)
		{
			System.Web.UI.Control control = Host.FindControl(Page, id, true);
			return control == null ? id : control.ID;
		}

		public Result SetControlValueContaining(string id, object value)
		{
			System.Web.UI.Control control = Host.FindControl(Page, id, true);
			Host.SetByApplets.Add(control);
			return Host.SetValue(control, value);
		}

		public void SetControlAttribute(string id, string attribute, string value)
		{
			Host.SetAttribute(Host.FindControl(Page, id, true), attribute, value);
		}

		public void SetValidationMessage(string id, string message)
		{
			Host.SetAttribute(Host.FindControl(Page, id, true), "ValidationMessage", message);
			Host.Send("ValidationMessage(" + id + ", " + message + ")");
		}

		/// <summary>
		/// Checks the required controls of the current page; each one left empty gets a validation message.
		/// </summary>
		public bool ValidatePageControls()
		{
			return Host.Validate(Page);
		}

		/// <summary>
		/// Checks the pages of the contained child applets; valid gives an information result.
		/// </summary>
		public Result ValidateChildApplets()
		{
			return Host.Validate(Page) ? new Result(0, ResultSeverity.Information, "Validated") : new Result(this, 2, ResultSeverity.Error, "Validation failed");
		}
	}

	/// <summary>
	/// An applet shown inside a container of another applet's page.
	/// </summary>
	public class ContainedVisualApplet : VisualApplet
	{
		public T FindControl<T>(string id)
		{
			object control = FindControl(id);
			return control is T ? (T)control : default(T);
		}
	}

	/// <summary>
	/// What the browser sent with an event, as an applet sees it.
	/// </summary>
	public class VisualContext
	{
		public VisualContext(string sourceId, System.Web.UI.Page page, object controlValues, string appletId, string moniker, object data, object bases = null, object viewId = null)
		{
			SourceID = sourceId;
			Page = page;
			ControlValues = controlValues;
			InstanceId = appletId;
			Moniker = moniker;
			Data = data;
			Bases = bases;
			ViewID = viewId;
		}

		public string SourceID { get; private set; }
		public System.Web.UI.Page Page { get; private set; }
		public object ControlValues { get; private set; }
		public object InstanceId { get; private set; }
		public string Moniker { get; private set; }
		public object Data { get; private set; }
		public object Bases { get; private set; }
		public object ViewID { get; private set; }
	}

	/// <summary>
	/// A handle on a child applet instance.
	/// </summary>
	public class VisualDelegate
	{
		internal VisualDelegate(AppletRecord record)
		{
			AppletID = record.Id;
			Moniker = record.Moniker;
		}

		public string AppletID { get; private set; }
		public string Moniker { get; private set; }
	}
}
