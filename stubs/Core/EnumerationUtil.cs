// Stand-in for the Welririx host: the framework's reading of an enumeration value from its name.
using System;

namespace Welririx.Core
{
	/// <summary>
	/// Enumeration values from text.
	/// </summary>
	public static class EnumerationUtil
	{
		/// <summary>
		/// The member of T named (or numbered) by the text, ignoring case; the default member for empty text.
		/// </summary>
		public static T GetValue<T>(string value) where T : struct
		{
			if (string.IsNullOrEmpty(value))
			{
				return default(T);
			}
			return (T)Enum.Parse(typeof(T), value.Trim(), true);
		}
	}
}
