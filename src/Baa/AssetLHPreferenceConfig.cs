using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Prefs;
using Welririx.Core.Security;

namespace Welririx.MyWelririx.Baa
{
	/// <summary>
	/// The history items of the asset life history, in the user's order, each with its display options. The items and
	/// their options are a fixed list; the order and the chosen option come from the user's preferences, where each item is kept as
	/// "order;ID;option" (the default: its place in the list, "Expanded").
	/// </summary>
	public class AssetLHPreferenceConfig
	{
		internal const string KeyPrefix = "AssetLifeHistory.";
		internal const string DefaultOption = "Expanded";

		/// <summary>
		/// The history items (ID, name), in their default order.
		/// </summary>
		private static readonly string[,] m_DefaultItems =
		{
			{ "WorkOrders", "Work Orders" },
			{ "ServiceRequests", "Service Requests" },
			{ "Inspections", "Inspections" },
			{ "InspectionSchedules", "Inspection Schedules" },
			{ "MaintenanceSchedules", "Maintenance Schedules" },
			{ "Failures", "Failures" },
			{ "Warranties", "Warranties" },
			{ "Contacts", "Contacts" },
			{ "AssociatedParts", "Associated Parts" },
			{ "AssetIndexes", "Asset Indexes" },
			{ "Usage", "Usage" },
			{ "UsageAreaHistory", "Usage Area History" },
			{ "FuelUsage", "Fuel Usage" },
			{ "LocationHistory", "Location History" },
			{ "Valuations", "Valuations" },
			{ "UsePermits", "Use Permits" },
			{ "AssetGroups", "Asset Groups" },
			{ "AssetRiskEvents", "Asset Risk Events" }
		};

		/// <summary>
		/// The display options of every history item (ID, text).
		/// </summary>
		private static readonly string[,] m_Options =
		{
			{ "Expanded", "Show expanded" },
			{ "Collapsed", "Show collapsed" },
			{ "Hidden", "Do not show" }
		};

		public AssetLHPreferenceConfig()
		{
			Items = new List<AssetLHPreferenceItem>();
		}

		/// <summary>
		/// The items, numbered 1 to Count in the user's order (after Load).
		/// </summary>
		public List<AssetLHPreferenceItem> Items
		{
			get;
			private set;
		}

		/// <summary>
		/// Reads the items from the signed-in user's preferences.
		/// </summary>
		public Result Load()
		{
			Result res = Result.Success;
			UserPreferences preferences = UserSecurityService.CurrentUser.Preferences;
			Items = new List<AssetLHPreferenceItem>();
			for (int i = 0; i < m_DefaultItems.GetLength(0); i++)
			{
				// The ID stored in the middle field is never read; the item's ID and name always
				// come from the fixed list, so only the first and third fields matter.
				string[] saved = ReadItem(preferences, m_DefaultItems[i, 0]).Split(';');
				int order;
				// With fewer than three fields or a non-numeric order, the item takes its 1-based
				// place in the list. "x;Failures;Hidden" gets order 6 but keeps Hidden.
				if (saved.Length < 3 || !int.TryParse(saved[0], out order))
				{
					order = i + 1;
				}
				// Each item gets its own options list, so changing one item's options leaves the
				// others alone.
				ArrayList options = new ArrayList();
				for (int o = 0; o < m_Options.GetLength(0); o++)
				{
					options.Add(new AssetLHPreferenceOption(m_Options[o, 0], m_Options[o, 1]));
				}
				// In the user's order: after the items of the same or a lower order, so equal orders keep the list's order.
				int at = Items.Count;
				// Example: saved orders A=2, B=1, C=2 give B, A, C.
				while (at > 0 && Items[at - 1].Order > order)
				{
					at--;
				}
				AssetLHPreferenceItem item = new AssetLHPreferenceItem(m_DefaultItems[i, 0], m_DefaultItems[i, 1], order, options);
				// The option text is taken as saved, without checking it against the option IDs.
				item.Selected = saved.Length < 3 ? DefaultOption : saved[2];
				Items.Insert(at, item);
			}
			// Number them 1..Count.
			for (int i = 0; i < Items.Count; i++)
			{
				// Gaps and duplicates in the saved orders are closed here, so 5, 5, 9 become 1, 2,
				// 3. The stored preferences are not changed.
				Items[i].Order = i + 1;
			}
			return res;
		}

		/// <summary>
		/// The user's value of a history item: "order;ID;option".
		/// </summary>
		internal static string ReadItem(UserPreferences preferences, string id)
		{
			// An absent value, or one that is not a string, reads as the default.
			string value = preferences.Get(KeyPrefix + id) as string;
			if (value == null)
			{
				value = DefaultValue(id);
			}
			return value;
		}

		/// <summary>
		/// The value of a history item the user has not changed: its place in the list, expanded.
		/// </summary>
		private static string DefaultValue(string id)
		{
			// Stays 0 for an ID not in the list, giving "0;ID;Expanded". The IDs are distinct, so
			// at most one row matches.
			int order = 0;
			for (int i = 0; i < m_DefaultItems.GetLength(0); i++)
			{
				if (m_DefaultItems[i, 0] == id)
				{
					order = i + 1;
				}
			}
			return order + ";" + id + ";" + DefaultOption;
		}
	}

	/// <summary>
	/// A history item of the asset life history: its place, its display options and the chosen one.
	/// </summary>
	public class AssetLHPreferenceItem
	{
		public AssetLHPreferenceItem(string id, string name, int order, ArrayList options)
		{
			ID = id;
			Name = name;
			Order = order;
			Options = options;
		}

		public string ID
		{
			get;
			private set;
		}

		public string Name
		{
			get;
			private set;
		}

		/// <summary>
		/// The place of the item, from 1.
		/// </summary>
		public int Order
		{
			get;
			internal set;
		}

		/// <summary>
		/// The display options, each an AssetLHPreferenceOption.
		/// </summary>
		public ArrayList Options
		{
			get;
			private set;
		}

		/// <summary>
		/// The OptionID of the display option the user chose in the preferences dialog.
		/// </summary>
		public string Selected
		{
			get;
			set;
		}
	}

	/// <summary>
	/// A display option of a history item.
	/// </summary>
	public class AssetLHPreferenceOption
	{
		public AssetLHPreferenceOption(string optionId, string optionValue)
		{
			OptionID = optionId;
			OptionValue = optionValue;
		}

		public string OptionID
		{
			get;
			private set;
		}

		/// <summary>
		/// The text shown for the option.
		/// </summary>
		public string OptionValue
		{
			get;
			private set;
		}
	}
}
