// Stand-in for the Welririx host: the value of a menu item picked in a sub-menu, as the browser sends it.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A menu item picked in a sub-menu: the sub-menu's id and the item's value. The browser sends it as text,
	/// "sub-menu id|item value" (for the dashboards menu: "family name|dashboard title"), read by its TypeConverter.
	/// </summary>
	[TypeConverter(typeof(MenuValueConverter))]
	public class MenuValue
	{
		internal const char Separator = '|';

		internal MenuValue(string subMenuId, string itemValue)
		{
			SubMenuId = subMenuId;
			ItemValue = itemValue;
		}

		public string SubMenuId { get; private set; }
		public string ItemValue { get; private set; }

		public override string ToString()
		{
			return SubMenuId + Separator + ItemValue;
		}
	}

	/// <summary>
	/// Reads a MenuValue from "sub-menu id|item value"; the item value is all that follows the first '|'.
	/// </summary>
	internal sealed class MenuValueConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null)
			{
				return base.ConvertFrom(context, culture, value);
			}
			int at = text.IndexOf(MenuValue.Separator);
			if (at < 0)
			{
				throw new FormatException("A menu value is \"sub-menu id" + MenuValue.Separator + "item value\", not \"" + text + "\".");
			}
			return new MenuValue(text.Substring(0, at), text.Substring(at + 1));
		}
	}
}
