// Stand-in for the Welririx host: the GIS product's map applets (map browser, main map), which only record what they were given.
using System;
using System.Data;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.GIS
{
	/// <summary>
	/// The map browser, which can replace My Welririx as the home page. It records what it was given.
	/// </summary>
	public class BrowserApplet : ChildVisualApplet
	{
		public Result InitView(bool showCloseButton)
		{
			Result res = Result.Success;
			res += OpenMessageBox("Map browser (stand-in) opened" + (showCloseButton ? " with a close button" : ""), CmdShowMessageBox.MessageBoxType.Information);
			return res;
		}

		/// <summary>
		/// The user closes the map browser.
		/// </summary>
		public Result OnClose()
		{
			return CloseModalView();
		}
	}

	/// <summary>
	/// The main map, opened to draw the rows of a query with a map drawer. It records what it was given; closing
	/// it calls its opener back with the number of rows drawn.
	/// </summary>
	public class MainMapApplet : ChildVisualApplet
	{
		private const string RowsState = "Rows";

		public Result InitView(DataSet rows, string mapDrawerMoniker)
		{
			Result res = Result.Success;
			int count = rows.Tables.Count == 0 ? 0 : rows.Tables[0].Rows.Count;
			SaveStateValue(RowsState, count);
			res += OpenMessageBox("Main map (stand-in): drawing " + count + " rows with " + mapDrawerMoniker, CmdShowMessageBox.MessageBoxType.Information);
			return res;
		}

		/// <summary>
		/// The user closes the map; the opener is called back with the number of rows drawn.
		/// </summary>
		public Result OnClose()
		{
			return CloseModalView(true, GetStateValue(RowsState));
		}
	}
}
