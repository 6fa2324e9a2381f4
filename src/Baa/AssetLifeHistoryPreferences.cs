/*
 * Loads the signed-in user's asset life history preferences into properties and writes them back.
 * There are four recent-activity flags and eighteen history item strings in the form
 * "order;ID;option". The constructor reads each flag through ReadFlag and each item through
 * AssetLHPreferenceConfig.ReadItem, so a value the user never saved gets its default.
 * SavePreferences sets every value under the same keys and then saves once. Because the keys are
 * shared with AssetLHPreferenceConfig, its Load sees what this class stores.
 */
using System;
using Welririx.Core.Prefs;
using Welririx.Core.Security;

namespace Welririx.MyWelririx.Baa
{
	/// <summary>
	/// The user's asset life history preferences: the recent activity shown, and for each history item its place and
	/// display option, kept as "order;ID;option" (see AssetLHPreferenceConfig).
	/// </summary>
	[Serializable()]
	public class AssetLifeHistoryPreferences
	{
		/// <summary>
		/// Taken from AssetLHPreferenceConfig so both classes use the same keys; "WorkStatus" is
		/// stored as "AssetLifeHistory.WorkStatus".
		/// </summary>
		private const string KeyPrefix = AssetLHPreferenceConfig.KeyPrefix;

		public AssetLifeHistoryPreferences(UserPreferences preferences)
		{
			// A flag missing from the preferences, or stored as anything but a bool, reads as
			// true.
			this.WorkStatus = ReadFlag(preferences, "WorkStatus");
			this.RecentWorkOrders = ReadFlag(preferences, "RecentWorkOrders");
			this.RecentServiceRequests = ReadFlag(preferences, "RecentServiceRequests");
			this.RecentInspections = ReadFlag(preferences, "RecentInspections");

			// An unsaved item falls back to its place in the default list, expanded: an unsaved
			// Failures reads as "6;Failures;Expanded", because Failures is sixth in that list.
			this.AssetGroups = AssetLHPreferenceConfig.ReadItem(preferences, "AssetGroups");
			this.AssetIndexes = AssetLHPreferenceConfig.ReadItem(preferences, "AssetIndexes");
			this.AssetRiskEvents = AssetLHPreferenceConfig.ReadItem(preferences, "AssetRiskEvents");
			this.AssociatedParts = AssetLHPreferenceConfig.ReadItem(preferences, "AssociatedParts");
			this.Contacts = AssetLHPreferenceConfig.ReadItem(preferences, "Contacts");
			this.Failures = AssetLHPreferenceConfig.ReadItem(preferences, "Failures");
			this.FuelUsage = AssetLHPreferenceConfig.ReadItem(preferences, "FuelUsage");
			this.InspectionSchedules = AssetLHPreferenceConfig.ReadItem(preferences, "InspectionSchedules");
			this.Inspections = AssetLHPreferenceConfig.ReadItem(preferences, "Inspections");
			this.LocationHistory = AssetLHPreferenceConfig.ReadItem(preferences, "LocationHistory");
			this.MaintenanceSchedules = AssetLHPreferenceConfig.ReadItem(preferences, "MaintenanceSchedules");
			this.ServiceRequests = AssetLHPreferenceConfig.ReadItem(preferences, "ServiceRequests");
			this.Usage = AssetLHPreferenceConfig.ReadItem(preferences, "Usage");
			this.UsageAreaHistory = AssetLHPreferenceConfig.ReadItem(preferences, "UsageAreaHistory");
			this.UsePermits = AssetLHPreferenceConfig.ReadItem(preferences, "UsePermits");
			this.Valuations = AssetLHPreferenceConfig.ReadItem(preferences, "Valuations");
			this.Warranties = AssetLHPreferenceConfig.ReadItem(preferences, "Warranties");
			this.WorkOrders = AssetLHPreferenceConfig.ReadItem(preferences, "WorkOrders");
		}

		public bool WorkStatus
		{
			get;
			set;
		}

		public bool RecentWorkOrders
		{
			get;
			set;
		}

		public bool RecentServiceRequests
		{
			get;
			set;
		}

		public bool RecentInspections
		{
			get;
			set;
		}

		/// <summary>
		/// Kept exactly as stored. AssetLHPreferenceConfig.Load splits it on ';'. If there are
		/// fewer than three parts, it uses the list place and "Expanded". If only the order is not
		/// a number, it uses the list place and keeps the stored option.
		/// </summary>
		public string AssetGroups
		{
			get;
			set;
		}

		public string AssetIndexes
		{
			get;
			set;
		}

		public string AssetRiskEvents
		{
			get;
			set;
		}

		public string AssociatedParts
		{
			get;
			set;
		}

		public string Contacts
		{
			get;
			set;
		}

		public string Failures
		{
			get;
			set;
		}

		public string FuelUsage
		{
			get;
			set;
		}

		public string InspectionSchedules
		{
			get;
			set;
		}

		public string Inspections
		{
			get;
			set;
		}

		public string LocationHistory
		{
			get;
			set;
		}

		public string MaintenanceSchedules
		{
			get;
			set;
		}

		public string ServiceRequests
		{
			get;
			set;
		}

		public string Usage
		{
			get;
			set;
		}

		public string UsageAreaHistory
		{
			get;
			set;
		}

		public string UsePermits
		{
			get;
			set;
		}

		public string Valuations
		{
			get;
			set;
		}

		public string Warranties
		{
			get;
			set;
		}

		public string WorkOrders
		{
			get;
			set;
		}

		/// <summary>
		/// Writes these values into the user's preferences and saves them.
		/// </summary>
		public void SavePreferences(UserPreferences preferences, User user)
		{
			// Set takes the value first and the key second. The keys must match the ones the
			// constructor reads, or the saved value is never read back.
			preferences.Set(WorkStatus, KeyPrefix + "WorkStatus");
			preferences.Set(RecentWorkOrders, KeyPrefix + "RecentWorkOrders");
			preferences.Set(RecentServiceRequests, KeyPrefix + "RecentServiceRequests");
			preferences.Set(RecentInspections, KeyPrefix + "RecentInspections");

			// The item strings are written without any check of their "order;ID;option" form. Load
			// then handles a malformed value in the way described on the properties.
			preferences.Set(AssetGroups, KeyPrefix + "AssetGroups");
			preferences.Set(AssetIndexes, KeyPrefix + "AssetIndexes");
			preferences.Set(AssetRiskEvents, KeyPrefix + "AssetRiskEvents");
			preferences.Set(AssociatedParts, KeyPrefix + "AssociatedParts");
			preferences.Set(Contacts, KeyPrefix + "Contacts");
			preferences.Set(Failures, KeyPrefix + "Failures");
			preferences.Set(FuelUsage, KeyPrefix + "FuelUsage");
			preferences.Set(InspectionSchedules, KeyPrefix + "InspectionSchedules");
			preferences.Set(Inspections, KeyPrefix + "Inspections");
			preferences.Set(LocationHistory, KeyPrefix + "LocationHistory");
			preferences.Set(MaintenanceSchedules, KeyPrefix + "MaintenanceSchedules");
			preferences.Set(ServiceRequests, KeyPrefix + "ServiceRequests");
			preferences.Set(Usage, KeyPrefix + "Usage");
			preferences.Set(UsageAreaHistory, KeyPrefix + "UsageAreaHistory");
			preferences.Set(UsePermits, KeyPrefix + "UsePermits");
			preferences.Set(Valuations, KeyPrefix + "Valuations");
			preferences.Set(Warranties, KeyPrefix + "Warranties");
			preferences.Set(WorkOrders, KeyPrefix + "WorkOrders");
			// Save is called once, after all the values are set, so the new values are stored
			// together.
			preferences.Save();
		}

		/// <summary>
		/// A recent-activity flag of the user; shown (true) until the user turns it off.
		/// </summary>
		private static bool ReadFlag(UserPreferences preferences, string name)
		{
			// Looked up under the same prefix as the history items.
			object value = preferences.Get(KeyPrefix + name);
			return value is bool ? (bool)value : true;
		}
	}
}
