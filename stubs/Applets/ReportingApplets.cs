// Stand-in for the Welririx host: the reporting product's ad hoc report popups and report viewer, on the sample reports.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.Reporting
{
	/// <summary>
	/// Lets the user pick an ad hoc report: it lists the reports, and OnSelect closes it with the report's key.
	/// </summary>
	public class AdHocReportPopupApplet : ChildVisualApplet
	{
		public Result InitView(bool selectMode)
		{
			Result res = Result.Success;
			res += OpenMessageBox("Ad hoc report popup (stand-in), pick with OnSelect <key>: "
				+ List("SELECT ReportKey, ReportName FROM AdHocReport ORDER BY ReportKey", null), CmdShowMessageBox.MessageBoxType.Information);
			return res;
		}

		/// <summary>
		/// The user picks a report; the opener is called back with its key.
		/// </summary>
		public Result OnSelect(int reportKey)
		{
			Result res = Result.Success;
			AdhocReport report = new AdhocReport(CurrentUser);
			report.ReportKey = reportKey;
			res += report.LoadByKey();
			if (res.IsNoDataFound)
			{
				res += new Result(this, 2003, ResultSeverity.Error, "There is no ad hoc report " + reportKey + ".");
			}
			else if (res.IsSuccess)
			{
				res += CloseModalView(true, reportKey);
			}
			return res;
		}

		public Result OnCancel()
		{
			return CloseModalView();
		}

		/// <summary>
		/// "key name" of each row of a query, separated by semicolons.
		/// </summary>
		internal static string List(string sql, IDictionary<string, object> parameters)
		{
			return string.Join("; ", SampleDatabase.Select(sql, parameters).Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1]));
		}
	}

	/// <summary>
	/// Lets the user pick a filter of a report: it lists the report's filters, and OnSelect closes it with the filter's key.
	/// </summary>
	public class AdHocReportFilterPopupApplet : ChildVisualApplet
	{
		private const string ReportKeyState = "ReportKey";

		public Result InitView(int reportKey)
		{
			Result res = Result.Success;
			SaveStateValue(ReportKeyState, reportKey);
			res += OpenMessageBox("Report filter popup (stand-in) for report " + reportKey + ", pick with OnSelect <key>: "
				+ AdHocReportPopupApplet.List("SELECT ReportFilterKey, Name || ' (' || PropertyValue || ')' FROM AdHocReportFilter WHERE ReportKey = @report ORDER BY ReportFilterKey",
					new Dictionary<string, object> { { "report", reportKey } }), CmdShowMessageBox.MessageBoxType.Information);
			return res;
		}

		/// <summary>
		/// The user picks a filter of the report; the opener is called back with its key.
		/// </summary>
		public Result OnSelect(int reportFilterKey)
		{
			Result res = Result.Success;
			DataTable rows = SampleDatabase.Select("SELECT ReportFilterKey FROM AdHocReportFilter WHERE ReportFilterKey = @filter AND ReportKey = @report",
				new Dictionary<string, object> { { "filter", reportFilterKey }, { "report", GetStateValue(ReportKeyState) } });
			if (rows.Rows.Count == 0)
			{
				res += new Result(this, 2004, ResultSeverity.Error, "Report " + GetStateValue(ReportKeyState) + " has no filter " + reportFilterKey + ".");
			}
			else
			{
				res += CloseModalView(true, reportFilterKey);
			}
			return res;
		}

		public Result OnCancel()
		{
			return CloseModalView();
		}
	}

	/// <summary>
	/// The report viewer: runs an ad hoc report and tells how many rows it gave.
	/// </summary>
	public class AdhocReportingApplet : ChildVisualApplet
	{
		public Result InitView(int reportKey, bool preview)
		{
			Result res = Result.Success;
			AdhocReport report = new AdhocReport(CurrentUser);
			report.ReportKey = reportKey;
			res += report.LoadByKey();
			if (res.IsNoDataFound)
			{
				res += new Result(this, 2003, ResultSeverity.Error, "There is no ad hoc report " + reportKey + ".");
			}
			else if (res.IsSuccess)
			{
				int count = SampleDatabase.Select(report.ReportSQL, null).Rows.Count;
				res += OpenMessageBox("Report viewer (stand-in): " + report.ReportName + ", " + count + " rows", CmdShowMessageBox.MessageBoxType.Information);
			}
			return res;
		}

		public Result OnClose()
		{
			return CloseModalView();
		}
	}
}
