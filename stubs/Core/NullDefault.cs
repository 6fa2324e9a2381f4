// Stand-in for the Welririx host: the framework's values that stand for "not set".
using System;

namespace Welririx.Core
{
	/// <summary>
	/// The values the framework uses for a value that was not set.
	/// </summary>
	public static class NullDefault
	{
		/// <summary>
		/// A string that was not set: the empty string.
		/// </summary>
		public static string StringDefault
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// A date that was not set: DateTime.MinValue.
		/// </summary>
		public static DateTime DateTimeDefault
		{
			get { return DateTime.MinValue; }
		}
	}
}
