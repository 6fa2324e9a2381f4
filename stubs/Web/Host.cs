// Stand-in for the Welririx host: the web framework's run time, plainly. It signs in one user, keeps the
// session, the applet instances and their state, the pages on screen, and takes the browser's events one a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>
	/// One applet instance: its moniker, who opened it, where it shows, and its state in the session.
	/// </summary>
	internal class AppletRecord
	{
		public string Id;
		public string Moniker;
		public string ParentId;
		public string Callback;
		public string ContainerId;
		public Welririx.UI.Web.Controls.Page View;
		public bool Loaded;
		public ComponentList Components;

		public Dictionary<string, object> State
		{
			get
			{
				Dictionary<string, object> state = Host.Session["Applet." + Id] as Dictionary<string, object>;
				if (state == null)
				{
					state = new Dictionary<string, object>();
					Host.Session["Applet." + Id] = state;
				}
				return state;
			}
		}
	}

	/// <summary>
	/// The stand-in host: applets, pages, the session and the signed-in user, driven by browser events.
	/// </summary>
	public static class Host
	{
		private static readonly List<AppletRecord> s_Records = new List<AppletRecord>();
		private static readonly List<Welririx.UI.Web.Controls.Page> s_Windows = new List<Welririx.UI.Web.Controls.Page>();
		private static readonly Dictionary<string, string> s_Titles = new Dictionary<string, string>();
		private static readonly Dictionary<string, VisualApplet> s_Live = new Dictionary<string, VisualApplet>();
		private static readonly List<VisualApplet> s_PendingLoad = new List<VisualApplet>();
		private static readonly Dictionary<Control, Dictionary<string, string>> s_Attributes = new Dictionary<Control, Dictionary<string, string>>();
		private static List<object> s_Sent = new List<object>();
		private static Welririx.UI.Web.Controls.Page s_Shell;

		/// <summary>
		/// The controls whose value an applet set in this event: the browser is sent that value, not the component's.
		/// </summary>
		internal static readonly HashSet<Control> SetByApplets = new HashSet<Control>();
		private static int s_NextId;

		/// <summary>
		/// The folder holding Views/, Data/ and HostData/.
		/// </summary>
		public static string BaseDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

		public static HttpSessionState Session { get; private set; }

		/// <summary>
		/// The request of the run, with the application path the view pages answer.
		/// </summary>
		internal static HttpRequest Request { get; private set; }

		public static User CurrentUser { get; private set; }

		/// <summary>
		/// The modal window on top, else the view page, else the host's empty page.
		/// </summary>
		public static Welririx.UI.Web.Controls.Page CurrentPage
		{
			get { return s_Windows.Count > 0 ? s_Windows[s_Windows.Count - 1] : s_Shell; }
		}

		/// <summary>
		/// Starts a new run: a new session, no applets, the sample data and preferences as shipped, the stand-in user
		/// (of HostData/user.xml, or of the settings file given) signed in.
		/// </summary>
		public static void Start(string userFile = null)
		{
			Welririx.Core.Prefs.UserPreferences.s_Users.Clear();
			MyWelririxItemUserConfigCollection.s_Saved.Clear();
			Welririx.Core.Data.SampleDatabase.s_Connection = null;
			s_Records.Clear();
			s_Windows.Clear();
			s_Attributes.Clear();
			ViewLoader.Bindings.Clear();
			HttpSessionStateContainer container = new HttpSessionStateContainer("welririx", new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
			HttpContext context = new HttpContext(new SimpleWorkerRequest("/Welririx", BaseDirectory, "", "", TextWriter.Null));
			SessionStateUtility.AddHttpSessionStateToContext(context, container);
			Session = context.Session;
			Request = context.Request;
			s_Shell = new Welririx.UI.Web.Controls.Page();
			CurrentUser = User.SignIn(userFile ?? Path.Combine(BaseDirectory, "HostData", "user.xml"));
			Session["LoggedInUsingSSO"] = CurrentUser.LoggedInUsingSSO;
		}

		#region Browser events
		/// <summary>
		/// Takes one line of browser events (see the README) and returns what the browser is sent.
		/// </summary>
		public static IList<string> Handle(string line)
		{
			List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>()
				.Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
			if (words.Count == 0 || words[0].StartsWith("#"))
			{
				return new List<string>();
			}
			string verb = words[0];
			string[] rest = words.Skip(1).ToArray();
			switch (verb)
			{
				case "open":
					return Run(() => Open(rest[0], rest.Skip(1).ToArray()));
				case "to":
					return Run(() => Event(s_Records.LastOrDefault(r => r.Moniker == rest[0]) ?? Contained(rest[0]), rest[1], rest.Skip(2).ToArray()));
				case "set":
					return Run(() => SetValue(FindControl(CurrentPage, rest[0], true), rest[1]));
				case "check":
				case "uncheck":
				case "node":
					return Run(() => TreeEvent(verb, rest[0], rest[1]));
				case "row":
				case "edit":
				case "delete":
				case "page":
					return Run(() => GridEvent(verb, rest));
				case "show":
					return new List<string> { Show() };
				default:
					AppletRecord owner = s_Records.LastOrDefault(r => r.View == CurrentPage) ?? s_Records.FirstOrDefault(r => r.ParentId == null);
					return Run(() => Event(owner, verb, rest));
			}
		}

		private static IList<string> Run(Func<Result> action)
		{
			s_Sent = new List<object>();
			s_Live.Clear();
			s_PendingLoad.Clear();
			SetByApplets.Clear();
			List<AppletRecord> before = s_Records.ToList();
			Result res;
			try
			{
				res = action();
				while (s_PendingLoad.Count > 0)
				{
					VisualApplet applet = s_PendingLoad[0];
					s_PendingLoad.RemoveAt(0);
					if (s_Records.Contains(applet.Record))
					{
						applet.Record.Loaded = true;
						res += applet.CallInitialLoad();
						if (applet.Record.View != null && applet.Record.View == s_Windows.FirstOrDefault())
						{
							res += applet.CallApplyPreferences();
						}
					}
				}
				SaveStates();
			}
			catch (Exception ex)
			{
				Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
				res = new Result(99, ResultSeverity.EXCEPTION, inner.GetType().Name + ": " + inner.Message);
				// The applets that ran before the event keep the state they had; those that it started keep what they have.
				foreach (AppletRecord record in before)
				{
					s_Live.Remove(record.Id);
				}
				SaveStates();
			}
			if (res != null && !res.IsSuccess)
			{
				s_Sent.Add("Failed: " + res);
			}
			string top = CurrentPage.ViewPage as string;
			s_Sent.Add("On top: " + (top ?? "(nothing)") + (top != null && s_Titles.ContainsKey(top) ? " \"" + s_Titles[top] + "\"" : ""));
			return s_Sent.Select(Convert.ToString).ToList();
		}

		/// <summary>
		/// Saves the state of the applets at work that are still open, and shows their components in their controls.
		/// </summary>
		private static void SaveStates()
		{
			foreach (VisualApplet applet in s_Live.Values.Where(a => s_Records.Contains(a.Record)).ToList())
			{
				BindOut(applet);
				applet.CallSave();
				applet.Record.Components = applet.CompList;
			}
		}

		/// <summary>
		/// The host opens an applet as the page.
		/// </summary>
		public static Result Open(string moniker, params object[] args)
		{
			foreach (AppletRecord record in s_Records.Where(r => r.ParentId == null).ToList())
			{
				Remove(record);
			}
			s_Windows.Clear();
			AppletRecord root = NewRecord(moniker, null, null, null);
			return InitView(Instance(root, null, true), args);
		}

		/// <summary>
		/// A browser event for an applet: its rule by name, the first argument naming the source.
		/// </summary>
		private static Result Event(AppletRecord record, string rule, string[] args)
		{
			if (record == null)
			{
				return new Result(1, ResultSeverity.Error, "No applet is open.");
			}
			VisualContext context = new VisualContext(args.FirstOrDefault(), PageOf(record), null, record.Id, record.Moniker, null);
			VisualApplet applet = Instance(record, context);
			BindIn(applet);
			Result res = CallRule(record, rule, args);
			foreach (Grid grid in s_Windows.SelectMany(Descendants).OfType<Grid>())
			{
				grid.State.KeepPostedEdits();
			}
			return res;
		}

		/// <summary>
		/// A contained applet of the page on top that has not run yet (as a page holds a sample pane): a new child of the page's applet.
		/// </summary>
		private static AppletRecord Contained(string moniker)
		{
			AppletRecord owner = s_Records.LastOrDefault(r => r.View == CurrentPage);
			return owner == null || FindType(moniker) == null ? null : NewRecord(moniker, owner, null, null);
		}

		private static Result TreeEvent(string verb, string treeId, string nodeId)
		{
			TreeSelectionState state = ValueOf(FindControl(CurrentPage, treeId, true)) as TreeSelectionState;
			if (state == null)
			{
				return new Result(1, ResultSeverity.Error, "No tree " + treeId);
			}
			if (verb == "node")
			{
				state.ActionNodeId = nodeId;
			}
			else
			{
				(verb == "check" ? state.CheckedNodeIds : state.UncheckedNodeIds).Add(nodeId);
				(verb == "check" ? state.UncheckedNodeIds : state.CheckedNodeIds).Remove(nodeId);
			}
			return Result.Success;
		}

		private static Result GridEvent(string verb, string[] args)
		{
			Grid grid = FindControl(CurrentPage, args[0], true) as Grid;
			if (grid == null)
			{
				return new Result(1, ResultSeverity.Error, "No grid " + args[0]);
			}
			int row = int.Parse(args[1]);
			if (verb == "row")
			{
				grid.State.SelectRowAt(row);
			}
			else if (verb == "edit")
			{
				grid.State.EditRowAt(row, args[2], args[3]);
			}
			else if (verb == "page")
			{
				grid.State.DataTablePager.PageIndex = row;
				grid.State.DataTablePager.RefreshPage();
				return grid.State.Refresh();
			}
			else
			{
				grid.State.DeleteRowAt(row);
			}
			return Result.Success;
		}
		#endregion

		#region Applets
		internal static Type FindType(string name)
		{
			foreach (string assembly in new[] { "Welririx.MyWelririx", "Welririx.WorkManagement" })
			{
				try { Assembly.Load(assembly); } catch (IOException) { }
			}
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
		}

		private static AppletRecord NewRecord(string moniker, AppletRecord parent, string callback, string containerId, string id = null)
		{
			AppletRecord record = new AppletRecord
			{
				Id = string.IsNullOrEmpty(id) ? "applet" + (++s_NextId) : id,
				Moniker = moniker,
				ParentId = parent == null ? null : parent.Id,
				Callback = callback,
				ContainerId = containerId
			};
			s_Records.Add(record);
			return record;
		}

		internal static AppletRecord FindRecord(string id)
		{
			return s_Records.FirstOrDefault(r => r.Id == id);
		}

		/// <summary>
		/// The latest instance of a moniker, or null.
		/// </summary>
		internal static AppletRecord FindLast(string moniker)
		{
			return s_Records.LastOrDefault(r => r.Moniker == moniker);
		}

		internal static IEnumerable<AppletRecord> Children(AppletRecord record)
		{
			return s_Records.Where(r => r.ParentId == record.Id);
		}

		internal static VisualApplet Instance(AppletRecord record, VisualContext context)
		{
			return Instance(record, context, false);
		}

		/// <summary>
		/// The instance that handles this event: the one already at work, else a fresh one with its state restored.
		/// </summary>
		private static VisualApplet Instance(AppletRecord record, VisualContext context, bool isNew)
		{
			VisualApplet applet;
			if (!s_Live.TryGetValue(record.Id, out applet))
			{
				Type type = FindType(record.Moniker);
				if (type == null)
				{
					throw new InvalidOperationException("No applet " + record.Moniker);
				}
				applet = (VisualApplet)Activator.CreateInstance(type);
				applet.Record = record;
				applet.EventContext = context;
				s_Live[record.Id] = applet;
				applet.CallSetDefaultValues();
				if (!isNew)
				{
					if (record.Components != null)
					{
						applet.CompList = record.Components;
					}
					applet.CallRetrieve();
				}
			}
			else if (context != null)
			{
				applet.EventContext = context;
			}
			return applet;
		}

		/// <summary>
		/// Calls a rule by name with the overload that takes these arguments, converting text as needed.
		/// </summary>
		internal static Result CallRule(AppletRecord record, string rule, object[] args)
		{
			VisualApplet applet = Instance(record, null);
			return Call(applet, rule, args);
		}

		private static Result InitView(VisualApplet applet, object[] args)
		{
			return Call(applet, "InitView", args);
		}

		private static Result Call(VisualApplet applet, string rule, object[] args)
		{
			List<MethodInfo> methods = applet.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.Name == rule).ToList();
			foreach (MethodInfo method in methods.OrderByDescending(m => m.GetParameters().Count(p => p.ParameterType != typeof(object))))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].IsDefined(typeof(ParamArrayAttribute), false))
				{
					return (Result)method.Invoke(applet, new object[] { args });
				}
				object[] converted;
				if (parameters.Length == args.Length && TryConvert(parameters, args, out converted))
				{
					return (Result)method.Invoke(applet, converted);
				}
			}
			MethodInfo none = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (none != null)
			{
				return (Result)none.Invoke(applet, null);
			}
			return new Result(1, ResultSeverity.Error, "No rule " + rule + " with " + args.Length + " arguments on " + applet.Record.Moniker);
		}

		private static bool TryConvert(ParameterInfo[] parameters, object[] args, out object[] converted)
		{
			converted = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				if (args[i] == null || type.IsInstanceOfType(args[i]))
				{
					converted[i] = args[i];
				}
				else if (args[i] is string && System.ComponentModel.TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string)))
				{
					try
					{
						converted[i] = System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString((string)args[i]);
					}
					catch (Exception)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		internal static Result CallChildApplet(VisualApplet parent, string moniker, string callback, object[] args)
		{
			AppletRecord record = NewRecord(moniker, parent.Record, callback, null);
			Send("Opened " + moniker + "(" + string.Join(", ", args.Select(Text)) + ")");
			return InitView(Instance(record, null, true), args);
		}

		internal static Result AddChildApplet(VisualApplet parent, string moniker, ref string instanceId, string containerId, object[] args)
		{
			AppletRecord record = NewRecord(moniker, parent.Record, null, containerId, instanceId);
			instanceId = record.Id;
			return InitView(Instance(record, null, true), args);
		}

		/// <summary>
		/// Closes an applet and the ones it opened, then calls its opener back by name with the values.
		/// </summary>
		internal static Result Close(AppletRecord record, object[] values)
		{
			Result res = Result.Success;
			AppletRecord parent = FindRecord(record.ParentId);
			Remove(record);
			Send("Closed " + record.Moniker + (values.Length == 0 ? "" : "(" + string.Join(", ", values.Select(Text)) + ")"));
			if (parent != null && record.Callback != null)
			{
				BindIn(Instance(parent, null));
				res += CallRule(parent, record.Callback, values);
			}
			return res;
		}

		private static void Remove(AppletRecord record)
		{
			foreach (AppletRecord child in Children(record).ToList())
			{
				Remove(child);
			}
			Instance(record, null).CallCleanUp();
			s_Windows.Remove(record.View);
			s_Records.Remove(record);
			s_Live.Remove(record.Id);
			Session.Remove("Applet." + record.Id);
		}

		internal static Result LogOff()
		{
			foreach (AppletRecord record in s_Records.Where(r => r.ParentId == null).ToList())
			{
				Remove(record);
			}
			s_Windows.Clear();
			Session.Clear();
			Session.Abandon();
			return Send("LogOff: the session has ended");
		}
		#endregion

		#region Views
		internal static Welririx.UI.Web.Controls.Page PageOf(AppletRecord record)
		{
			for (AppletRecord r = record; r != null; r = FindRecord(r.ParentId))
			{
				if (r.View != null && s_Windows.Contains(r.View))
				{
					return r.View;
				}
			}
			return CurrentPage;
		}

		internal static Result SetViewPage(VisualApplet applet, string url)
		{
			foreach (AppletRecord child in Children(applet.Record).ToList())
			{
				Remove(child);
			}
			int index = s_Windows.IndexOf(applet.Record.View);
			Welririx.UI.Web.Controls.Page page = (Welririx.UI.Web.Controls.Page)ViewLoader.Load(url, null);
			if (index >= 0)
			{
				s_Windows[index] = page;
			}
			else
			{
				s_Windows.Insert(0, page);
			}
			applet.Record.View = page;
			s_PendingLoad.Add(applet);
			return Send("View " + page.ViewPage);
		}

		internal static Result OpenModalWindow(VisualApplet applet, string url, int width, int height, string title)
		{
			Welririx.UI.Web.Controls.Page page = (Welririx.UI.Web.Controls.Page)ViewLoader.Load(url, null);
			s_Windows.Add(page);
			s_Titles[(string)page.ViewPage] = title;
			applet.Record.View = page;
			s_PendingLoad.Add(applet);
			return Send("ModalWindow " + page.ViewPage + " \"" + title + "\" " + width + "x" + height);
		}

		/// <summary>
		/// Loads a user control into a container of the applet's page; applets shown there before are closed.
		/// </summary>
		internal static Result SwapView(VisualApplet applet, string containerId, string url)
		{
			Control container = FindControl(applet.Page, containerId, false);
			if (container == null)
			{
				return new Result(applet, 1, ResultSeverity.Error, "No container " + containerId);
			}
			foreach (AppletRecord other in s_Records.Where(r => r.ContainerId == containerId && r != applet.Record && PageOf(r) == applet.Page).ToList())
			{
				Remove(other);
			}
			ViewLoader.Load(url, container);
			if (!applet.Record.Loaded)
			{
				s_PendingLoad.Add(applet);
			}
			return Send("SwapView " + containerId + " " + Path.GetFileName(url));
		}
		#endregion

		#region Controls
		internal static IEnumerable<Control> Descendants(Control root)
		{
			foreach (Control child in root.Controls)
			{
				yield return child;
				foreach (Control grandChild in Descendants(child))
				{
					yield return grandChild;
				}
			}
		}

		/// <summary>
		/// The control of that id under root; with containing, else the first whose id contains it.
		/// </summary>
		internal static Control FindControl(Control root, string id, bool containing)
		{
			List<Control> all = Descendants(root).Where(c => c.ID != null).ToList();
			return all.FirstOrDefault(c => c.ID == id) ?? (containing ? all.FirstOrDefault(c => c.ID.Contains(id)) : null);
		}

		internal static object ValueOf(Control control)
		{
			if (control is IValueControl)
			{
				return ((IValueControl)control).Value;
			}
			return control is ITextControl ? ((ITextControl)control).Text : null;
		}

		internal static Result SetValue(Control control, object value)
		{
			if (control is IValueControl)
			{
				((IValueControl)control).Value = value;
				return Result.Success;
			}
			if (control is ITextControl)
			{
				((ITextControl)control).Text = Convert.ToString(value);
				return Result.Success;
			}
			return new Result(1, ResultSeverity.Error, "No control to set");
		}

		internal static void SetAttribute(Control control, string attribute, string value)
		{
			if (control == null)
			{
				return;
			}
			if (!s_Attributes.ContainsKey(control))
			{
				s_Attributes[control] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			}
			s_Attributes[control][attribute] = value;
			PropertyInfo property = control.GetType().GetProperty(attribute, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (property != null && property.CanWrite)
			{
				ViewLoader.SetProperty(control, attribute, value);
			}
		}

		private static bool IsDisabled(Control control)
		{
			Dictionary<string, string> attributes;
			return s_Attributes.TryGetValue(control, out attributes) && attributes.ContainsKey("Enabled")
				&& attributes["Enabled"].Equals("False", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Required controls left empty fail; each gets a validation message.
		/// </summary>
		internal static bool Validate(Control page)
		{
			bool valid = true;
			foreach (Control control in Descendants(page).Where(c => c is IValueControl && ((IValueControl)c).Required && !IsDisabled(c)))
			{
				object value = ((IValueControl)control).Value;
				if (value == null || (value is string && ((string)value).Trim().Length == 0))
				{
					valid = false;
					Send("ValidationMessage(" + control.ID + ", required)");
				}
			}
			return valid;
		}

		/// <summary>
		/// Moves the values of bound controls into their components, as the browser posts them; an emptied control empties
		/// its property, unless the property cannot be null.
		/// </summary>
		private static void BindIn(VisualApplet applet)
		{
			foreach (KeyValuePair<Control, string> binding in Bound(applet))
			{
				object component = applet.CompList.GetByID(binding.Value.Split('.')[0]);
				object value = ValueOf(binding.Key);
				if (component != null)
				{
					PropertyInfo property = Property(component, binding.Value.Split('.')[1]);
					if (!property.CanWrite || (value == null && property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null))
					{
						continue;
					}
					object converted = value == null || property.PropertyType.IsInstanceOfType(value) ? value
						: System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(Convert.ToString(value));
					property.SetValue(component, converted, null);
				}
			}
		}

		/// <summary>
		/// Shows the components' values in their bound controls (but for those an applet set in this event).
		/// </summary>
		private static void BindOut(VisualApplet applet)
		{
			foreach (KeyValuePair<Control, string> binding in Bound(applet))
			{
				object component = applet.CompList.GetByID(binding.Value.Split('.')[0]);
				if (component != null && !SetByApplets.Contains(binding.Key))
				{
					object value = Property(component, binding.Value.Split('.')[1]).GetValue(component, null);
					SetValue(binding.Key, value is bool || value == null ? value : Convert.ToString(value));
				}
			}
		}

		private static IEnumerable<KeyValuePair<Control, string>> Bound(VisualApplet applet)
		{
			if (applet.Record.View == null)
			{
				return new KeyValuePair<Control, string>[0];
			}
			HashSet<Control> controls = new HashSet<Control>(Descendants(applet.Record.View));
			return ViewLoader.Bindings.Where(b => controls.Contains(b.Key)).ToList();
		}

		private static PropertyInfo Property(object component, string name)
		{
			return new[] { component.GetType() }.Concat(component.GetType().GetInterfaces())
				.Select(t => t.GetProperty(name)).First(p => p != null);
		}
		#endregion

		#region What the browser is sent
		/// <summary>
		/// Records a command, box or message for the browser; a command is written out when the event ends, as it then is.
		/// </summary>
		internal static Result Send(object item)
		{
			string text = item.ToString();
			s_Sent.Add(item);
			if (text.StartsWith("CmdTreeResetStateChangeList"))
			{
				foreach (Tree tree in Descendants(CurrentPage).OfType<Tree>())
				{
					TreeSelectionState state = (TreeSelectionState)((IValueControl)tree).Value;
					state.CheckedNodeIds.Clear();
					state.UncheckedNodeIds.Clear();
				}
			}
			return Result.Success;
		}

		private static string Text(object value)
		{
			return value is Array ? "[" + string.Join(", ", ((Array)value).Cast<object>().Select(Text)) + "]" : Convert.ToString(value);
		}

		/// <summary>
		/// The page on top: its view, title, and each control with its value.
		/// </summary>
		public static string Show()
		{
			Welririx.UI.Web.Controls.Page page = CurrentPage;
			StringBuilder text = new StringBuilder();
			string view = page.ViewPage as string;
			text.Append("Page " + (view ?? "(none)") + " title \"" + (page.HeaderTitle ?? (view != null && s_Titles.ContainsKey(view) ? s_Titles[view] : "")) + "\"");
			Show(page, 1, text);
			return text.ToString();
		}

		private static void Show(Control parent, int depth, StringBuilder text)
		{
			foreach (Control control in parent.Controls)
			{
				bool shown = control.ID != null || control.GetType().Namespace == typeof(Grid).Namespace || control is System.Web.UI.WebControls.Literal;
				if (shown)
				{
					text.AppendLine();
					text.Append(new string(' ', depth * 2) + Describe(control));
				}
				Show(control, shown ? depth + 1 : depth, text);
			}
		}

		private static string Describe(Control control)
		{
			string text = control.GetType().Namespace == typeof(Grid).Namespace || control is IValueControl ? control.ToString()
				: control.GetType().Name + " " + control.ID;
			if (control is System.Web.UI.WebControls.Literal)
			{
				text += " " + ((System.Web.UI.WebControls.Literal)control).Text;
			}
			Dictionary<string, string> attributes;
			if (s_Attributes.TryGetValue(control, out attributes))
			{
				text += " [" + string.Join(", ", attributes.Select(a => a.Key + "=" + a.Value)) + "]";
			}
			return text;
		}
		#endregion
	}
}
