using System;
using Welririx.UI.Web;

namespace Welririx.Example
{
	/// <summary>
	/// The start: signs in the stand-in user, then hands each browser event read from standard input to the
	/// stand-in host and prints what the browser would be sent.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Host.Start();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line);
				foreach (string sent in Host.Handle(line))
				{
					Console.WriteLine("  " + sent.Replace("\n", "\n  "));
				}
			}
			return 0;
		}
	}
}
