// Stand-in for the Welririx host: the framework's data grid and its columns. The rows it shows are held by its
// GridState (GridState.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A grid of rows. Its columns come from GridColumn elements of the markup and from the columns of its data;
	/// its value is its GridState, which holds the data and what the user did to it.
	/// </summary>
	public class Grid : WebControl, IValueControl, IPersonalizable
	{
		private readonly GridColumnCollection m_Columns = new GridColumnCollection();
		private readonly GridState m_State;

		public Grid()
			: base(HtmlTextWriterTag.Div)
		{
			m_State = new GridState(this);
			CanAdd = true;
			CanEdit = true;
			CanDelete = true;
		}

		public string Title { get; set; }
		public string TitleContainerId { get; set; }
		public bool CanAdd { get; set; }

		/// <summary>
		/// Whether the user may change cells (columns that cannot be updated excepted).
		/// </summary>
		public bool CanEdit { get; set; }

		public bool CanDelete { get; set; }
		public bool CanGrow { get; set; }

		/// <summary>
		/// Whether a click adds a row to the selection (or takes it out) rather than selecting only that row.
		/// </summary>
		public bool MultiSelect { get; set; }

		public bool FollowsBottomEdge { get; set; }
		public bool FollowsRightEdge { get; set; }

		/// <summary>
		/// Seconds between the browser's calls of the OnRefreshRuleId rule; 0 for none.
		/// </summary>
		public int RefreshRate { get; set; }

		public string OnRefreshRuleId { get; set; }

		public GridColumnCollection Columns
		{
			get { return m_Columns; }
		}

		public GridState State
		{
			get { return m_State; }
		}

		/// <summary>
		/// The grid's state. Set from text: the index of the row the user clicked.
		/// </summary>
		public object Value
		{
			get { return m_State; }
			set
			{
				if (value != m_State)
				{
					m_State.SelectRowAt(Convert.ToInt32(value, CultureInfo.InvariantCulture));
				}
			}
		}

		bool IValueControl.Required
		{
			get { return false; }
		}

		/// <summary>
		/// An id for the grid of an applet instance that is unique in the session.
		/// </summary>
		public static string GetUniqueGridId(object instanceId, string id)
		{
			return instanceId + "_" + id;
		}

		/// <summary>
		/// Shows the rows of a table (or pager) in the grid.
		/// </summary>
		public Result AddData(DataTable data)
		{
			Result res = Result.Success;
			if (data == null)
			{
				res += new Result(this, 1, ResultSeverity.Error, "There is no data for grid " + ID + ".");
			}
			else
			{
				m_State.AddData(data);
			}
			return res;
		}

		/// <summary>
		/// Adds an empty row and returns its id (its position in the grid's table). A grid without data gets a
		/// table with its columns first.
		/// </summary>
		public string AddRow()
		{
			DataTable table = m_State.Table;
			if (table == null)
			{
				table = new DataTable(ID);
				foreach (GridColumn column in m_Columns)
				{
					table.Columns.Add(column.ID, typeof(object));
				}
				m_State.AddData(table);
			}
			table.Rows.Add(table.NewRow());
			return (table.Rows.Count - 1).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Sets a cell of a row that AddRow returned; a column the grid does not have yet is added.
		/// </summary>
		public void SetCellData(string row, string column, object value)
		{
			DataTable table = m_State.Table;
			if (table == null)
			{
				throw new InvalidOperationException("Grid " + ID + " has no row " + row + ".");
			}
			if (!table.Columns.Contains(column))
			{
				table.Columns.Add(column, typeof(object));
				m_Columns.Add(column);
			}
			table.Rows[int.Parse(row, CultureInfo.InvariantCulture)][column] = value ?? DBNull.Value;
		}

		/// <summary>
		/// Makes a cell a choice among values (key: the value kept, value: the text shown), with one selected.
		/// </summary>
		public void SetCellValueList(string row, string column, ListDictionary values, string selected)
		{
			SetCellData(row, column, selected);
			m_State.SetValueList(m_State.Table.Rows[int.Parse(row, CultureInfo.InvariantCulture)], column, values);
		}

		/// <summary>
		/// Takes the GridColumn elements of the markup as columns.
		/// </summary>
		protected override void AddParsedSubObject(object obj)
		{
			if (obj is GridColumn)
			{
				m_Columns.Add((GridColumn)obj);
			}
			else
			{
				base.AddParsedSubObject(obj);
			}
		}

		public override string ToString()
		{
			return "Grid " + ID + " " + m_State;
		}
	}

	/// <summary>
	/// A column of a grid: it shows the data column of its ID.
	/// </summary>
	public class GridColumn
	{
		public GridColumn()
		{
			CanUpdate = true;
		}

		internal GridColumn(string id)
			: this()
		{
			ID = id;
		}

		public string ID { get; set; }

		/// <summary>
		/// Whether the user may change the column's cells.
		/// </summary>
		public bool CanUpdate { get; set; }

		/// <summary>
		/// What a zoom on the column's cells opens.
		/// </summary>
		public string Zoom { get; set; }

		/// <summary>
		/// The rule a zoom on the column's cells calls, and the rule called back after it.
		/// </summary>
		public string ZoomRule { get; set; }

		public string ZoomDelegate { get; set; }

		public override string ToString()
		{
			return ID;
		}
	}

	/// <summary>
	/// The columns of a grid, by id (case-insensitive, as data columns are).
	/// </summary>
	public class GridColumnCollection : IEnumerable<GridColumn>
	{
		private readonly List<GridColumn> m_Columns = new List<GridColumn>();

		/// <summary>
		/// The column of that id, or null.
		/// </summary>
		public GridColumn this[string id]
		{
			get { return m_Columns.FirstOrDefault(c => string.Equals(c.ID, id, StringComparison.OrdinalIgnoreCase)); }
		}

		internal void Add(GridColumn column)
		{
			m_Columns.Add(column);
		}

		internal void Add(string id)
		{
			if (this[id] == null)
			{
				m_Columns.Add(new GridColumn(id));
			}
		}

		public IEnumerator<GridColumn> GetEnumerator()
		{
			return m_Columns.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
