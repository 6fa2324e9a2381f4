// Stand-in for the Welririx host: the commands that rules send to the browser through Page.AddCommand.
using System;
using System.Globalization;
using System.Linq;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A command for the browser, sent as its name and arguments: CmdName(arg1, arg2, ...).
	/// </summary>
	public abstract class BrowserCommand
	{
		private readonly object[] m_Args;

		protected BrowserCommand(params object[] args)
		{
			m_Args = args;
		}

		public override string ToString()
		{
			return GetType().Name + "(" + string.Join(", ", m_Args.Select(Text)) + ")";
		}

		/// <summary>
		/// An argument as the browser gets it: null as null, booleans in lower case, numbers in the invariant culture.
		/// </summary>
		internal static string Text(object value)
		{
			if (value == null)
			{
				return "null";
			}
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Adds the module settings commands (the user's personalized controls) to the browser's menu.
	/// </summary>
	public class CmdAddModuleSettingsCommands : BrowserCommand
	{
		public CmdAddModuleSettingsCommands()
		{
		}
	}

	public class CmdAddTreeNode : BrowserCommand
	{
		public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node)
			: base(treeId, parentNodeId, node)
		{
		}
	}

	public class CmdHideSignOutButton : BrowserCommand
	{
		public CmdHideSignOutButton()
		{
		}
	}

	/// <summary>
	/// Tells the tree that a node has no (more) children to load.
	/// </summary>
	public class CmdNoMoreTreeNodes : BrowserCommand
	{
		public CmdNoMoreTreeNodes(string treeId, string nodeId)
			: base(treeId, nodeId)
		{
		}
	}

	public class CmdReloadDashboard : BrowserCommand
	{
		public CmdReloadDashboard(string id, string title, int refreshRate, bool access)
			: base(id, title, refreshRate, access)
		{
		}
	}

	public class CmdReloadToDoList : BrowserCommand
	{
		public CmdReloadToDoList(string id, string title, int refreshRate, bool access)
			: base(id, title, refreshRate, access)
		{
		}
	}

	public class CmdRemoveCustomBox : BrowserCommand
	{
		public CmdRemoveCustomBox(string id)
			: base(id)
		{
		}
	}

	public class CmdRemoveDashboard : BrowserCommand
	{
		public CmdRemoveDashboard(string id)
			: base(id)
		{
		}
	}

	public class CmdRemoveToDoList : BrowserCommand
	{
		public CmdRemoveToDoList(string id)
			: base(id)
		{
		}
	}

	/// <summary>
	/// Runs a script in the browser.
	/// </summary>
	public class CmdRenderScript : BrowserCommand
	{
		public CmdRenderScript(string script)
			: base(script)
		{
		}
	}

	public class CmdResetNode : BrowserCommand
	{
		public CmdResetNode(string treeId, string nodeId)
			: base(treeId, nodeId)
		{
		}
	}

	public class CmdResetNodeAndSiblings : BrowserCommand
	{
		public CmdResetNodeAndSiblings(string treeId, string nodeId)
			: base(treeId, nodeId)
		{
		}
	}

	/// <summary>
	/// Shows or hides an action button and one command of its menu.
	/// </summary>
	public class CmdSetActionButtonCommandsVisibility : BrowserCommand
	{
		public CmdSetActionButtonCommandsVisibility(string buttonId, bool buttonVisible, string commandId, bool commandVisible)
			: base(buttonId, buttonVisible, commandId, commandVisible)
		{
		}
	}

	public class CmdSetInternalButtonDisabled : BrowserCommand
	{
		public CmdSetInternalButtonDisabled(string buttonId, bool disabled)
			: base(buttonId, disabled)
		{
		}
	}

	/// <summary>
	/// A message box in the browser.
	/// </summary>
	public class CmdShowMessageBox : BrowserCommand
	{
		public enum MessageBoxType
		{
			OK,
			Information,
			Error
		}
	}

	public class CmdTreeReplaceNode : BrowserCommand
	{
		public CmdTreeReplaceNode(string treeId, string nodeId, TreeNodeWeb node)
			: base(treeId, nodeId, node)
		{
		}
	}

	/// <summary>
	/// Tells the tree to forget the checks and unchecks it has sent.
	/// </summary>
	public class CmdTreeResetStateChangeList : BrowserCommand
	{
		public CmdTreeResetStateChangeList(string treeId)
			: base(treeId)
		{
		}
	}

	public class CmdTreeSelectNode : BrowserCommand
	{
		public CmdTreeSelectNode(string treeId, string nodeId)
			: base(treeId, nodeId)
		{
		}
	}

	public class CmdTreeSetFocusNode : BrowserCommand
	{
		public CmdTreeSetFocusNode(string treeId, string nodeId)
			: base(treeId, nodeId)
		{
		}
	}
}
