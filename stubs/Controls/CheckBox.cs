// Stand-in for the Welririx host: the framework's check box.
using System;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A check box; its value is a bool.
	/// </summary>
	public class CheckBox : Control, IValueControl
	{
		public bool Checked { get; set; }

		public bool IsVisible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		public bool Required { get; set; }

		/// <summary>
		/// Checked, as a bool. Set from a bool or from the text true/false, yes/no, on/off, 1/0.
		/// </summary>
		public object Value
		{
			get { return Checked; }
			set { Checked = ToBool(value); }
		}

		private bool ToBool(object value)
		{
			if (value == null || value is bool)
			{
				return value != null && (bool)value;
			}
			switch (Convert.ToString(value).Trim().ToLowerInvariant())
			{
				case "true":
				case "yes":
				case "on":
				case "1":
					return true;
				case "false":
				case "no":
				case "off":
				case "0":
				case "":
					return false;
				default:
					throw new FormatException("CheckBox " + ID + " takes true or false, not \"" + value + "\".");
			}
		}

		public override string ToString()
		{
			return "CheckBox " + ID + " = " + (Checked ? "true" : "false") + (Visible ? "" : " (hidden)");
		}
	}
}
