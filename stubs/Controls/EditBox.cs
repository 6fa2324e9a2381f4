// Stand-in for the Welririx host: the framework's edit box, a text box typed by its DataType.
using System;
using System.Globalization;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A text box whose value has a data type: "text" (a string), "int" or "double". Empty gives null.
	/// </summary>
	public class EditBox : Control, IValueControl
	{
		private string m_DataType = "text";

		public string Text { get; set; }

		/// <summary>
		/// "text", "int" or "double".
		/// </summary>
		public string DataType
		{
			get { return m_DataType; }
			set { m_DataType = string.IsNullOrEmpty(value) ? "text" : value.ToLowerInvariant(); }
		}

		public bool Required { get; set; }

		/// <summary>
		/// The text as a value of the data type: null when empty or not a number of that type. Set from a string
		/// (what the user typed, which must be of the type) or from a value.
		/// </summary>
		public object Value
		{
			get
			{
				object value;
				return TryParse(Text, out value) ? value : null;
			}
			set
			{
				string text = value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : Convert.ToString(value);
				object parsed;
				if (!TryParse(text, out parsed))
				{
					throw new FormatException("EditBox " + ID + " takes " + (m_DataType == "int" ? "an int" : "a " + m_DataType) + ", not \"" + text + "\".");
				}
				Text = text;
			}
		}

		/// <summary>
		/// Reads text as the data type; empty text reads as null.
		/// </summary>
		private bool TryParse(string text, out object value)
		{
			value = null;
			if (string.IsNullOrWhiteSpace(text))
			{
				return true;
			}
			if (m_DataType == "int")
			{
				int number;
				bool ok = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
					|| int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out number);
				value = number;
				return ok;
			}
			if (m_DataType == "double")
			{
				double number;
				bool ok = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
					|| double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number);
				value = number;
				return ok;
			}
			value = text;
			return true;
		}

		public override string ToString()
		{
			return "EditBox " + ID + " = \"" + Text + "\"";
		}
	}
}
