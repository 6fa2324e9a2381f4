// Stand-in for the Welririx host: the framework's extension methods on strings.
using System;
using System.Globalization;

namespace Welririx.Core
{
	/// <summary>
	/// Conversions of text, as extension methods on string.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// The text as an int; empty text gives 0.
		/// </summary>
		public static int CastToInt(this string s)
		{
			return Converter.CastToInt(s);
		}

		/// <summary>
		/// True for "true", "yes", "on" and "1" (any case); false for anything else.
		/// </summary>
		public static bool StringToBoolean(this string s)
		{
			string text = (s ?? "").Trim().ToLowerInvariant();
			return text == "true" || text == "yes" || text == "on" || text == "1";
		}
	}
}
