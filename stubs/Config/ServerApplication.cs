// Stand-in for the Welririx host: the server application (local strings, system settings, My Welririx configuration, components), reading the module's data files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.Dashboard;
using Welririx.Core.ConfigurationNew.Derived.Welririx8;

namespace Welririx.Core
{
	/// <summary>
	/// The running server application: where its files are, its settings, and the components it creates.
	/// </summary>
	public static class ServerApplication
	{
		/// <summary>
		/// The folder of the application's configuration files (Data/ under the host's base directory).
		/// </summary>
		public static string Path
		{
			get { return System.IO.Path.Combine(Welririx.UI.Web.Host.BaseDirectory, "Data"); }
		}

		/// <summary>
		/// The units of measure of the system settings.
		/// </summary>
		public static UnitsOfMeasureConfiguration UnitsOfMeasureConfig
		{
			get { return SysConfig.Config.UnitsOfMeasure; }
		}

		/// <summary>
		/// A new component of that moniker for the user.
		/// </summary>
		public static IComponent NewComponent(string moniker, object user)
		{
			return Components.New(moniker, user);
		}

		/// <summary>
		/// A new component of that moniker for the user; the middle argument (a data provider in the real host) is not used.
		/// </summary>
		public static IComponent NewComponent(string moniker, object provider, object user)
		{
			return Components.New(moniker, user);
		}

		/// <summary>
		/// The schema loader of a component's data provider.
		/// </summary>
		public static SchemaLoader GetSchemaLoader(object provider)
		{
			return new SchemaLoader(provider);
		}

		/// <summary>
		/// The module's local strings (Data/Strings.xml: &lt;strings&gt;&lt;string id="X"&gt;text {0}&lt;/string&gt;...&lt;/strings&gt;).
		/// </summary>
		public static class Strings
		{
			public const long StringNotFound = 2404;

			private static string s_File;
			private static Dictionary<string, string> s_Strings;

			public static Result LoadLocalString(ref string value, string id)
			{
				return Load(out value, null, id, null);
			}

			public static Result LoadLocalString(ref string value, object source, string id)
			{
				return Load(out value, source, id, null);
			}

			/// <summary>
			/// The string of that id with {0}, {1}, ... replaced by the arguments. A missing id fails and gives the id as text.
			/// </summary>
			public static Result LoadLocalString(out string value, object source, string id, params object[] args)
			{
				return Load(out value, source, id, args);
			}

			private static Result Load(out string value, object source, string id, object[] args)
			{
				Result res = Result.Success;
				string text;
				if (id != null && Table.TryGetValue(id, out text))
				{
					value = args == null || args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
				}
				else
				{
					value = id;
					res += new Result(source, StringNotFound, ResultSeverity.Error, "Local string '" + id + "' not found in " + s_File);
				}
				return res;
			}

			private static Dictionary<string, string> Table
			{
				get
				{
					string file = System.IO.Path.Combine(ServerApplication.Path, "Strings.xml");
					if (s_Strings == null || s_File != file)
					{
						Dictionary<string, string> strings = new Dictionary<string, string>();
						if (File.Exists(file))
						{
							XmlDocument doc = new XmlDocument();
							doc.Load(file);
							foreach (XmlElement e in doc.DocumentElement.SelectNodes("string"))
							{
								strings[e.GetAttribute("id")] = e.InnerText;
							}
						}
						s_Strings = strings;
						s_File = file;
					}
					return s_Strings;
				}
			}
		}

		/// <summary>
		/// The system settings (Data/SysConfig.xml).
		/// </summary>
		public static class SysConfig
		{
			private static SysConfigRoot s_Config;

			public static SysConfigRoot Config
			{
				get
				{
					if (s_Config == null || s_Config.Directory != ServerApplication.Path)
					{
						s_Config = new SysConfigRoot(ConfigXml.Load("SysConfig.xml"), ServerApplication.Path);
					}
					return s_Config;
				}
			}

			/// <summary>
			/// Whether applets open in new browser windows unless the user says otherwise.
			/// </summary>
			public static bool OpenNewWindows
			{
				get { return Config.OpenNewWindows; }
			}

			public static Welririx8Config.RuntimeModes RuntimeMode
			{
				get { return Config.RuntimeMode; }
			}
		}

		/// <summary>
		/// The My Welririx configuration (Data/MyWelririx.xml).
		/// </summary>
		public static class MyWelririx
		{
			private static MyWelririxConfigRoot s_Config;

			public static MyWelririxConfigRoot Config
			{
				get
				{
					if (s_Config == null || s_Config.Directory != ServerApplication.Path)
					{
						s_Config = new MyWelririxConfigRoot(ConfigXml.Load("MyWelririx.xml"), ServerApplication.Path);
					}
					return s_Config;
				}
			}
		}
	}

	/// <summary>
	/// The My Welririx configuration: the families of items, and the items a user's home page starts with.
	/// </summary>
	public class MyWelririxConfigRoot
	{
		internal MyWelririxConfigRoot(XmlElement root, string directory)
		{
			Directory = directory;
			Families = new FamiliesConfigElement(root.SelectSingleNode("families") as XmlElement);
			HomePageItems = root.SelectNodes("homePage/item").Cast<XmlElement>().ToList();
		}

		internal string Directory { get; private set; }

		public FamiliesConfigElement Families { get; private set; }

		/// <summary>
		/// The &lt;item&gt; elements of &lt;homePage&gt;: what a user who saved nothing yet has on the home page.
		/// </summary>
		internal IList<XmlElement> HomePageItems { get; private set; }
	}

	/// <summary>
	/// The system settings: runtime mode, open-new-windows, runtime flags (themes) and units of measure.
	/// </summary>
	public class SysConfigRoot
	{
		internal SysConfigRoot(XmlElement root, string directory)
		{
			Directory = directory;
			RuntimeMode = (Welririx8Config.RuntimeModes)Enum.Parse(typeof(Welririx8Config.RuntimeModes),
				ConfigXml.Text(root, "runtimeMode") ?? "Production");
			OpenNewWindows = ConfigXml.Bool(root, "openNewWindows", false);
			RuntimeFlags = new RuntimeFlagsElement(root.SelectSingleNode("runtimeFlags") as XmlElement);
			UnitsOfMeasure = new UnitsOfMeasureConfiguration(root.SelectSingleNode("unitsOfMeasure") as XmlElement);
		}

		internal string Directory { get; private set; }
		internal Welririx8Config.RuntimeModes RuntimeMode { get; private set; }
		internal bool OpenNewWindows { get; private set; }
		internal UnitsOfMeasureConfiguration UnitsOfMeasure { get; private set; }

		public RuntimeFlagsElement RuntimeFlags { get; private set; }
	}

	/// <summary>
	/// The runtime flags of the system settings.
	/// </summary>
	public class RuntimeFlagsElement
	{
		internal RuntimeFlagsElement(XmlElement element)
		{
			XmlElement themes = element == null ? null : element.SelectSingleNode("themes") as XmlElement;
			Themes = themes == null ? null : new ThemesConfigElement(themes);
		}

		/// <summary>
		/// The themes offered, or null when the settings list none.
		/// </summary>
		public ThemesConfigElement Themes { get; private set; }
	}

	/// <summary>
	/// The units of measure known to the system.
	/// </summary>
	public class UnitsOfMeasureConfiguration
	{
		private readonly List<LinearUnit> m_LinearUnits = new List<LinearUnit>();

		internal UnitsOfMeasureConfiguration(XmlElement element)
		{
			if (element != null)
			{
				foreach (XmlElement unit in element.SelectNodes("linearUnit"))
				{
					m_LinearUnits.Add(new LinearUnit(ConfigXml.Text(unit, "name"), ConfigXml.Text(unit, "unitName")));
				}
			}
		}

		/// <summary>
		/// The linear unit of that name (any case), or null.
		/// </summary>
		public LinearUnit GetLinearUnit(string name)
		{
			return m_LinearUnits.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>
	/// A unit of length.
	/// </summary>
	public class LinearUnit
	{
		internal LinearUnit(string name, string unitName)
		{
			Name = name;
			UnitName = unitName;
		}

		internal string Name { get; private set; }

		/// <summary>
		/// The name shown to users.
		/// </summary>
		public string UnitName { get; private set; }
	}

	/// <summary>
	/// Names of the session slots the framework shares with modules.
	/// </summary>
	public static class SessionConstants
	{
		/// <summary>
		/// The preferences dialog's working copy of the user's My Welririx items, until Apply saves it.
		/// </summary>
		public static string TempUserDashboardConfigs
		{
			get { return "TempUserDashboardConfigs"; }
		}
	}
}
