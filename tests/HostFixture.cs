using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.MyWelririx.Tests
{
	/// <summary>
	/// Drives the stand-in host as the example does: a new run, then browser event lines.
	/// </summary>
	public abstract class HostTests
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so each test starts on a fresh host run.
		/// </summary>
		protected HostTests()
		{
			Host.Start();
		}

		/// <summary>
		/// Handles each line and returns everything the browser was sent, one text.
		/// </summary>
		protected static string Send(params string[] lines)
		{
			List<string> sent = new List<string>();
			foreach (string line in lines)
			{
				sent.AddRange(Host.Handle(line));
			}
			// Output of all lines is joined with newlines, so a test can assert on text that spans
			// two sent commands.
			return string.Join("\n", sent);
		}
	}
}
