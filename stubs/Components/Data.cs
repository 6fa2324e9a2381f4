// Stand-in for the Welririx host: the framework's data access types (provider, SQL text, parameters, query operatives).
using System;
using System.Collections.Generic;

namespace Welririx.Core.Data
{
	/// <summary>
	/// A database provider: here always the sample SQLite database.
	/// </summary>
	public class CDBProvider
	{
		/// <summary>
		/// The database platform, which picks the SQL dialect of a query.
		/// </summary>
		public object PlatformVendor
		{
			get { return "SQLite"; }
		}
	}

	/// <summary>
	/// A SQL statement kept in configuration.
	/// </summary>
	public class SQLQuery
	{
		private readonly string m_Text;

		public SQLQuery(string text)
		{
			m_Text = text;
		}

		/// <summary>
		/// The text of the statement for a platform; the sample database has one dialect.
		/// </summary>
		public string GetQueryString(object platformVendor)
		{
			return m_Text;
		}
	}

	/// <summary>
	/// A named value for a SQL statement.
	/// </summary>
	public class DBParameter
	{
		public DBParameter(string name, object value)
		{
			Name = name;
			Value = value;
		}

		internal string Name { get; private set; }
		internal object Value { get; private set; }
	}

	/// <summary>
	/// The parameters of a SQL statement.
	/// </summary>
	public class DBParameterCollection
	{
		private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public void Add(DBParameter p)
		{
			m_Values[p.Name] = p.Value;
		}

		internal IDictionary<string, object> Values
		{
			get { return m_Values; }
		}
	}

	/// <summary>
	/// How an operative compares a property with its value.
	/// </summary>
	public enum ComparisonOperator
	{
		Equal
	}

	/// <summary>
	/// The direction of an ordering operative.
	/// </summary>
	public enum OrderByDirection
	{
		Asc
	}

	/// <summary>
	/// A condition or an ordering on a property of a component, named by common id ("ProductFamily.Name").
	/// </summary>
	public class IDOperativeByCommonID
	{
		public IDOperativeByCommonID(string productFamily, string commonId, ComparisonOperator op, object value)
		{
			Property = commonId.Substring(commonId.LastIndexOf('.') + 1);
			Value = value is char ? value.ToString() : value;
		}

		public IDOperativeByCommonID(string productFamily, string commonId, OrderByDirection direction)
		{
			Property = commonId.Substring(commonId.LastIndexOf('.') + 1);
			IsOrderBy = true;
		}

		internal string Property { get; private set; }
		internal object Value { get; private set; }
		internal bool IsOrderBy { get; private set; }
	}

	/// <summary>
	/// A set of operatives for loading a collection.
	/// </summary>
	public class DBOperativeCollection
	{
		internal readonly List<IDOperativeByCommonID> Items = new List<IDOperativeByCommonID>();

		public DBOperativeCollection()
		{
		}

		public void Add(IDOperativeByCommonID op)
		{
			Items.Add(op);
		}
	}
}
