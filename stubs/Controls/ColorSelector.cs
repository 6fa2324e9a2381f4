// Stand-in for the Welririx host: the framework's color selector.
using System;
using System.Drawing;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// Picks a color; its value is a System.Drawing.Color, or null while none is picked.
	/// </summary>
	public class ColorSelector : Control, IValueControl
	{
		public Color ColorValue { get; set; }

		public bool Required { get; set; }

		/// <summary>
		/// The color, null when none. Set from a Color, or from text: "#RRGGBB" or a color name.
		/// </summary>
		public object Value
		{
			get { return ColorValue.IsEmpty ? null : (object)ColorValue; }
			set { ColorValue = value is Color ? (Color)value : Parse(Convert.ToString(value)); }
		}

		private Color Parse(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return Color.Empty;
			}
			text = text.Trim();
			Color color = Color.Empty;
			try
			{
				color = ColorTranslator.FromHtml(text);
			}
			catch (Exception)
			{
			}
			if (color.IsEmpty || (!text.StartsWith("#") && !color.IsKnownColor))
			{
				throw new FormatException("ColorSelector " + ID + " takes #RRGGBB or a color name, not \"" + text + "\".");
			}
			return color;
		}

		public override string ToString()
		{
			return "ColorSelector " + ID + " = " + (ColorValue.IsEmpty ? "(none)" : ColorTranslator.ToHtml(ColorValue));
		}
	}
}
