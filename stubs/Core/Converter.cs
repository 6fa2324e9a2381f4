// Stand-in for the Welririx host: the framework's conversion of a loosely typed value to an int.
using System;
using System.Globalization;

namespace Welririx.Core
{
	/// <summary>
	/// Conversions of values read from grids, rows and event arguments.
	/// </summary>
	public static class Converter
	{
		/// <summary>
		/// The value as an int: null, DBNull and empty text give 0; text is read in the invariant culture.
		/// </summary>
		public static int CastToInt(object value)
		{
			if (value == null || value is DBNull || (value is string && ((string)value).Trim().Length == 0))
			{
				return 0;
			}
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}
	}
}
