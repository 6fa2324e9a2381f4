// Stand-in for the Welririx host: the GIS product's map queries, stored and run on the sample database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Reporting;
using Welririx.GISLib;

namespace Welririx.GISLib
{
	/// <summary>
	/// Marks a component whose rows can be drawn on a map.
	/// </summary>
	public interface IGISComponent
	{
	}
}

namespace Welririx.GIS
{
	/// <summary>
	/// What a map query runs: its own SQL statement, or an ad hoc report.
	/// </summary>
	public enum QueryType
	{
		SQLQuery,
		AdHocReport
	}

	/// <summary>
	/// A query whose rows are drawn on the map: a SQL statement on a map component, or an ad hoc report with a filter.
	/// </summary>
	public interface IMapQuery : IComponent
	{
		IAdhocReport AdHocReport { get; }
		IAdhocReportFilter AdHocReportFilter { get; }
		bool AllowsDateFiltering { get; }
		bool IsSystem { get; set; }
		int MapQueryKey { set; }
		QueryType QueryType { get; }

		Result Add();
		Result Update();

		/// <summary>
		/// Deletes the query; system queries cannot be deleted.
		/// </summary>
		Result Delete();

		/// <summary>
		/// Checks that the query runs and that its rows are of a map component.
		/// </summary>
		Result ValidateQuery();

		Result Execute(DateTime start, DateTime end, out List<IComponent> components);
		Result Execute(out List<IComponent> components);
	}

	/// <summary>
	/// All map queries.
	/// </summary>
	public interface IMapQueryCollection
	{
		/// <summary>
		/// Reads the queries into the pager (a new one when null).
		/// </summary>
		Result GetQueries(ref DataTablePager pager);
	}

	/// <summary>
	/// A map query: a row of the MapQuery table. Its properties are what the query's form shows.
	/// </summary>
	internal class MapQuery : Component, IMapQuery
	{
		private readonly AdhocReport m_Report;
		private readonly AdhocReportFilter m_Filter;

		public MapQuery(object user)
			: base("Welririx.GIS.MapQuery", "MapQuery", "MapQueryKey", user)
		{
			m_Report = new AdhocReport(user);
			m_Filter = new AdhocReportFilter(user);
			QueryType = QueryType.SQLQuery;
			AllowsDateFiltering = false;
			IsSystem = false;
		}

		public int MapQueryKey
		{
			get { return Convert.ToInt32(KeyValue); }
			set { KeyValue = value; }
		}

		public string Name
		{
			get { return (string)this["Name"]; }
			set { this["Name"] = value; }
		}

		public string Description
		{
			get { return (string)this["Description"]; }
			set { this["Description"] = value; }
		}

		public int AccessID
		{
			get { return Convert.ToInt32(this["AccessID"]); }
			set { this["AccessID"] = value; }
		}

		/// <summary>
		/// The moniker of the map component the rows of a SQL query are.
		/// </summary>
		public string ComponentMoniker
		{
			get { return (string)this["ComponentMoniker"]; }
			set { this["ComponentMoniker"] = value; }
		}

		public string MapSymbol
		{
			get { return (string)this["MapSymbol"]; }
			set { this["MapSymbol"] = value; }
		}

		public QueryType QueryType
		{
			get { return (QueryType)Enum.Parse(typeof(QueryType), (string)this["QueryType"]); }
			set { this["QueryType"] = value.ToString(); }
		}

		public bool AllowsDateFiltering
		{
			get { return Convert.ToInt32(this["AllowsDateFiltering"]) != 0; }
			set { this["AllowsDateFiltering"] = value ? 1 : 0; }
		}

		public bool IsSystem
		{
			get { return Convert.ToInt32(this["IsSystem"]) != 0; }
			set { this["IsSystem"] = value ? 1 : 0; }
		}

		/// <summary>
		/// The SQL statement of a SQL query; it may use @EmpId, @UserKey, @StartDate and @EndDate.
		/// </summary>
		public string SQLText
		{
			get { return (string)this["SQLText"]; }
			set { this["SQLText"] = value; }
		}

		/// <summary>
		/// The date column that the date window applies to.
		/// </summary>
		public string DateFilter
		{
			get { return (string)this["DateFilter"]; }
			set { this["DateFilter"] = value; }
		}

		public string OrderBy
		{
			get { return (string)this["OrderBy"]; }
			set { this["OrderBy"] = value; }
		}

		public IAdhocReport AdHocReport
		{
			get { return m_Report; }
		}

		public IAdhocReportFilter AdHocReportFilter
		{
			get { return m_Filter; }
		}

		/// <summary>
		/// The name of the query's ad hoc report, as its form shows it.
		/// </summary>
		public string AdHocReportName
		{
			get { return m_Report.ReportKey > 1 && !m_Report.LoadByKey().IsNoDataFound ? (string)m_Report.ReportName : null; }
		}

		/// <summary>
		/// The name of the query's report filter, as its form shows it.
		/// </summary>
		public string AdHocReportFilterName
		{
			get { return m_Filter.ReportFilterKey > 0 && !m_Filter.LoadByKey().IsNoDataFound ? m_Filter.Name : null; }
		}

		public override Result LoadByKey()
		{
			Result res = base.LoadByKey();
			m_Report.ReportKey = Convert.ToInt32(this["AdHocReportKey"]);
			m_Filter.ReportFilterKey = Convert.ToInt32(this["AdHocReportFilterKey"]);
			return res;
		}

		public override Result CopyFrom(object source, bool copyKey, bool copyChildren)
		{
			Result res = base.CopyFrom(source, copyKey, copyChildren);
			MapQuery other = source as MapQuery;
			if (res.IsSuccess && copyChildren)
			{
				m_Report.ReportKey = other.m_Report.ReportKey;
				m_Filter.ReportFilterKey = other.m_Filter.ReportFilterKey;
			}
			return res;
		}

		public Result Add()
		{
			Result res = Result.Success;
			this["AdHocReportKey"] = m_Report.ReportKey;
			this["AdHocReportFilterKey"] = m_Filter.ReportFilterKey;
			res += Insert();
			return res;
		}

		public Result Update()
		{
			Result res = Result.Success;
			this["AdHocReportKey"] = m_Report.ReportKey;
			this["AdHocReportFilterKey"] = m_Filter.ReportFilterKey;
			res += UpdateRow();
			return res;
		}

		public Result Delete()
		{
			Result res = Result.Success;
			if (IsSystem)
			{
				res += new Result(this, 6015, ResultSeverity.Error, "The system map query " + Name + " cannot be deleted.");
			}
			else
			{
				res += DeleteRow();
			}
			return res;
		}

		public Result ValidateQuery()
		{
			Result res = Result.Success;
			string moniker;
			string sql;
			res += Compose(AllowsDateFiltering, out moniker, out sql);
			if (res.IsSuccess)
			{
				try
				{
					SampleDatabase.Select("SELECT * FROM (" + sql + ") LIMIT 0", Parameters(DateTime.Now, DateTime.Now));
				}
				catch (DbException ex)
				{
					res += Failure(ex);
				}
			}
			if (res.IsSuccess)
			{
				IComponent component = null;
				try
				{
					component = Components.New(moniker, User);
				}
				catch (ArgumentException)
				{
				}
				if (!(component is IGISComponent))
				{
					res += new Result(this, 6014, ResultSeverity.Error, (moniker ?? "(no component)") + " is not a map component.");
				}
			}
			return res;
		}

		public Result Execute(DateTime start, DateTime end, out List<IComponent> components)
		{
			return Run(true, start, end, out components);
		}

		public Result Execute(out List<IComponent> components)
		{
			return Run(false, DateTime.Now, DateTime.Now, out components);
		}

		/// <summary>
		/// Runs the query; each row becomes a component of the query's map component.
		/// </summary>
		private Result Run(bool dateWindow, DateTime start, DateTime end, out List<IComponent> components)
		{
			Result res = Result.Success;
			components = new List<IComponent>();
			string moniker;
			string sql;
			res += Compose(dateWindow, out moniker, out sql);
			if (res.IsSuccess)
			{
				try
				{
					foreach (DataRow row in SampleDatabase.Select(sql, Parameters(start, end)).Rows)
					{
						Component component = (Component)Components.New(moniker, User);
						component.Fill(row);
						components.Add(component);
					}
				}
				catch (DbException ex)
				{
					res += Failure(ex);
				}
				catch (ArgumentException ex)
				{
					res += new Result(this, 6014, ResultSeverity.Error, ex.Message);
				}
			}
			return res;
		}

		/// <summary>
		/// The statement the query runs and the moniker of the components its rows are. A SQL query gets the
		/// date window on its date column (when it allows date filtering) and its order; an ad hoc query runs
		/// its report with the filter.
		/// </summary>
		private Result Compose(bool dateWindow, out string moniker, out string sql)
		{
			Result res = Result.Success;
			moniker = ComponentMoniker;
			sql = null;
			if (QueryType == QueryType.AdHocReport)
			{
				if (m_Report.ReportKey <= 1 || m_Report.LoadByKey().IsNoDataFound)
				{
					res += new Result(this, 6013, ResultSeverity.Error, "The map query has no ad hoc report.");
				}
				else
				{
					moniker = m_Report.TableMoniker;
					sql = m_Report.ReportSQL;
					if (m_Filter.ReportFilterKey > 0 && !m_Filter.LoadByKey().IsNoDataFound)
					{
						sql = "SELECT * FROM (" + sql + ") WHERE " + m_Filter.PropertyValue;
					}
				}
			}
			else if (string.IsNullOrEmpty(SQLText))
			{
				res += new Result(this, 6012, ResultSeverity.Error, "The map query has no SQL statement.");
			}
			else
			{
				sql = "SELECT * FROM (" + SQLText.Trim().TrimEnd(';') + ")";
				if (dateWindow && AllowsDateFiltering && !string.IsNullOrEmpty(DateFilter))
				{
					sql += " WHERE " + DateFilter + " BETWEEN @StartDate AND @EndDate";
				}
				if (!string.IsNullOrEmpty(OrderBy))
				{
					sql += " ORDER BY " + OrderBy;
				}
			}
			return res;
		}

		/// <summary>
		/// The values a query may use: the user's employee id and name, and the date window.
		/// </summary>
		private Dictionary<string, object> Parameters(DateTime start, DateTime end)
		{
			return new Dictionary<string, object>
			{
				{ "EmpId", User != null && User.Employee != null ? User.Employee.EmployeeID : null },
				{ "UserKey", User != null ? User.UserName : null },
				{ "StartDate", start },
				{ "EndDate", end }
			};
		}
	}

	/// <summary>
	/// All map queries, system and user ones, three a page.
	/// </summary>
	internal class MapQueryCollection : ComponentCollection, IMapQueryCollection
	{
		public MapQueryCollection(object user)
			: base("Welririx.GIS.MapQueryCollection", "MapQuery", user)
		{
		}

		protected override object NewItem(DataRow row)
		{
			MapQuery query = new MapQuery(User);
			query.Fill(row);
			return query;
		}

		public Result GetQueries(ref DataTablePager pager)
		{
			Result res = Result.Success;
			if (pager == null)
			{
				pager = new DataTablePager("SELECT MapQueryKey, Name, Description, QueryType, MapSymbol, IsSystem FROM MapQuery ORDER BY Name", null, 3);
			}
			try
			{
				pager.RefreshPage();
			}
			catch (DbException ex)
			{
				res += Failure(ex);
			}
			return res;
		}
	}
}
