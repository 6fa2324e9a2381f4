// Stand-in for the Welririx host: the product's business database, here an in-memory SQLite database with small sample tables.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Welririx.Core.Data
{
	/// <summary>
	/// The business database of the run: in-memory SQLite through Mono.Data.Sqlite (loaded by reflection),
	/// created and seeded with small sample tables on first use.
	/// </summary>
	internal static class SampleDatabase
	{
		private const string ConnectionType = "Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";

		internal static DbConnection s_Connection;

		/// <summary>
		/// The open connection; the first use creates and seeds the database.
		/// </summary>
		public static DbConnection Connection
		{
			get
			{
				if (s_Connection == null)
				{
					DbConnection connection = (DbConnection)Activator.CreateInstance(Type.GetType(ConnectionType, true), "Data Source=:memory:");
					connection.Open();
					s_Connection = connection;
					Seed();
				}
				return s_Connection;
			}
		}

		/// <summary>
		/// Runs a query and returns its rows (integers as Int32).
		/// </summary>
		internal static DataTable Select(string sql, IDictionary<string, object> parameters)
		{
			DataTable table = new DataTable();
			Fill(table, sql, parameters);
			return table;
		}

		/// <summary>
		/// Runs a query and adds its rows to the table, adding the columns it lacks; integers come as Int32.
		/// </summary>
		internal static void Fill(DataTable table, string sql, IDictionary<string, object> parameters)
		{
			using (DbCommand command = NewCommand(sql, parameters))
			using (DbDataReader reader = command.ExecuteReader())
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					if (!table.Columns.Contains(reader.GetName(i)))
					{
						Type type = reader.GetFieldType(i);
						table.Columns.Add(reader.GetName(i), type == typeof(long) ? typeof(int) : type);
					}
				}
				while (reader.Read())
				{
					DataRow row = table.NewRow();
					for (int i = 0; i < reader.FieldCount; i++)
					{
						object value = reader.GetValue(i);
						row[reader.GetName(i)] = value is long ? Convert.ToInt32(value) : value;
					}
					table.Rows.Add(row);
				}
			}
			table.AcceptChanges();
		}

		/// <summary>
		/// Runs a statement and returns the number of rows it changed.
		/// </summary>
		internal static int Execute(string sql, IDictionary<string, object> parameters)
		{
			using (DbCommand command = NewCommand(sql, parameters))
			{
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// A command with every @name of its text bound: to the given value, else to null.
		/// </summary>
		private static DbCommand NewCommand(string sql, IDictionary<string, object> parameters)
		{
			DbCommand command = Connection.CreateCommand();
			command.CommandText = sql;
			Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			if (parameters != null)
			{
				foreach (KeyValuePair<string, object> pair in parameters)
				{
					values[pair.Key.StartsWith("@") ? pair.Key : "@" + pair.Key] = pair.Value;
				}
			}
			foreach (Match name in Regex.Matches(sql, @"@\w+"))
			{
				if (command.Parameters.Contains(name.Value))
				{
					continue;
				}
				object value;
				values.TryGetValue(name.Value, out value);
				DbParameter parameter = command.CreateParameter();
				parameter.ParameterName = name.Value;
				parameter.Value = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : value ?? DBNull.Value;
				command.Parameters.Add(parameter);
			}
			return command;
		}

		private static string Day(int offset)
		{
			return DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Creates the sample tables: business rows, approval levels, map queries, ad hoc reports and the metadata.
		/// </summary>
		private static void Seed()
		{
			Execute(@"
CREATE TABLE Asset (AssetKey INTEGER PRIMARY KEY, AssetID TEXT NOT NULL, Description TEXT, AssetType TEXT, X DOUBLE, Y DOUBLE);
INSERT INTO Asset VALUES
 (1, 'HYD-0101', 'Hydrant, Main St and 1st Ave', 'Hydrant', 1204.5, 880.0),
 (2, 'VLV-0207', 'Gate valve, Oak Ave', 'Valve', 1310.0, 905.5),
 (3, 'PMP-0003', 'North pump station', 'Pump', 990.0, 1420.0),
 (4, 'MH-0412', 'Manhole, Elm St', 'Manhole', 1122.0, 760.0);

CREATE TABLE WorkOrder (WorkOrderKey INTEGER PRIMARY KEY, WorkOrderID TEXT NOT NULL, Description TEXT, Status TEXT,
 Priority INTEGER, AssetKey INTEGER REFERENCES Asset(AssetKey), AssignedTo TEXT, DateCreated DATETIME, DateDue DATETIME);
INSERT INTO WorkOrder VALUES
 (1, 'WO-1001', 'Replace hydrant cap', 'Open', 2, 1, 'E1001', @d_10, @d2),
 (2, 'WO-1002', 'Exercise gate valve', 'In Progress', 3, 2, 'E1002', @d_8, @d4),
 (3, 'WO-1003', 'Inspect pump bearings', 'Open', 1, 3, 'E1001', @d_5, @d12),
 (4, 'WO-1004', 'Clear manhole blockage', 'Completed', 1, 4, 'E1003', @d_20, @d_3),
 (5, 'WO-1005', 'Flush hydrant', 'Open', 3, 1, 'E1002', @d_7, @d_1);

CREATE TABLE WOApprovalLevel (WOApprovalLevelKey INTEGER PRIMARY KEY, Name TEXT NOT NULL, ApprovalType TEXT NOT NULL);
INSERT INTO WOApprovalLevel VALUES (1, 'Supervisor', 'Cost'), (2, 'Manager', 'Cost'), (3, 'Director', 'Cost'), (4, 'Safety officer', 'Safety');

CREATE TABLE ReqApprovalLevel (ReqApprovalLevelKey INTEGER PRIMARY KEY, Name TEXT NOT NULL, ApprovalType TEXT NOT NULL);
INSERT INTO ReqApprovalLevel VALUES (1, 'Buyer', 'Purchase'), (2, 'Storeroom manager', 'Purchase'), (3, 'Finance', 'Budget');

CREATE TABLE Requisition (RequisitionKey INTEGER PRIMARY KEY, RequisitionID TEXT NOT NULL, Description TEXT, Status TEXT,
 ReqApprovalLevelKey INTEGER REFERENCES ReqApprovalLevel(ReqApprovalLevelKey), RequestedBy TEXT, DateRequired DATETIME);
INSERT INTO Requisition VALUES
 (1, 'REQ-501', 'Hydrant caps (10)', 'Pending Approval', 1, 'E1001', @d5),
 (2, 'REQ-502', 'Pump bearings', 'Approved', 2, 'E1002', @d9),
 (3, 'REQ-503', 'Gate valve, 8 in', 'Pending Approval', 3, 'E1001', @d14);

CREATE TABLE AdHocReport (ReportKey INTEGER PRIMARY KEY, ReportName TEXT NOT NULL, TableMoniker TEXT NOT NULL, ReportSQL TEXT NOT NULL);
INSERT INTO AdHocReport VALUES
 (2, 'Open work orders', 'Welririx.WorkManagement.WorkOrder', 'SELECT * FROM WorkOrder WHERE Status <> ''Completed'''),
 (3, 'Hydrants and valves', 'Welririx.AssetManagement.Asset', 'SELECT * FROM Asset WHERE AssetType IN (''Hydrant'', ''Valve'')'),
 (4, 'Requisitions pending approval', 'Welririx.Inventory.MaterialsManagement.Requisition', 'SELECT * FROM Requisition WHERE Status = ''Pending Approval''');

CREATE TABLE AdHocReportFilter (ReportFilterKey INTEGER PRIMARY KEY, ReportKey INTEGER NOT NULL REFERENCES AdHocReport(ReportKey),
 Name TEXT NOT NULL, PropertyValue TEXT NOT NULL);
INSERT INTO AdHocReportFilter VALUES
 (1, 2, 'Assigned to me', 'AssignedTo = @EmpId'),
 (2, 2, 'High priority', 'Priority = 1'),
 (3, 2, 'Due in the date window', 'DateDue BETWEEN @StartDate AND @EndDate'),
 (4, 3, 'Hydrants only', 'AssetType = ''Hydrant''');

CREATE TABLE MapQuery (MapQueryKey INTEGER PRIMARY KEY, Name TEXT NOT NULL UNIQUE, Description TEXT, AccessID INTEGER,
 ComponentMoniker TEXT, MapSymbol TEXT, QueryType TEXT NOT NULL, AllowsDateFiltering INTEGER NOT NULL, SQLText TEXT,
 DateFilter TEXT, OrderBy TEXT, AdHocReportKey INTEGER, AdHocReportFilterKey INTEGER, IsSystem INTEGER NOT NULL);
INSERT INTO MapQuery VALUES
 (1, 'Open work orders', 'Work orders not yet completed', 0, 'Welririx.WorkManagement.WorkOrder', 'RedFlag', 'SQLQuery', 1,
  'SELECT * FROM WorkOrder WHERE Status <> ''Completed''', 'DateDue', 'DateDue', 0, 0, 1),
 (2, 'All assets', 'Every asset on the map', 0, 'Welririx.AssetManagement.Asset', 'BlueDot', 'SQLQuery', 0,
  'SELECT * FROM Asset', NULL, 'AssetID', 0, 0, 1),
 (3, 'My work orders', 'Work orders assigned to me', 0, 'Welririx.WorkManagement.WorkOrder', 'GreenFlag', 'SQLQuery', 0,
  'SELECT * FROM WorkOrder WHERE AssignedTo = @EmpId', NULL, 'WorkOrderID', 0, 0, 0),
 (4, 'High priority work orders', 'From the open work orders report', 0, NULL, 'RedStar', 'AdHocReport', 0,
  NULL, NULL, NULL, 2, 2, 0);

CREATE TABLE ProductFamily (ProductFamilyKey INTEGER PRIMARY KEY, Owner TEXT NOT NULL, Name TEXT NOT NULL, IsEnhancementFamily TEXT NOT NULL);
INSERT INTO ProductFamily VALUES
 (1, 'Welririx', 'MetaData', 'N'), (2, 'Welririx', 'WorkManagement', 'N'), (3, 'Welririx', 'AssetManagement', 'N'),
 (4, 'Welririx', 'Inventory', 'N'), (5, 'Welririx', 'Inventory.MaterialsManagement', 'N'), (6, 'Welririx', 'GIS', 'N'),
 (7, 'Welririx', 'Core.Reporting', 'N'), (8, 'Agency', 'Parks', 'Y');

CREATE TABLE MetaTable (TableKey INTEGER PRIMARY KEY, ProductFamilyKey INTEGER NOT NULL REFERENCES ProductFamily(ProductFamilyKey),
 CommonID TEXT NOT NULL, Name TEXT NOT NULL, TableName TEXT NOT NULL, KeyColumn TEXT NOT NULL, IsGISComponent INTEGER NOT NULL);
INSERT INTO MetaTable VALUES
 (1, 1, 'ProductFamily', 'Product Family', 'ProductFamily', 'ProductFamilyKey', 0),
 (2, 1, 'Table', 'Table', 'MetaTable', 'TableKey', 0),
 (3, 2, 'WorkOrder', 'Work Order', 'WorkOrder', 'WorkOrderKey', 1),
 (4, 2, 'WOApprovalLevel', 'Work Order Approval Level', 'WOApprovalLevel', 'WOApprovalLevelKey', 0),
 (5, 3, 'Asset', 'Asset', 'Asset', 'AssetKey', 1),
 (6, 5, 'Requisition', 'Requisition', 'Requisition', 'RequisitionKey', 0),
 (7, 5, 'ReqApprovalLevel', 'Requisition Approval Level', 'ReqApprovalLevel', 'ReqApprovalLevelKey', 0),
 (8, 6, 'MapQuery', 'Map Query', 'MapQuery', 'MapQueryKey', 0),
 (9, 7, 'AdHocReport', 'Ad Hoc Report', 'AdHocReport', 'ReportKey', 0),
 (10, 7, 'AdHocReportFilter', 'Ad Hoc Report Filter', 'AdHocReportFilter', 'ReportFilterKey', 0);",
				new Dictionary<string, object>
				{
					{ "d_20", Day(-20) }, { "d_10", Day(-10) }, { "d_8", Day(-8) }, { "d_7", Day(-7) }, { "d_5", Day(-5) },
					{ "d_3", Day(-3) }, { "d_1", Day(-1) }, { "d2", Day(2) }, { "d4", Day(4) }, { "d5", Day(5) },
					{ "d9", Day(9) }, { "d12", Day(12) }, { "d14", Day(14) }
				});
		}
	}
}
