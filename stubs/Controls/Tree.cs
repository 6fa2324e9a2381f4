// Stand-in for the Welririx host: the framework's tree control, its nodes and what the user did in it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A tree of nodes under a root node. Its value is its TreeSelectionState: the node the user last clicked or
	/// expanded, and the nodes checked and unchecked since the last CmdTreeResetStateChangeList.
	/// </summary>
	public class Tree : Control, IValueControl
	{
		private readonly TreeNodeWeb m_RootNode = new TreeNodeWeb();
		private readonly TreeSelectionState m_State = new TreeSelectionState();

		public TreeNodeWeb RootNode
		{
			get { return m_RootNode; }
		}

		public bool ShowRootNode { get; set; }
		public bool CascadeChecks { get; set; }

		/// <summary>
		/// The rule the browser calls when a node is clicked.
		/// </summary>
		public string OnSelectRuleId { get; set; }

		/// <summary>
		/// The tree's selection state. Set from another state, or from text: the id of the node the user clicked.
		/// </summary>
		public object Value
		{
			get { return m_State; }
			set
			{
				TreeSelectionState state = value as TreeSelectionState;
				if (state == null)
				{
					m_State.ActionNodeId = Convert.ToString(value);
				}
				else if (state != m_State)
				{
					m_State.ActionNodeId = state.ActionNodeId;
					m_State.CheckedNodeIds.Clear();
					m_State.CheckedNodeIds.AddRange(state.CheckedNodeIds);
					m_State.UncheckedNodeIds.Clear();
					m_State.UncheckedNodeIds.AddRange(state.UncheckedNodeIds);
				}
			}
		}

		bool IValueControl.Required
		{
			get { return false; }
		}

		/// <summary>
		/// Nodes written in the markup are children of the root node.
		/// </summary>
		protected override void AddParsedSubObject(object obj)
		{
			if (obj is TreeNodeWeb)
			{
				m_RootNode.Children.Add((TreeNodeWeb)obj);
				return;
			}
			base.AddParsedSubObject(obj);
		}

		public override string ToString()
		{
			return "Tree " + ID + " nodes [" + string.Join("; ", m_RootNode.ShownChildren.Select(n => n.ToString())) + "] " + m_State;
		}
	}

	/// <summary>
	/// How a node's check box is ticked. The leanings are for nodes whose children are not loaded yet; a node
	/// leaning both ways is half checked.
	/// </summary>
	[Flags]
	public enum TreeCheckedState
	{
		Unchecked = 0,
		LeaningTowardUnchecked = 1,
		LeaningTowardChecked = 2,
		HalfChecked = LeaningTowardUnchecked | LeaningTowardChecked,
		Checked = 4
	}

	/// <summary>
	/// A node of a tree.
	/// </summary>
	public class TreeNodeWeb
	{
		private readonly List<TreeNodeWeb> m_Children = new List<TreeNodeWeb>();
		private readonly List<MenuCommand> m_ContextMenu = new List<MenuCommand>();

		public TreeNodeWeb()
		{
		}

		public TreeNodeWeb(string nodeId, string displayText)
		{
			NodeId = nodeId;
			DisplayText = displayText;
		}

		public string NodeId { get; set; }
		public string DisplayText { get; set; }
		public string IconUrl { get; set; }
		public bool HasCheckBox { get; set; }
		public TreeCheckedState CheckedState { get; set; }
		public bool MightHaveChildren { get; set; }
		public bool IsInitiallyExpanded { get; set; }

		/// <summary>
		/// The children are shown sorted by their text.
		/// </summary>
		public bool IsSortedByText { get; set; }

		public List<TreeNodeWeb> Children
		{
			get { return m_Children; }
		}

		public List<MenuCommand> ContextMenu
		{
			get { return m_ContextMenu; }
		}

		/// <summary>
		/// The children in the order they are shown.
		/// </summary>
		internal IEnumerable<TreeNodeWeb> ShownChildren
		{
			get { return IsSortedByText ? m_Children.OrderBy(n => n.DisplayText, StringComparer.CurrentCultureIgnoreCase) : (IEnumerable<TreeNodeWeb>)m_Children; }
		}

		/// <summary>
		/// id "text", then its check state, its menu, [+] when it may have children to load, and its children in braces.
		/// </summary>
		public override string ToString()
		{
			string text = NodeId + " \"" + DisplayText + "\"";
			if (HasCheckBox)
			{
				text += " " + CheckedState;
			}
			if (m_ContextMenu.Count > 0)
			{
				text += " menu [" + string.Join("; ", m_ContextMenu.Select(m => m.ToString())) + "]";
			}
			if (m_Children.Count > 0)
			{
				text += " {" + string.Join("; ", ShownChildren.Select(n => n.ToString())) + "}";
			}
			else if (MightHaveChildren)
			{
				text += " [+]";
			}
			return text;
		}
	}

	/// <summary>
	/// What the user did in a tree: the node clicked or expanded last, and the nodes checked and unchecked.
	/// </summary>
	public class TreeSelectionState
	{
		private readonly List<string> m_CheckedNodeIds = new List<string>();
		private readonly List<string> m_UncheckedNodeIds = new List<string>();

		public string ActionNodeId { get; set; }

		public List<string> CheckedNodeIds
		{
			get { return m_CheckedNodeIds; }
		}

		public List<string> UncheckedNodeIds
		{
			get { return m_UncheckedNodeIds; }
		}

		public override string ToString()
		{
			return "action \"" + ActionNodeId + "\" checked [" + string.Join(", ", m_CheckedNodeIds) + "] unchecked [" + string.Join(", ", m_UncheckedNodeIds) + "]";
		}
	}
}
