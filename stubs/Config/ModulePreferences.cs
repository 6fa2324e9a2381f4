// Stand-in for the Welririx host: preferences of other product modules (GIS, work management) that My Welririx edits, kept in the user's preferences.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.Prefs;
using Welririx.Core.Security;

namespace Welririx.GIS
{
	/// <summary>
	/// The user's GIS preferences: the map browser in place of My Welririx, and which map queries show on the map.
	/// </summary>
	[Serializable]
	public class GISPreferences
	{
		private const string ReplaceKey = "GIS.ReplaceMyWelririx";
		private const string TurnedOnKey = "GIS.ShowTurnedOn";
		private const string TurnedOffKey = "GIS.ShowTurnedOff";

		public GISPreferences(UserPreferences preferences)
		{
			ReplaceMyWelririx = preferences.Get(ReplaceKey, false);
			ShowTurnedOn = ParseKeys(preferences.Get(TurnedOnKey, ""));
			ShowTurnedOff = ParseKeys(preferences.Get(TurnedOffKey, ""));
		}

		/// <summary>
		/// Whether the home page is the map browser instead of My Welririx.
		/// </summary>
		public bool ReplaceMyWelririx { get; set; }

		/// <summary>
		/// Keys of the map queries the user turned on.
		/// </summary>
		public List<int> ShowTurnedOn { get; private set; }

		/// <summary>
		/// Keys of the map queries the user turned off.
		/// </summary>
		public List<int> ShowTurnedOff { get; private set; }

		/// <summary>
		/// "On", "Off", or "" when the user left the query's default.
		/// </summary>
		public object GetDisplayPreference(int mapQueryKey)
		{
			if (ShowTurnedOn.Contains(mapQueryKey))
			{
				return "On";
			}
			return ShowTurnedOff.Contains(mapQueryKey) ? "Off" : "";
		}

		/// <summary>
		/// Writes these values into the user's preferences and saves them.
		/// </summary>
		public void SavePreferences(UserPreferences preferences, User user)
		{
			preferences.Set(ReplaceMyWelririx, ReplaceKey);
			preferences.Set(string.Join(",", ShowTurnedOn), TurnedOnKey);
			preferences.Set(string.Join(",", ShowTurnedOff), TurnedOffKey);
			preferences.Save();
		}

		private static List<int> ParseKeys(string text)
		{
			return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
		}
	}
}

namespace Welririx.WorkManagement
{
	/// <summary>
	/// The user's layout of the work order summary: classic layout, information tab first, and the panels and quick links
	/// shown. Each entry of m_alPanel and m_alQuickLink is an ArrayList { display (bool), sort order (int), local string id of its name }.
	/// </summary>
	[Serializable]
	public class WorkOrderSummaryPreferences
	{
		private const string ClassicKey = "WOSummary.UseClassicLayout";
		private const string InfoTabKey = "WOSummary.InformationTabFirst";
		private const string PanelsKey = "WOSummary.Panels";
		private const string QuickLinksKey = "WOSummary.QuickLinks";

		/// <summary>
		/// The panels, and the quick links, a user starts with.
		/// </summary>
		private const string DefaultPanels = "True,1,WOSummaryPanelGeneral;True,2,WOSummaryPanelTasks;True,3,WOSummaryPanelLabor;False,4,WOSummaryPanelMaterials";
		private const string DefaultQuickLinks = "True,1,WOSummaryLinkAsset;True,2,WOSummaryLinkServiceRequests;False,3,WOSummaryLinkHistory";

		public bool m_UseClassicLayout;
		public bool m_InformationTabFirst;
		public ArrayList m_alPanel;
		public ArrayList m_alQuickLink;

		public WorkOrderSummaryPreferences(UserPreferences preferences)
		{
			m_UseClassicLayout = preferences.Get(ClassicKey, false);
			m_InformationTabFirst = preferences.Get(InfoTabKey, false);
			m_alPanel = Parse(preferences.Get(PanelsKey, DefaultPanels));
			m_alQuickLink = Parse(preferences.Get(QuickLinksKey, DefaultQuickLinks));
		}

		/// <summary>
		/// Writes these values into the user's preferences and saves them.
		/// </summary>
		public void SavePreferences(UserPreferences preferences, User user)
		{
			preferences.Set(m_UseClassicLayout, ClassicKey);
			preferences.Set(m_InformationTabFirst, InfoTabKey);
			preferences.Set(Format(m_alPanel), PanelsKey);
			preferences.Set(Format(m_alQuickLink), QuickLinksKey);
			preferences.Save();
		}

		private static ArrayList Parse(string text)
		{
			ArrayList entries = new ArrayList();
			foreach (string entry in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(',');
				entries.Add(new ArrayList { bool.Parse(parts[0]), int.Parse(parts[1]), parts[2] });
			}
			return entries;
		}

		private static string Format(ArrayList entries)
		{
			return string.Join(";", entries.Cast<ArrayList>().Select(e => e[0] + "," + e[1] + "," + e[2]));
		}
	}
}
