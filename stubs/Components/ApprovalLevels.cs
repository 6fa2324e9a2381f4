// Stand-in for the Welririx host: the approval levels of work orders and of requisitions, rows of the sample database.
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.WorkManagement
{
	/// <summary>
	/// A level at which work orders are approved.
	/// </summary>
	public interface IWOApprovalLevel
	{
		WOApprovalType ApprovalType { get; }
		object Name { get; }
		object WOApprovalLevelKey { get; }
	}

	/// <summary>
	/// All work order approval levels.
	/// </summary>
	public interface IWOApprovalLevelCollection : IEnumerable
	{
		Result Load();
	}

	/// <summary>
	/// What a work order approval is about (cost, safety, ...).
	/// </summary>
	public class WOApprovalType
	{
		internal WOApprovalType(string name)
		{
			Name = name;
		}

		public object Name { get; private set; }
	}

	/// <summary>
	/// A row of the WOApprovalLevel table.
	/// </summary>
	internal class WOApprovalLevel : Component, IWOApprovalLevel
	{
		public WOApprovalLevel(object user)
			: base("Welririx.WorkManagement.WOApprovalLevel", "WOApprovalLevel", "WOApprovalLevelKey", user)
		{
		}

		public WOApprovalType ApprovalType
		{
			get { return new WOApprovalType((string)this["ApprovalType"]); }
		}

		public object Name
		{
			get { return this["Name"]; }
		}

		public object WOApprovalLevelKey
		{
			get { return KeyValue; }
		}
	}

	/// <summary>
	/// Rows of the WOApprovalLevel table.
	/// </summary>
	internal class WOApprovalLevelCollection : ComponentCollection, IWOApprovalLevelCollection
	{
		public WOApprovalLevelCollection(object user)
			: base("Welririx.WorkManagement.WOApprovalLevelCollection", "WOApprovalLevel", user)
		{
			SetOrderBy("WOApprovalLevelKey", Welririx.Core.Data.OrderByDirection.Asc);
		}

		protected override object NewItem(DataRow row)
		{
			WOApprovalLevel level = new WOApprovalLevel(User);
			level.Fill(row);
			return level;
		}
	}
}

namespace Welririx.Inventory.MaterialsManagement
{
	/// <summary>
	/// A level at which requisitions are approved.
	/// </summary>
	public interface IReqApprovalLevel
	{
		object ApprovalType { get; }
		object Name { get; }
		object ReqApprovalLevelKey { get; }
	}

	/// <summary>
	/// All requisition approval levels.
	/// </summary>
	public interface IReqApprovalLevelCollection : IEnumerable
	{
		Result Load();
	}

	/// <summary>
	/// A row of the ReqApprovalLevel table.
	/// </summary>
	internal class ReqApprovalLevel : Component, IReqApprovalLevel
	{
		public ReqApprovalLevel(object user)
			: base("Welririx.Inventory.MaterialsManagement.ReqApprovalLevel", "ReqApprovalLevel", "ReqApprovalLevelKey", user)
		{
		}

		public object ApprovalType
		{
			get { return this["ApprovalType"]; }
		}

		public object Name
		{
			get { return this["Name"]; }
		}

		public object ReqApprovalLevelKey
		{
			get { return KeyValue; }
		}
	}

	/// <summary>
	/// Rows of the ReqApprovalLevel table.
	/// </summary>
	internal class ReqApprovalLevelCollection : ComponentCollection, IReqApprovalLevelCollection
	{
		public ReqApprovalLevelCollection(object user)
			: base("Welririx.Inventory.MaterialsManagement.ReqApprovalLevelCollection", "ReqApprovalLevel", user)
		{
			SetOrderBy("ReqApprovalLevelKey", Welririx.Core.Data.OrderByDirection.Asc);
		}

		protected override object NewItem(DataRow row)
		{
			ReqApprovalLevel level = new ReqApprovalLevel(User);
			level.Fill(row);
			return level;
		}
	}
}
