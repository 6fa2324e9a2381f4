// Stand-in for the Welririx host: the framework's business components, each one row of a table of the sample database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Welririx.Core.Data;
using Welririx.Core.Reporting;
using Welririx.Core.Security;
using Welririx.GIS;
using Welririx.GISLib;
using Welririx.Inventory.MaterialsManagement;
using Welririx.MetaData;
using Welririx.WorkManagement;

namespace Welririx.Core.Business
{
	/// <summary>
	/// A business component, created by moniker.
	/// </summary>
	public interface IComponent
	{
		/// <summary>
		/// Reads the component's row by its key; no row gives a "no data found" result.
		/// </summary>
		Result LoadByKey();

		Result CopyFrom(object source, bool copyKey, bool copyChildren);

		object GetProvider();

		string MonikerName { get; }

		SchemaTable GetTheSchemaTable();
	}

	/// <summary>
	/// A component: one row of a table of the sample database, its values kept by column name.
	/// </summary>
	public class Component : IComponent
	{
		private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly string m_Table;
		private readonly string m_KeyColumn;

		internal Component(string moniker, string table, string keyColumn, object user)
		{
			MonikerName = moniker;
			m_Table = table;
			m_KeyColumn = keyColumn;
			User = user as User;
		}

		public string MonikerName { get; private set; }

		/// <summary>
		/// The table of the component's rows.
		/// </summary>
		protected string TableName
		{
			get { return m_Table; }
		}

		/// <summary>
		/// The user the component works for.
		/// </summary>
		internal User User { get; private set; }

		/// <summary>
		/// The value of a column; null when it has none.
		/// </summary>
		internal object this[string column]
		{
			get
			{
				object value;
				return m_Values.TryGetValue(column, out value) ? value : null;
			}
			set
			{
				m_Values[column] = value;
			}
		}

		/// <summary>
		/// The value of the key column (a collection has none).
		/// </summary>
		internal object KeyValue
		{
			get { return m_KeyColumn == null ? null : this[m_KeyColumn]; }
			set
			{
				if (m_KeyColumn != null)
				{
					this[m_KeyColumn] = value;
				}
			}
		}

		public virtual Result LoadByKey()
		{
			Result res = Result.Success;
			try
			{
				DataTable rows = SampleDatabase.Select("SELECT * FROM " + m_Table + " WHERE " + m_KeyColumn + " = @key",
					new Dictionary<string, object> { { "key", KeyValue } });
				object key = KeyValue;
				m_Values.Clear();
				KeyValue = key;
				if (rows.Rows.Count == 0)
				{
					res += new Result(this, Result.NO_DATA_FOUND, ResultSeverity.Information, MonikerName + " " + key + " was not found.");
				}
				else
				{
					Fill(rows.Rows[0]);
				}
			}
			catch (DbException ex)
			{
				res += Failure(ex);
			}
			return res;
		}

		/// <summary>
		/// Takes the values of another component of the same kind; without copyKey the copy is a new row.
		/// </summary>
		public virtual Result CopyFrom(object source, bool copyKey, bool copyChildren)
		{
			Result res = Result.Success;
			Component other = source as Component;
			if (other == null || other.MonikerName != MonikerName)
			{
				res += new Result(this, 2002, ResultSeverity.Error, "Cannot copy into " + MonikerName + " from " + source);
			}
			else
			{
				m_Values.Clear();
				foreach (KeyValuePair<string, object> pair in other.m_Values)
				{
					m_Values[pair.Key] = pair.Value;
				}
				if (!copyKey)
				{
					KeyValue = null;
				}
			}
			return res;
		}

		public object GetProvider()
		{
			return new CDBProvider();
		}

		public SchemaTable GetTheSchemaTable()
		{
			return SchemaLoader.Read(m_Table);
		}

		/// <summary>
		/// Takes the values of a row.
		/// </summary>
		internal void Fill(DataRow row)
		{
			foreach (DataColumn column in row.Table.Columns)
			{
				m_Values[column.ColumnName] = row.IsNull(column) ? null : row[column];
			}
		}

		/// <summary>
		/// Stores the values as a new row; the database gives the key.
		/// </summary>
		internal Result Insert()
		{
			Result res = Result.Success;
			List<string> columns = Columns().Where(c => !c.Equals(m_KeyColumn, StringComparison.OrdinalIgnoreCase)).ToList();
			try
			{
				SampleDatabase.Execute("INSERT INTO " + m_Table + " (" + string.Join(", ", columns) + ") VALUES ("
					+ string.Join(", ", columns.Select(c => "@" + c)) + ")", m_Values);
				KeyValue = SampleDatabase.Select("SELECT last_insert_rowid() AS NewKey", null).Rows[0]["NewKey"];
			}
			catch (DbException ex)
			{
				res += Failure(ex);
			}
			return res;
		}

		/// <summary>
		/// Stores the values in the component's row.
		/// </summary>
		internal Result UpdateRow()
		{
			Result res = Result.Success;
			List<string> columns = Columns().Where(c => !c.Equals(m_KeyColumn, StringComparison.OrdinalIgnoreCase)).ToList();
			try
			{
				int count = SampleDatabase.Execute("UPDATE " + m_Table + " SET " + string.Join(", ", columns.Select(c => c + " = @" + c))
					+ " WHERE " + m_KeyColumn + " = @" + m_KeyColumn, m_Values);
				if (count == 0)
				{
					res += new Result(this, Result.NO_DATA_FOUND, ResultSeverity.Error, MonikerName + " " + KeyValue + " was not found.");
				}
			}
			catch (DbException ex)
			{
				res += Failure(ex);
			}
			return res;
		}

		/// <summary>
		/// Deletes the component's row.
		/// </summary>
		internal Result DeleteRow()
		{
			Result res = Result.Success;
			try
			{
				SampleDatabase.Execute("DELETE FROM " + m_Table + " WHERE " + m_KeyColumn + " = @key", new Dictionary<string, object> { { "key", KeyValue } });
			}
			catch (DbException ex)
			{
				res += Failure(ex);
			}
			return res;
		}

		/// <summary>
		/// A failed result for a database error; a duplicate of a unique value gives code 6011.
		/// </summary>
		internal Result Failure(Exception ex)
		{
			string message = ex.Message.Replace("\r", "").Replace("\n", ": ");
			return new Result(this, message.Contains("UNIQUE constraint failed") ? 6011 : 2001, ResultSeverity.Error, message);
		}

		/// <summary>
		/// The columns of the table that the component has values for.
		/// </summary>
		private IEnumerable<string> Columns()
		{
			return GetTheSchemaTable().Columns.Names.Where(c => m_Values.ContainsKey(c));
		}
	}

	/// <summary>
	/// A component of a table drawn on maps.
	/// </summary>
	internal class GISComponent : Component, IGISComponent
	{
		internal GISComponent(string moniker, string table, string keyColumn, object user)
			: base(moniker, table, keyColumn, user)
		{
		}
	}

	/// <summary>
	/// A collection component: the rows of a table (or some of them), each one an item.
	/// </summary>
	internal abstract class ComponentCollection : Component, IEnumerable
	{
		private readonly List<object> m_Items = new List<object>();
		private string m_OrderBy;
		private bool m_Loaded;

		protected ComponentCollection(string moniker, string table, object user)
			: base(moniker, table, null, user)
		{
		}

		/// <summary>
		/// Column values that every item has (for example the family of a table collection).
		/// </summary>
		protected readonly Dictionary<string, object> Conditions = new Dictionary<string, object>();

		/// <summary>
		/// The item for a row.
		/// </summary>
		protected abstract object NewItem(DataRow row);

		public Result SetOrderBy(string property, OrderByDirection direction)
		{
			m_OrderBy = property + " ASC";
			return Result.Success;
		}

		public override Result LoadByKey()
		{
			return Load();
		}

		public Result Load()
		{
			return Load(null, null, null);
		}

		/// <summary>
		/// Loads the items that meet the conditions of the operatives, in their order (else the order set).
		/// </summary>
		public Result Load(DBOperativeCollection a, DBOperativeCollection b, DBOperativeCollection c)
		{
			Result res = Result.Success;
			Dictionary<string, object> values = new Dictionary<string, object>();
			List<string> where = new List<string>();
			List<string> order = new List<string>();
			foreach (KeyValuePair<string, object> condition in Conditions)
			{
				where.Add(condition.Key + " = @p" + values.Count);
				values["p" + values.Count] = condition.Value;
			}
			foreach (IDOperativeByCommonID op in new[] { a, b, c }.Where(o => o != null).SelectMany(o => o.Items))
			{
				if (op.IsOrderBy)
				{
					order.Add(op.Property + " ASC");
				}
				else
				{
					where.Add(op.Property + " = @p" + values.Count);
					values["p" + values.Count] = op.Value;
				}
			}
			if (order.Count == 0 && m_OrderBy != null)
			{
				order.Add(m_OrderBy);
			}
			m_Items.Clear();
			m_Loaded = true;
			try
			{
				string sql = "SELECT * FROM " + TableName + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "")
					+ (order.Count > 0 ? " ORDER BY " + string.Join(", ", order) : "");
				foreach (DataRow row in SampleDatabase.Select(sql, values).Rows)
				{
					m_Items.Add(NewItem(row));
				}
				if (m_Items.Count == 0)
				{
					res += new Result(this, Result.NO_DATA_FOUND, ResultSeverity.Information, "No " + MonikerName + " items were found.");
				}
			}
			catch (DbException ex)
			{
				res += Failure(ex);
			}
			return res;
		}

		/// <summary>
		/// The items; a collection not loaded yet loads first.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			if (!m_Loaded)
			{
				Load();
			}
			return m_Items.GetEnumerator();
		}
	}

	/// <summary>
	/// The components an applet works with, by id.
	/// </summary>
	public class ComponentList
	{
		private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();

		public void Add(object component, string id)
		{
			m_Components[id] = component;
		}

		public void Add(string id, object component)
		{
			m_Components[id] = component;
		}

		public object GetByID(string id)
		{
			object component;
			return m_Components.TryGetValue(id, out component) ? component : null;
		}
	}

	/// <summary>
	/// Creates the stand-in component for a moniker or an interface. Business tables come from the sample metadata
	/// ("Owner.Family.CommonID"), the others are registered here.
	/// </summary>
	internal static class Components
	{
		private static readonly Dictionary<string, Func<object, IComponent>> s_Monikers = new Dictionary<string, Func<object, IComponent>>
		{
			{ "Welririx.GIS.MapQuery", user => new MapQuery(user) },
			{ "Welririx.GIS.MapQueryCollection", user => new MapQueryCollection(user) },
			{ "Welririx.Core.Reporting.AdhocReport", user => new AdhocReport(user) },
			{ "Welririx.Core.Reporting.AdhocReportFilter", user => new AdhocReportFilter(user) },
			{ "Welririx.MetaData.ProductFamily", user => new ProductFamily(user) },
			{ "Welririx.MetaData.ProductFamilyCollection", user => new ProductFamilyCollection(user) },
			{ "Welririx.MetaData.Table", user => new Table(user) },
			{ "Welririx.WorkManagement.WOApprovalLevelCollection", user => new WOApprovalLevelCollection(user) },
			{ "Welririx.Inventory.MaterialsManagement.ReqApprovalLevelCollection", user => new ReqApprovalLevelCollection(user) }
		};

		private static readonly Dictionary<Type, string> s_Interfaces = new Dictionary<Type, string>
		{
			{ typeof(IMapQuery), "Welririx.GIS.MapQuery" },
			{ typeof(IMapQueryCollection), "Welririx.GIS.MapQueryCollection" },
			{ typeof(IAdhocReport), "Welririx.Core.Reporting.AdhocReport" },
			{ typeof(IAdhocReportFilter), "Welririx.Core.Reporting.AdhocReportFilter" },
			{ typeof(IProductFamily), "Welririx.MetaData.ProductFamily" },
			{ typeof(IProductFamilyCollection), "Welririx.MetaData.ProductFamilyCollection" },
			{ typeof(ITable), "Welririx.MetaData.Table" },
			{ typeof(IWOApprovalLevelCollection), "Welririx.WorkManagement.WOApprovalLevelCollection" },
			{ typeof(IReqApprovalLevelCollection), "Welririx.Inventory.MaterialsManagement.ReqApprovalLevelCollection" }
		};

		/// <summary>
		/// A new component of that moniker; an unknown moniker throws ArgumentException.
		/// </summary>
		public static IComponent New(string moniker, object user)
		{
			Func<object, IComponent> create;
			if (moniker != null && s_Monikers.TryGetValue(moniker, out create))
			{
				return create(user);
			}
			DataTable tables = SampleDatabase.Select("SELECT t.TableName, t.KeyColumn, t.IsGISComponent FROM MetaTable t "
				+ "JOIN ProductFamily f ON f.ProductFamilyKey = t.ProductFamilyKey WHERE f.Owner || '.' || f.Name || '.' || t.CommonID = @moniker",
				new Dictionary<string, object> { { "moniker", moniker } });
			if (tables.Rows.Count == 0)
			{
				throw new ArgumentException("No component has the moniker " + moniker);
			}
			DataRow table = tables.Rows[0];
			return (int)table["IsGISComponent"] == 1
				? new GISComponent(moniker, (string)table["TableName"], (string)table["KeyColumn"], user)
				: new Component(moniker, (string)table["TableName"], (string)table["KeyColumn"], user);
		}

		/// <summary>
		/// A new component implementing that interface.
		/// </summary>
		public static IComponent New(Type interfaceType, object user)
		{
			string moniker;
			if (!s_Interfaces.TryGetValue(interfaceType, out moniker))
			{
				throw new ArgumentException("No component implements " + interfaceType.FullName);
			}
			return New(moniker, user);
		}
	}
}
