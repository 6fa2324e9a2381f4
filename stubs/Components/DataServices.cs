// Stand-in for the Welririx host: the framework's service that runs SQL on a provider's database.
using System;
using System.Data;
using System.Data.Common;
using Welririx.Core.Data;

namespace Welririx.Core.Dataservices
{
	/// <summary>
	/// Runs SQL statements on the database of a provider.
	/// </summary>
	public static class DataServices
	{
		/// <summary>
		/// Runs a query and adds its rows to the data set as a new table; a failing statement gives a failed result.
		/// </summary>
		public static Result ExecSQL(CDBProvider db, string sql, int timeout, DBParameterCollection parameters, ref DataSet result)
		{
			Result res = Result.Success;
			if (result == null)
			{
				result = new DataSet();
			}
			try
			{
				DataTable table = SampleDatabase.Select(sql, parameters == null ? null : parameters.Values);
				table.TableName = "Table" + (result.Tables.Count == 0 ? "" : result.Tables.Count.ToString());
				result.Tables.Add(table);
			}
			catch (DbException ex)
			{
				res += new Result(db, 2001, ResultSeverity.Error, ex.Message.Replace("\r", "").Replace("\n", ": "));
			}
			return res;
		}
	}
}
