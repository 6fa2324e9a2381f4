// Stand-in for the Welririx host: the framework's ordering of My Welririx items by their display order.
using System.Collections;
using Welririx.UI.Web.Controls;

namespace Welririx.Core
{
	/// <summary>
	/// Orders My Welririx items front first: the higher DisplayOrder comes first (an item brought to the front gets
	/// the highest order), so numbering them down from the top after sorting keeps their order.
	/// </summary>
	public class OrderComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return ((MyWelririxItemUserConfig)y).DisplayOrder.CompareTo(((MyWelririxItemUserConfig)x).DisplayOrder);
		}
	}
}
