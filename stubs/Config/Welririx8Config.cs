// Stand-in for the Welririx host: the system settings' runtime elements (themes, runtime mode), read from Data/SysConfig.xml.
using System.Collections.Generic;
using System.Xml;
using Welririx.Core.ConfigurationNew.Derived.Dashboard;

namespace Welririx.Core.ConfigurationNew.Derived.Welririx8
{
	/// <summary>
	/// The system configuration's runtime settings.
	/// </summary>
	public class Welririx8Config
	{
		/// <summary>
		/// How the server runs; developer tools are offered only in Development.
		/// </summary>
		public enum RuntimeModes
		{
			Production,
			Development
		}
	}

	/// <summary>
	/// The themes a user can pick.
	/// </summary>
	public class ThemesConfigElement
	{
		private readonly List<ThemeConfigElement> m_Themes = new List<ThemeConfigElement>();

		internal ThemesConfigElement(XmlElement element)
		{
			foreach (XmlElement theme in element.SelectNodes("theme"))
			{
				m_Themes.Add(new ThemeConfigElement(theme));
			}
		}

		public IEnumerable<ThemeConfigElement> Themes
		{
			get { return m_Themes; }
		}
	}

	/// <summary>
	/// A theme: the name shown, and the package stored in the user's preferences.
	/// </summary>
	public class ThemeConfigElement
	{
		internal ThemeConfigElement(XmlElement element)
		{
			Name = ConfigXml.Text(element, "name");
			Package = ConfigXml.Text(element, "package");
		}

		public string Name { get; private set; }
		public string Package { get; private set; }
	}
}
