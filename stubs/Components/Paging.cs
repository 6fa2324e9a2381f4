// Stand-in for the Welririx host: the framework's paged data tables, filled from the sample database.
using System;
using System.Collections.Generic;
using System.Data;

namespace Welririx.Core.Data.Paging
{
	/// <summary>
	/// A source of rows shown one page at a time.
	/// </summary>
	public interface IPager
	{
		bool IsPagingEnabled { get; }

		/// <summary>
		/// Reads the current page again from the database.
		/// </summary>
		void RefreshPage();
	}

	/// <summary>
	/// Names the pager that read a page.
	/// </summary>
	public class PagerEventArgs : EventArgs
	{
		public PagerEventArgs(object pager)
		{
			Pager = pager;
		}

		public object Pager { get; private set; }
	}

	/// <summary>
	/// A data table holding one page of a query's rows (all of them when the page size is 0).
	/// </summary>
	public class DataTablePager : DataTable, IPager
	{
		private readonly string m_Sql;
		private readonly IDictionary<string, object> m_Parameters;
		private readonly int m_PageSize;

		/// <summary>
		/// Raised after a page was read, so that added columns can be filled.
		/// </summary>
		public event EventHandler<PagerEventArgs> AfterPage;

		/// <summary>
		/// For DataTable.Clone and Copy, which create the same type.
		/// </summary>
		private DataTablePager()
		{
		}

		internal DataTablePager(string sql, IDictionary<string, object> parameters, int pageSize)
		{
			m_Sql = sql;
			m_Parameters = parameters;
			m_PageSize = pageSize;
		}

		public bool IsPagingEnabled
		{
			get { return m_PageSize > 0; }
		}

		/// <summary>
		/// The page read, from 0; the browser's paging sets it.
		/// </summary>
		internal int PageIndex { get; set; }

		/// <summary>
		/// Reads the current page again; columns added to the table are kept.
		/// </summary>
		public void RefreshPage()
		{
			Rows.Clear();
			SampleDatabase.Fill(this, m_PageSize > 0 ? "SELECT * FROM (" + m_Sql + ") LIMIT " + m_PageSize + " OFFSET " + PageIndex * m_PageSize : m_Sql, m_Parameters);
			if (AfterPage != null)
			{
				AfterPage(this, new PagerEventArgs(this));
			}
		}

		/// <summary>
		/// Marks the rows as unchanged.
		/// </summary>
		public void SetClean()
		{
			AcceptChanges();
		}
	}
}
