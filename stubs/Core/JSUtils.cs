// Stand-in for the Welririx host: the framework's helpers for script sent to the browser.
using System.Text;

namespace Welririx.Core
{
	/// <summary>
	/// Helpers for writing JavaScript.
	/// </summary>
	public static class JSUtils
	{
		/// <summary>
		/// The text as a single-quoted JavaScript string literal; null gives null.
		/// </summary>
		public static string Quote(string s)
		{
			if (s == null)
			{
				return "null";
			}
			StringBuilder text = new StringBuilder("'");
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': text.Append("\\\\"); break;
					case '\'': text.Append("\\'"); break;
					case '\n': text.Append("\\n"); break;
					case '\r': text.Append("\\r"); break;
					default: text.Append(c); break;
				}
			}
			return text.Append('\'').ToString();
		}
	}
}
