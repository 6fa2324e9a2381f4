// Stand-in for the Welririx host: the state of a grid, which holds its data and what the user did to its rows
// (selected, changed, deleted), as the browser reports it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data.Paging;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The data of a grid (a table or pager, seen through a DataView) and the user's changes to it. A row is known
	/// by its key: the value of the DataID column when the data has a column of that name, else of its first column.
	/// Selections are kept by key, so they outlive new data that holds the same rows.
	/// </summary>
	public class GridState
	{
		private readonly Grid m_Grid;
		private readonly List<object> m_SelectedKeys = new List<object>();
		private readonly List<GridRow> m_UpdatedRows = new List<GridRow>();
		private readonly ArrayList m_DeletedKeys = new ArrayList();
		private readonly Dictionary<Tuple<DataRow, string>, ListDictionary> m_ValueLists = new Dictionary<Tuple<DataRow, string>, ListDictionary>();
		private DataTable m_Table;
		private DataView m_Data;

		internal GridState(Grid grid)
		{
			m_Grid = grid;
		}

		/// <summary>
		/// The grid's data as the grid shows it.
		/// </summary>
		public DataView Data
		{
			get { return m_Data; }
		}

		/// <summary>
		/// The pager the data came from (an IPager), else the DataView of the data.
		/// </summary>
		public object DataSource
		{
			get { return m_Table is IPager ? (object)m_Table : m_Data; }
		}

		public DataTablePager DataTablePager
		{
			get { return m_Table as DataTablePager; }
		}

		/// <summary>
		/// The id of the grid's data in the session; also the name of the key column when the data has one of that name.
		/// </summary>
		public string DataID { get; set; }

		/// <summary>
		/// The selected rows still shown, in the order they were selected.
		/// </summary>
		public List<GridRow> SelectedRows
		{
			get
			{
				List<DataRow> rows = Rows.ToList();
				return m_SelectedKeys.Select(k => rows.FirstOrDefault(r => Equals(KeyOf(r), k))).Where(r => r != null).Select(r => new GridRow(r, null)).ToList();
			}
		}

		/// <summary>
		/// The key of the row selected last, or null.
		/// </summary>
		public object SelectedKey
		{
			get
			{
				List<GridRow> selected = SelectedRows;
				return selected.Count == 0 ? null : KeyOf(selected[selected.Count - 1].Row);
			}
		}

		/// <summary>
		/// The rows the user changed, with their new values (not yet in the data: see SynchronizeDataView).
		/// </summary>
		public List<GridRow> UpdatedRows
		{
			get { return m_UpdatedRows; }
		}

		/// <summary>
		/// The keys of the rows the user deleted; those rows are no longer shown.
		/// </summary>
		public ArrayList DeletedKeys
		{
			get { return m_DeletedKeys; }
		}

		/// <summary>
		/// The column the user zoomed on last.
		/// </summary>
		public object LastZoomColumn { get; internal set; }

		public string ExportFileName
		{
			get { return (m_Grid.Title ?? m_Grid.ID ?? "grid") + ".csv"; }
		}

		public object ExportDelimiter
		{
			get { return ','; }
		}

		internal DataTable Table
		{
			get { return m_Table; }
		}

		/// <summary>
		/// The rows shown: those of the data that the user did not delete.
		/// </summary>
		private IEnumerable<DataRow> Rows
		{
			get
			{
				return m_Data == null ? Enumerable.Empty<DataRow>()
					: m_Data.Cast<DataRowView>().Select(v => v.Row).Where(r => !m_DeletedKeys.Contains(KeyOf(r)));
			}
		}

		/// <summary>
		/// The session key under which the state is kept for the browser's export of the grid.
		/// </summary>
		public string GetGridStateSessionKey()
		{
			string key = "GridState." + (DataID ?? m_Grid.ID);
			if (Host.Session != null)
			{
				Host.Session[key] = this;
			}
			return key;
		}

		/// <summary>
		/// Takes new data: the user's changes and deletions are dropped, the selection is kept for the rows still there,
		/// and the grid gets a column for each data column it lacks.
		/// </summary>
		public void AddData(DataTable data)
		{
			m_Table = data;
			m_ValueLists.Clear();
			foreach (DataColumn column in data.Columns)
			{
				m_Grid.Columns.Add(column.ColumnName);
			}
			Reread(false);
		}

		/// <summary>
		/// Reads the data it holds again (a pager's current page as it now is) and drops the user's changes and
		/// deletions; with clearSelection, the selection too.
		/// </summary>
		public Result Refresh(bool clearSelection = false)
		{
			Result res = Result.Success;
			if (m_Table == null)
			{
				res += new Result(this, 1, ResultSeverity.Error, "Grid " + m_Grid.ID + " has no data to refresh.");
			}
			else
			{
				Reread(clearSelection);
			}
			return res;
		}

		private void Reread(bool clearSelection)
		{
			m_Data = new DataView(m_Table);
			m_UpdatedRows.Clear();
			m_DeletedKeys.Clear();
			List<object> keys = Rows.Select(KeyOf).ToList();
			m_SelectedKeys.RemoveAll(k => clearSelection || !keys.Contains(k));
		}

		/// <summary>
		/// Selects or unselects a row of the data.
		/// </summary>
		public void SelectRow(DataRow row, bool selected)
		{
			object key = KeyOf(row);
			m_SelectedKeys.Remove(key);
			if (selected)
			{
				m_SelectedKeys.Add(key);
			}
		}

		/// <summary>
		/// Puts the user's changes (UpdatedRows) into the data: each changed row is found by its key, in keyColumn
		/// when one is named, else in the grid's key column.
		/// </summary>
		public Result SynchronizeDataView(string keyColumn)
		{
			Result res = Result.Success;
			foreach (GridRow updated in m_UpdatedRows)
			{
				object key = KeyOf(updated.Row, keyColumn);
				DataRow row = m_Table == null ? null : m_Table.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted && Equals(KeyOf(r, keyColumn), key));
				if (row == null)
				{
					res += new Result(this, 2, ResultSeverity.Error, "Grid " + m_Grid.ID + " has no row " + key + " any more.");
					continue;
				}
				foreach (KeyValuePair<string, object> edit in updated.Edits)
				{
					row[edit.Key] = edit.Value ?? DBNull.Value;
				}
			}
			return res;
		}

		/// <summary>
		/// The browser posts the grid as the user sees it: once an event is handled, the user's changes are in the data.
		/// </summary>
		internal void KeepPostedEdits()
		{
			SynchronizeDataView(null);
			m_UpdatedRows.Clear();
		}

		#region What the browser reports
		/// <summary>
		/// The user clicked the row at that index of the rows shown: with MultiSelect it joins the selection (or
		/// leaves it), else it becomes the selection.
		/// </summary>
		public void SelectRowAt(int index)
		{
			object key = KeyOf(RowAt(index));
			if (!m_Grid.MultiSelect)
			{
				m_SelectedKeys.Clear();
				m_SelectedKeys.Add(key);
			}
			else if (!m_SelectedKeys.Remove(key))
			{
				m_SelectedKeys.Add(key);
			}
		}

		/// <summary>
		/// The user changed a cell of the row at that index of the rows shown. The text is converted to the column's
		/// type (or to the type of the cell's value); in a cell with a value list it is one of the list's keys or texts.
		/// </summary>
		public void EditRowAt(int index, string column, object value)
		{
			DataRow row = RowAt(index);
			GridColumn gridColumn = m_Grid.Columns[column];
			if (!m_Grid.CanEdit || (gridColumn != null && !gridColumn.CanUpdate))
			{
				throw new InvalidOperationException("Grid " + m_Grid.ID + " does not let column " + column + " be changed.");
			}
			if (!row.Table.Columns.Contains(column))
			{
				throw new ArgumentException("Grid " + m_Grid.ID + " has no column " + column + ".");
			}
			GridRow updated = m_UpdatedRows.FirstOrDefault(r => r.Row == row);
			if (updated == null)
			{
				updated = new GridRow(row, new Dictionary<string, object>());
				m_UpdatedRows.Add(updated);
			}
			updated.Edits[row.Table.Columns[column].ColumnName] = Convert(row, row.Table.Columns[column], value);
		}

		/// <summary>
		/// The user deleted the row at that index of the rows shown.
		/// </summary>
		public void DeleteRowAt(int index)
		{
			if (!m_Grid.CanDelete)
			{
				throw new InvalidOperationException("Grid " + m_Grid.ID + " does not let rows be deleted.");
			}
			m_DeletedKeys.Add(KeyOf(RowAt(index)));
		}
		#endregion

		internal void SetValueList(DataRow row, string column, ListDictionary values)
		{
			m_ValueLists[Tuple.Create(row, column)] = values;
		}

		private DataRow RowAt(int index)
		{
			List<DataRow> rows = Rows.ToList();
			if (index < 0 || index >= rows.Count)
			{
				throw new ArgumentOutOfRangeException("index", "Grid " + m_Grid.ID + " shows " + rows.Count + " rows; there is no row " + index + ".");
			}
			return rows[index];
		}

		private object KeyOf(DataRow row)
		{
			return KeyOf(row, null);
		}

		private object KeyOf(DataRow row, string keyColumn)
		{
			DataColumnCollection columns = row.Table.Columns;
			string name = !string.IsNullOrEmpty(keyColumn) ? keyColumn : DataID != null && columns.Contains(DataID) ? DataID : null;
			if (name == null && columns.Count == 0)
			{
				return null;
			}
			object key = name == null ? row[0] : row[name];
			return key is DBNull ? null : key;
		}

		private object Convert(DataRow row, DataColumn column, object value)
		{
			ListDictionary list;
			if (m_ValueLists.TryGetValue(Tuple.Create(row, column.ColumnName), out list))
			{
				foreach (DictionaryEntry entry in list)
				{
					if (Equals(System.Convert.ToString(entry.Key), System.Convert.ToString(value)) || Equals(System.Convert.ToString(entry.Value), System.Convert.ToString(value)))
					{
						return entry.Key;
					}
				}
				throw new ArgumentException("Column " + column.ColumnName + " takes one of: " + string.Join(", ", list.Keys.Cast<object>()) + ".");
			}
			string text = value as string;
			Type type = column.DataType != typeof(object) ? column.DataType : row[column] is DBNull ? typeof(string) : row[column].GetType();
			if (text == null || type == typeof(string))
			{
				return value;
			}
			return text.Length == 0 ? null : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
		}

		/// <summary>
		/// Rows shown, columns, selection, and each row shown with its index: "0 (v1, v2, ...)".
		/// </summary>
		public override string ToString()
		{
			if (m_Table == null)
			{
				return "(no data)";
			}
			List<DataRow> rows = Rows.ToList();
			return rows.Count + " rows [" + string.Join(", ", m_Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + "]"
				+ " selected [" + string.Join(", ", SelectedRows.Select(r => BrowserCommand.Text(KeyOf(r.Row)))) + "]"
				+ string.Concat(rows.Select((r, i) => "; " + i + " (" + string.Join(", ", r.ItemArray.Select(BrowserCommand.Text)) + ")"));
		}

		/// <summary>
		/// A row of the grid with its cells (and, for a changed row, the user's new values).
		/// </summary>
		public class GridRow
		{
			internal GridRow(DataRow row, Dictionary<string, object> edits)
			{
				Row = row;
				Edits = edits ?? new Dictionary<string, object>();
			}

			internal DataRow Row { get; private set; }
			internal Dictionary<string, object> Edits { get; private set; }

			public GridCellCollection Cells
			{
				get { return new GridCellCollection(this); }
			}

			internal object ValueOf(string column)
			{
				object value;
				if (!Edits.TryGetValue(Row.Table.Columns[column] == null ? column : Row.Table.Columns[column].ColumnName, out value))
				{
					value = Row[column];
				}
				return value is DBNull ? null : value;
			}
		}
	}

	/// <summary>
	/// The cells of a grid row, by column name or position.
	/// </summary>
	public class GridCellCollection
	{
		private readonly GridState.GridRow m_Row;

		internal GridCellCollection(GridState.GridRow row)
		{
			m_Row = row;
		}

		public GridCell this[string column]
		{
			get { return new GridCell(m_Row.ValueOf(column)); }
		}

		public GridCell this[int index]
		{
			get { return new GridCell(m_Row.ValueOf(m_Row.Row.Table.Columns[index].ColumnName)); }
		}
	}

	/// <summary>
	/// A cell of a grid row; a null cell has a null value.
	/// </summary>
	public class GridCell
	{
		internal GridCell(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }
	}
}
