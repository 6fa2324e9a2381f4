// Stand-in for the Welririx host: the product's metadata (product families and their tables), rows of the sample database.
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.MetaData
{
	/// <summary>
	/// A product family; sub-families have dotted names ("Inventory.MaterialsManagement").
	/// </summary>
	public interface IProductFamily
	{
		string Name { get; }
		string Owner { get; }
		int PrimaryKey { get; set; }
		ITableCollection Tables { get; }

		Result LoadByKey();
	}

	/// <summary>
	/// Product families, loaded with conditions and an order.
	/// </summary>
	public interface IProductFamilyCollection : IEnumerable
	{
		Result Load();
		Result Load(DBOperativeCollection a, DBOperativeCollection b, DBOperativeCollection c);
		Result SetOrderBy(string property, OrderByDirection direction);
	}

	/// <summary>
	/// A table of a product family; its component's moniker is "Owner.Family.CommonID".
	/// </summary>
	public interface ITable
	{
		string CommonID { get; }
		int Key { set; }
		string Name { get; }
		object PrimaryKey { get; }
		IProductFamily ProductFamily { get; }

		Result LoadByKey();
	}

	/// <summary>
	/// The tables of a product family.
	/// </summary>
	public interface ITableCollection : IEnumerable
	{
		Result SetOrderBy(string property, OrderByDirection direction);
	}

	/// <summary>
	/// A product family: a row of the ProductFamily table.
	/// </summary>
	internal class ProductFamily : Component, IProductFamily
	{
		private TableCollection m_Tables;

		public ProductFamily(object user)
			: base("Welririx.MetaData.ProductFamily", "ProductFamily", "ProductFamilyKey", user)
		{
		}

		public string Name
		{
			get { return (string)this["Name"]; }
		}

		public string Owner
		{
			get { return (string)this["Owner"]; }
		}

		public int PrimaryKey
		{
			get { return Convert.ToInt32(KeyValue); }
			set { KeyValue = value; }
		}

		/// <summary>
		/// The family's tables (read when first enumerated).
		/// </summary>
		public ITableCollection Tables
		{
			get
			{
				if (m_Tables == null)
				{
					m_Tables = new TableCollection(User, PrimaryKey);
				}
				return m_Tables;
			}
		}
	}

	/// <summary>
	/// Rows of the ProductFamily table.
	/// </summary>
	internal class ProductFamilyCollection : ComponentCollection, IProductFamilyCollection
	{
		public ProductFamilyCollection(object user)
			: base("Welririx.MetaData.ProductFamilyCollection", "ProductFamily", user)
		{
		}

		protected override object NewItem(DataRow row)
		{
			ProductFamily family = new ProductFamily(User);
			family.Fill(row);
			return family;
		}
	}

	/// <summary>
	/// A table: a row of the MetaTable table.
	/// </summary>
	internal class Table : Component, ITable
	{
		private ProductFamily m_Family;

		public Table(object user)
			: base("Welririx.MetaData.Table", "MetaTable", "TableKey", user)
		{
		}

		public string CommonID
		{
			get { return (string)this["CommonID"]; }
		}

		public int Key
		{
			get { return Convert.ToInt32(KeyValue); }
			set { KeyValue = value; }
		}

		public string Name
		{
			get { return (string)this["Name"]; }
		}

		public object PrimaryKey
		{
			get { return KeyValue; }
		}

		public IProductFamily ProductFamily
		{
			get
			{
				if (m_Family == null)
				{
					m_Family = new ProductFamily(User);
					m_Family.PrimaryKey = Convert.ToInt32(this["ProductFamilyKey"]);
					m_Family.LoadByKey();
				}
				return m_Family;
			}
		}
	}

	/// <summary>
	/// The tables of one product family.
	/// </summary>
	internal class TableCollection : ComponentCollection, ITableCollection
	{
		public TableCollection(object user, int productFamilyKey)
			: base("Welririx.MetaData.TableCollection", "MetaTable", user)
		{
			Conditions["ProductFamilyKey"] = productFamilyKey;
		}

		protected override object NewItem(DataRow row)
		{
			Table table = new Table(User);
			table.Fill(row);
			return table;
		}
	}
}
