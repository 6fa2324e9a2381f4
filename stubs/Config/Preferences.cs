// Stand-in for the Welririx host: the user's stored preferences, kept for the run (what was saved is what is read back).
using System;
using System.Collections.Generic;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.Prefs
{
	/// <summary>
	/// Named preference values: a working set that Set changes and Save stores.
	/// </summary>
	public abstract class ObjectPreferences
	{
		protected Dictionary<string, object> m_Values = new Dictionary<string, object>();

		/// <summary>
		/// The value of that key in the working set, or null.
		/// </summary>
		public object Get(string key)
		{
			object value;
			return m_Values.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// Changes a value of the working set (null removes it); Save stores it.
		/// </summary>
		public void Set(object value, string key)
		{
			if (value == null)
			{
				m_Values.Remove(key);
			}
			else
			{
				m_Values[key] = value;
			}
		}

		/// <summary>
		/// Stores the working set.
		/// </summary>
		public abstract Result Save();

		internal IEnumerable<string> Keys
		{
			get { return new List<string>(m_Values.Keys); }
		}

		internal T Get<T>(string key, T defaultValue)
		{
			object value = Get(key);
			return value is T ? (T)value : defaultValue;
		}
	}

	/// <summary>
	/// Preferences stored in the database: Save stores the working set, Reload reads the stored set back, DeleteAll removes it.
	/// </summary>
	public class DatabaseStoredPreferences : ObjectPreferences
	{
		private Dictionary<string, object> m_Stored = new Dictionary<string, object>();

		public override Result Save()
		{
			m_Stored = new Dictionary<string, object>(m_Values);
			return Result.Success;
		}

		/// <summary>
		/// Drops unsaved changes: the working set becomes what was stored.
		/// </summary>
		public void Reload()
		{
			m_Values = new Dictionary<string, object>(m_Stored);
		}

		/// <summary>
		/// Removes every stored value; the working set is unchanged until Reload.
		/// </summary>
		public Result DeleteAll()
		{
			m_Stored.Clear();
			return Result.Success;
		}
	}

	/// <summary>
	/// A user's preferences, one object per user name for the run.
	/// </summary>
	public class UserPreferences : DatabaseStoredPreferences
	{
		internal static readonly Dictionary<string, UserPreferences> s_Users = new Dictionary<string, UserPreferences>();

		private UserPreferences(string userName)
		{
			UserName = userName;
		}

		/// <summary>
		/// The preferences of that user, kept for the run.
		/// </summary>
		public static UserPreferences ForUser(string userName)
		{
			UserPreferences prefs;
			if (!s_Users.TryGetValue(userName, out prefs))
			{
				prefs = new UserPreferences(userName);
				s_Users[userName] = prefs;
			}
			return prefs;
		}

		public string UserName { get; private set; }

		public bool DisableTooltips
		{
			get { return Get("DisableTooltips", false); }
			set { Set(value, "DisableTooltips"); }
		}

		public bool HeaderHidden
		{
			get { return Get("HeaderHidden", false); }
			set { Set(value, "HeaderHidden"); }
		}

		public bool MenuCollapse
		{
			get { return Get("MenuCollapse", false); }
			set { Set(value, "MenuCollapse"); }
		}

		/// <summary>
		/// Whether applets open in new windows; the system setting until the user chooses.
		/// </summary>
		public bool OpenNewWindows
		{
			get { return Get("OpenNewWindows", ServerApplication.SysConfig.OpenNewWindows); }
			set { Set(value, "OpenNewWindows"); }
		}

		public bool ShowContentManagerButton
		{
			get { return Get("ShowContentManagerButton", false); }
			set { Set(value, "ShowContentManagerButton"); }
		}

		public bool ShowDeveloperTools
		{
			get { return Get("ShowDeveloperTools", false); }
			set { Set(value, "ShowDeveloperTools"); }
		}

		/// <summary>
		/// The package of the chosen theme; empty for none.
		/// </summary>
		public string Theme
		{
			get { return Get("Theme", ""); }
			set { Set(value, "Theme"); }
		}
	}

	/// <summary>
	/// Applies a user's stored control personalization to the controls of a view.
	/// </summary>
	public class ControlPreferenceService
	{
		/// <summary>
		/// Key prefix of a personalized control's preference: "Control." + view + "." + control id.
		/// </summary>
		private const string KeyPrefix = "Control.";

		private readonly UserPreferences m_Preferences;

		public ControlPreferenceService(UserPreferences preferences)
		{
			m_Preferences = preferences;
		}

		/// <summary>
		/// Whether the view has controls the user personalized ("Control." + view + "." + control id keys) that are on the page:
		/// then the command that adds the module settings commands, else null.
		/// </summary>
		public CmdAddModuleSettingsCommands ApplyPreferences(object viewPage, Func<string, IPersonalizable> finder)
		{
			string prefix = KeyPrefix + viewPage + ".";
			foreach (string key in m_Preferences.Keys)
			{
				if (key.StartsWith(prefix, StringComparison.Ordinal) && finder(key.Substring(prefix.Length)) != null)
				{
					return new CmdAddModuleSettingsCommands();
				}
			}
			return null;
		}
	}
}
