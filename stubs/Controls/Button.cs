// Stand-in for the Welririx host: the framework's image button and the commands of its context menu.
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// An image button; a click runs its script, and it may carry a context menu.
	/// </summary>
	public class Button : Control
	{
		private readonly List<MenuCommand> m_ContextMenu = new List<MenuCommand>();

		public string ButtonText { get; set; }
		public string JavaScriptRule { get; set; }
		public string UpImageUrl { get; set; }
		public string OverImageUrl { get; set; }

		public List<MenuCommand> ContextMenu
		{
			get { return m_ContextMenu; }
		}

		public override string ToString()
		{
			return "Button " + ID + " \"" + ButtonText + "\"" + (m_ContextMenu.Count == 0 ? "" : " menu [" + string.Join("; ", m_ContextMenu.Select(c => c.ToString())) + "]");
		}
	}

	/// <summary>
	/// A command of a menu: a rule of an applet on the server (with a parameter) or a script in the browser.
	/// </summary>
	public class MenuCommand
	{
		public MenuCommand()
		{
		}

		public MenuCommand(string text, string serverRule)
		{
			DisplayText = text;
			ServerRule = serverRule;
		}

		public string DisplayText { get; set; }
		public string AppletMoniker { get; set; }
		public string ServerRule { get; set; }
		public string ServerRuleParameter { get; set; }
		public string ClientRule { get; set; }

		/// <summary>
		/// Text -> Rule(parameter), or Text -> the client script.
		/// </summary>
		public override string ToString()
		{
			return DisplayText + " -> " + (ServerRule != null ? ServerRule + "(" + ServerRuleParameter + ")" : ClientRule);
		}
	}
}
