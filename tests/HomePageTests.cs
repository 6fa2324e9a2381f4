using Xunit;

namespace Welririx.MyWelririx.Tests
{
	public class HomePageTests : HostTests
	{
		[Fact]
		public void OpenShowsTheVisibleItemsOfTheUser()
		{
			string sent = Send("open Welririx.MyWelririx.MyWelririxApplet");
			string page = Send("show");

			Assert.Contains("View MyWelririxPage.aspx", sent);
			Assert.Contains("title \"My Welririx\"", page);
			Assert.Contains("Dashboard dbbacklog", page);
			Assert.Contains("Grid gridmywork", page);
			Assert.Contains("<IFRAME", page);
			Assert.DoesNotContain("Capital Projects", page);
		}
	}
}
