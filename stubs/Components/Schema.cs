// Stand-in for the Welririx host: the framework's schema information on the tables behind components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core.Data;

namespace Welririx.Core
{
	/// <summary>
	/// Reads the schema of a table of the sample database, found by product family and common id.
	/// </summary>
	public class SchemaLoader
	{
		public SchemaLoader(object provider)
		{
		}

		public Result GetTableInfo(string productFamily, string commonId, out SchemaTable schema)
		{
			Result res = Result.Success;
			schema = null;
			DataTable rows = SampleDatabase.Select("SELECT t.TableName FROM MetaTable t JOIN ProductFamily f ON f.ProductFamilyKey = t.ProductFamilyKey "
				+ "WHERE f.Name = @family AND t.CommonID = @commonId",
				new Dictionary<string, object> { { "family", productFamily }, { "commonId", commonId } });
			if (rows.Rows.Count == 0)
			{
				res += new Result(this, 2017, ResultSeverity.Error, "No table " + productFamily + "." + commonId);
			}
			else
			{
				schema = Read((string)rows.Rows[0]["TableName"]);
			}
			return res;
		}

		/// <summary>
		/// The columns of a table, with the table and column that each foreign key refers to.
		/// </summary>
		internal static SchemaTable Read(string tableName)
		{
			SchemaTable schema = new SchemaTable();
			foreach (DataRow column in SampleDatabase.Select("PRAGMA table_info(" + tableName + ")", null).Rows)
			{
				schema.Columns.Add(new SchemaColumn((string)column["name"]));
			}
			foreach (DataRow key in SampleDatabase.Select("PRAGMA foreign_key_list(" + tableName + ")", null).Rows)
			{
				DataTable parent = SampleDatabase.Select("SELECT f.Name || '.' || t.CommonID AS CommonID FROM MetaTable t "
					+ "JOIN ProductFamily f ON f.ProductFamilyKey = t.ProductFamilyKey WHERE t.TableName = @table",
					new Dictionary<string, object> { { "table", key["table"] } });
				SchemaColumn column = schema.Columns.GetByName((string)key["from"]);
				column.FKeyColName = (string)key["to"];
				column.FKeyAsCommonID = parent.Rows.Count > 0 ? (string)parent.Rows[0]["CommonID"] : (string)key["table"];
			}
			return schema;
		}
	}
}

namespace Welririx.Core.Data
{
	/// <summary>
	/// The schema of a table.
	/// </summary>
	public class SchemaTable
	{
		private readonly SchemaColumnCollection m_Columns = new SchemaColumnCollection();

		public SchemaColumnCollection Columns
		{
			get { return m_Columns; }
		}
	}

	/// <summary>
	/// A column of a table; a foreign key names the column and the table (as "Family.CommonID") it refers to.
	/// </summary>
	public class SchemaColumn
	{
		internal SchemaColumn(string commonId)
		{
			CommonID = commonId;
		}

		public string CommonID { get; private set; }
		public string FKeyAsCommonID { get; internal set; }
		public string FKeyColName { get; internal set; }
	}

	/// <summary>
	/// The columns of a table by name.
	/// </summary>
	public class SchemaColumnCollection
	{
		private readonly SortedList m_Columns = new SortedList(StringComparer.OrdinalIgnoreCase);

		internal void Add(SchemaColumn column)
		{
			m_Columns[column.CommonID] = column;
		}

		internal IEnumerable<string> Names
		{
			get { return m_Columns.Keys.Cast<string>(); }
		}

		public SchemaColumn GetByName(string name)
		{
			return (SchemaColumn)m_Columns[name];
		}

		public IDictionaryEnumerator GetNameEnumerator()
		{
			return m_Columns.GetEnumerator();
		}
	}
}
