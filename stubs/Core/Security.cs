// Stand-in for the Welririx host: the signed-in user (name, employee, granted access ids, preferences) and the service
// that gives the current user. Licences are a licence server's answer, and this host's server refuses every one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Welririx.Core.Data;
using Welririx.Core.Prefs;

namespace Welririx.Core.Security
{
	/// <summary>
	/// The employee a user is.
	/// </summary>
	public class Employee
	{
		public Employee(string employeeId, string name)
		{
			EmployeeID = employeeId;
			Name = name;
		}

		public string EmployeeID { get; private set; }

		public string Name { get; private set; }
	}

	/// <summary>
	/// A signed-in user, read from a small settings file (HostData/user.xml).
	/// </summary>
	public class User
	{
		private readonly HashSet<int> m_GrantedAccess = new HashSet<int>();
		private readonly CDBProvider m_Provider = new CDBProvider();

		private User()
		{
		}

		/// <summary>
		/// Signs in the user of the settings file: &lt;user name=".."&gt; with &lt;employee id=".." name=".."/&gt; and
		/// one &lt;access id=".."/&gt; per access id granted; sso="true" when the user signed in by single sign-on, and one
		/// &lt;preference key=".." value=".."/&gt; per stored preference.
		/// </summary>
		public static User SignIn(string settingsFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(settingsFile);
			XmlElement root = doc.DocumentElement;
			User user = new User();
			user.UserName = root.GetAttribute("name");
			XmlElement employee = root["employee"];
			if (employee != null)
			{
				user.Employee = new Employee(employee.GetAttribute("id"), employee.GetAttribute("name"));
			}
			foreach (XmlElement access in root.SelectNodes("access"))
			{
				user.m_GrantedAccess.Add(int.Parse(access.GetAttribute("id"), CultureInfo.InvariantCulture));
			}
			user.LoggedInUsingSSO = root.GetAttribute("sso") == "true";
			foreach (XmlElement preference in root.SelectNodes("preference"))
			{
				user.Preferences.Set(preference.GetAttribute("value"), preference.GetAttribute("key"));
			}
			user.Preferences.Save();
			return user;
		}

		public string UserName { get; private set; }

		/// <summary>
		/// Whether the user signed in by single sign-on.
		/// </summary>
		public bool LoggedInUsingSSO { get; private set; }

		/// <summary>
		/// The employee the user is, or null.
		/// </summary>
		public Employee Employee { get; private set; }

		/// <summary>
		/// True when the access id is granted to the user; access id 0 restricts nothing.
		/// </summary>
		public bool HasAccess(int accessId)
		{
			return accessId == 0 || m_GrantedAccess.Contains(accessId);
		}

		/// <summary>
		/// The licence server's answer for a user licence: it refuses every licence.
		/// </summary>
		public bool HasLicense(string license)
		{
			return false;
		}

		/// <summary>
		/// The licence server's answer for a server licence: it refuses every licence.
		/// </summary>
		public bool HasPurchasedServerLicense(string license)
		{
			return false;
		}

		/// <summary>
		/// The user's preferences, kept by the host for the run.
		/// </summary>
		public UserPreferences Preferences
		{
			get { return UserPreferences.ForUser(UserName); }
		}

		/// <summary>
		/// Whether the user chose to suspend the personalization of the pages.
		/// </summary>
		public bool SuspendPreferences { get; set; }

		/// <summary>
		/// The database the user works in: the sample database.
		/// </summary>
		public CDBProvider UsersDefaultProvider
		{
			get { return m_Provider; }
		}
	}

	/// <summary>
	/// The user of the current request.
	/// </summary>
	public static class UserSecurityService
	{
		public static bool IsCurrentUserAvailable
		{
			get { return Welririx.UI.Web.Host.CurrentUser != null; }
		}

		public static User CurrentUser
		{
			get { return Welririx.UI.Web.Host.CurrentUser; }
		}
	}
}
