// Stand-in for the Welririx host: the framework's layout controls (group box, label, navigation bar, splitter).
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A box with a title bar (holding header buttons, by client id) around its child controls.
	/// </summary>
	public class GroupBox : WebControl, IPersonalizable
	{
		private readonly List<string> m_HeaderButtons = new List<string>();

		public GroupBox()
			: base(HtmlTextWriterTag.Div)
		{
		}

		public string GroupBoxTitle { get; set; }
		public bool CanMinimize { get; set; }
		public bool FixedSize { get; set; }
		public bool RemoveContentPadding { get; set; }

		/// <summary>
		/// Client ids of the buttons shown in the title bar.
		/// </summary>
		public List<string> HeaderButtons
		{
			get { return m_HeaderButtons; }
		}

		public override string ToString()
		{
			return "GroupBox " + ID + " \"" + GroupBoxTitle + "\"";
		}
	}

	/// <summary>
	/// A text on the page.
	/// </summary>
	public class Label : Control, ITextControl
	{
		public string Text { get; set; }

		public override string ToString()
		{
			return "Label " + ID + " \"" + Text + "\"";
		}
	}

	/// <summary>
	/// The page's navigation bar.
	/// </summary>
	public class NavigationBar : Control
	{
		public override string ToString()
		{
			return "NavigationBar " + ID;
		}
	}

	/// <summary>
	/// Splits a page into two resizable panes (its children).
	/// </summary>
	public class Splitter : Control, IPersonalizable
	{
		public override string ToString()
		{
			return "Splitter " + ID;
		}
	}
}
