// Stand-in for the Welririx host: the framework's drop-down box and its items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A drop-down box; its value is the value of the selected item. Its items come from DropDownItem elements of
	/// the markup or from code.
	/// </summary>
	public class DropDownBox : Control, IValueControl
	{
		private readonly List<DropDownItem> m_Items = new List<DropDownItem>();
		private string m_Selected;

		public List<DropDownItem> Items
		{
			get { return m_Items; }
		}

		/// <summary>
		/// The value selected while nothing else is.
		/// </summary>
		public string DefaultValue { get; set; }

		/// <summary>
		/// The item that stands for no choice, selected when neither a value nor the default value is.
		/// </summary>
		public DropDownItem NoneValue { get; set; }

		public string SelectedValue
		{
			get { return (string)Value; }
			set { m_Selected = value; }
		}

		public bool Required { get; set; }

		/// <summary>
		/// The selected value, else the default value, else the none item's value, else the first item's.
		/// Set by an item's value or text; a value that no item has is refused while the box has items.
		/// </summary>
		public object Value
		{
			get
			{
				if (m_Selected != null)
				{
					return m_Selected;
				}
				if (DefaultValue != null)
				{
					return DefaultValue;
				}
				if (NoneValue != null)
				{
					return NoneValue.Value;
				}
				return m_Items.Count > 0 ? m_Items[0].Value : null;
			}
			set
			{
				string text = Convert.ToString(value, CultureInfo.InvariantCulture);
				if (string.IsNullOrEmpty(text))
				{
					m_Selected = null;
					return;
				}
				DropDownItem item = m_Items.FirstOrDefault(i => i.Value == text) ?? m_Items.FirstOrDefault(i => i.Text == text);
				if (item == null && m_Items.Count > 0)
				{
					throw new ArgumentException("DropDownBox " + ID + " has no item \"" + text + "\".");
				}
				m_Selected = item == null ? text : item.Value;
			}
		}

		/// <summary>
		/// Takes the DropDownItem elements of the markup as items.
		/// </summary>
		protected override void AddParsedSubObject(object obj)
		{
			if (obj is DropDownItem)
			{
				m_Items.Add((DropDownItem)obj);
			}
			else
			{
				base.AddParsedSubObject(obj);
			}
		}

		public override string ToString()
		{
			return "DropDownBox " + ID + " = \"" + Value + "\" [" + string.Join(", ", m_Items.Select(i => "\"" + i.Value + "\"")) + "]"
				+ (Visible ? "" : " (hidden)");
		}
	}

	/// <summary>
	/// An item of a drop-down box: the text shown and the value it stands for.
	/// </summary>
	public class DropDownItem
	{
		/// <summary>
		/// For the markup, which sets Text and Value.
		/// </summary>
		public DropDownItem()
		{
		}

		public DropDownItem(string text, string value, string imageUrl)
		{
			Text = text;
			Value = value;
			ImageUrl = imageUrl;
		}

		public string Text { get; set; }
		public string Value { get; set; }
		public string ImageUrl { get; set; }

		public override string ToString()
		{
			return Text;
		}
	}
}
