// Stand-in for the Welririx host: the reporting product's ad hoc reports and report filters, rows of the sample database.
using System;
using Welririx.Core.Business;

namespace Welririx.Core.Reporting
{
	/// <summary>
	/// An ad hoc report: a query on the table of a component.
	/// </summary>
	public interface IAdhocReport
	{
		int ReportKey { get; set; }
		object ReportName { get; }

		/// <summary>
		/// The moniker of the component the report's rows are.
		/// </summary>
		string TableMoniker { get; }

		Result LoadByKey();
	}

	/// <summary>
	/// A filter of an ad hoc report: a condition on the report's rows.
	/// </summary>
	public interface IAdhocReportFilter
	{
		int ReportFilterKey { set; }

		/// <summary>
		/// The condition; it may use @EmpId, @UserKey, @StartDate and @EndDate.
		/// </summary>
		string PropertyValue { get; }

		Result LoadByKey();
	}

	/// <summary>
	/// An ad hoc report: a row of the AdHocReport table.
	/// </summary>
	internal class AdhocReport : Component, IAdhocReport
	{
		public AdhocReport(object user)
			: base("Welririx.Core.Reporting.AdhocReport", "AdHocReport", "ReportKey", user)
		{
		}

		public int ReportKey
		{
			get { return Convert.ToInt32(KeyValue); }
			set { KeyValue = value; }
		}

		public object ReportName
		{
			get { return this["ReportName"]; }
		}

		public string TableMoniker
		{
			get { return (string)this["TableMoniker"]; }
		}

		/// <summary>
		/// The report's query.
		/// </summary>
		internal string ReportSQL
		{
			get { return (string)this["ReportSQL"]; }
		}
	}

	/// <summary>
	/// A report filter: a row of the AdHocReportFilter table.
	/// </summary>
	internal class AdhocReportFilter : Component, IAdhocReportFilter
	{
		public AdhocReportFilter(object user)
			: base("Welririx.Core.Reporting.AdhocReportFilter", "AdHocReportFilter", "ReportFilterKey", user)
		{
		}

		public int ReportFilterKey
		{
			get { return Convert.ToInt32(KeyValue); }
			set { KeyValue = value; }
		}

		internal string Name
		{
			get { return (string)this["Name"]; }
		}

		public string PropertyValue
		{
			get { return (string)this["PropertyValue"]; }
		}
	}
}
