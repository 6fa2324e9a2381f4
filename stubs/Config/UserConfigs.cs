// Stand-in for the Welririx host: a user's My Welririx items (dashboards with panels and gauges, to-do lists, custom boxes), kept for the run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web.SessionState;
using System.Xml;
using Welririx.Core;
using Welririx.Core.ConfigurationNew.Derived.Dashboard;
using Welririx.Core.Security;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A user's copy of a configured item: where it sits on the home page, whether it shows, its title and refresh rate.
	/// The configured item is found again by family and item name.
	/// </summary>
	public class MyWelririxItemUserConfig
	{
		private static int s_LastId;

		private int m_Left;
		private int m_Top;

		internal MyWelririxItemUserConfig(IMyWelririxItemConfigElement config)
		{
			UserConfigId = "item" + ++s_LastId;
			FamilyName = config.ParentFamily.Name;
			ItemName = config.Name;
			Title = config.Title;
			Width = 400;
			Height = 300;
			IsWelririx8HomePageItem = true;
		}

		/// <summary>
		/// The user's item for a configured item: a DashboardUserConfig, ToDoListUserConfig or CustomBoxUserConfig; null for another kind.
		/// </summary>
		public static MyWelririxItemUserConfig CreateUserConfig(IMyWelririxItemConfigElement config)
		{
			if (config is DashboardConfigElement)
			{
				return new DashboardUserConfig((DashboardConfigElement)config);
			}
			if (config is TodoListConfigElement)
			{
				return new ToDoListUserConfig(config);
			}
			if (config is CustomGroupBoxElement)
			{
				return new CustomBoxUserConfig(config);
			}
			return null;
		}

		/// <summary>
		/// Unique among the user's items.
		/// </summary>
		public string UserConfigId { get; internal set; }

		internal string FamilyName { get; private set; }
		internal string ItemName { get; private set; }

		/// <summary>
		/// The configured item, or null when the configuration no longer has it.
		/// </summary>
		public IMyWelririxItemConfigElement GlobalConfig
		{
			get
			{
				FamilyConfigElement family = ServerApplication.MyWelririx.Config.Families.GetFamily(FamilyName);
				return family == null ? null : family.GetItem(ItemName);
			}
		}

		public bool DoesGlobalConfigExist
		{
			get { return GlobalConfig != null; }
		}

		public string Title { get; set; }
		public virtual bool Show { get; set; }
		public int DisplayOrder { get; set; }
		public int RefreshRate { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }

		/// <summary>
		/// True for an item of the home page, false for a copy put on the desktop.
		/// </summary>
		public bool IsWelririx8HomePageItem { get; set; }

		public int Left
		{
			get { return m_Left; }
			set { m_Left = value; PositionSet = true; }
		}

		public int Top
		{
			get { return m_Top; }
			set { m_Top = value; PositionSet = true; }
		}

		/// <summary>
		/// Whether Left and Top were given; otherwise the home page places the item itself.
		/// </summary>
		public bool PositionSet { get; private set; }

		public void UnsetPosition()
		{
			m_Left = 0;
			m_Top = 0;
			PositionSet = false;
		}

		/// <summary>
		/// A copy with a new UserConfigId.
		/// </summary>
		public MyWelririxItemUserConfig Clone()
		{
			MyWelririxItemUserConfig copy = Copy();
			copy.UserConfigId = "item" + ++s_LastId;
			return copy;
		}

		/// <summary>
		/// A copy with the same UserConfigId that shares nothing changeable with this one.
		/// </summary>
		internal virtual MyWelririxItemUserConfig Copy()
		{
			return (MyWelririxItemUserConfig)MemberwiseClone();
		}
	}

	/// <summary>
	/// A user's dashboard: the user's copy of each panel of the configured dashboard.
	/// </summary>
	public class DashboardUserConfig : MyWelririxItemUserConfig
	{
		internal DashboardUserConfig(DashboardConfigElement config)
			: base(config)
		{
			UserPanelConfigs = new DashboardPanelUserConfigCollection();
			foreach (PanelConfigElement panel in config.Panels)
			{
				UserPanelConfigs.Add(new DashboardPanelUserConfig(this, panel));
			}
		}

		public DashboardConfigElement DashboardGlobalConfig
		{
			get { return GlobalConfig as DashboardConfigElement; }
		}

		public DashboardPanelUserConfigCollection UserPanelConfigs { get; private set; }

		/// <summary>
		/// Whether any panel shows. Setting the other value shows or hides every panel; setting the value it has changes nothing.
		/// </summary>
		public override bool Show
		{
			get
			{
				foreach (DashboardPanelUserConfig panel in UserPanelConfigs)
				{
					if (panel.Show)
					{
						return true;
					}
				}
				return false;
			}
			set
			{
				if (value != Show)
				{
					foreach (DashboardPanelUserConfig panel in UserPanelConfigs)
					{
						panel.Show = value;
					}
				}
			}
		}

		internal override MyWelririxItemUserConfig Copy()
		{
			DashboardUserConfig copy = (DashboardUserConfig)base.Copy();
			copy.UserPanelConfigs = new DashboardPanelUserConfigCollection();
			foreach (DashboardPanelUserConfig panel in UserPanelConfigs)
			{
				copy.UserPanelConfigs.Add(panel.CopyFor(copy));
			}
			return copy;
		}
	}

	/// <summary>
	/// A user's to-do list.
	/// </summary>
	public class ToDoListUserConfig : MyWelririxItemUserConfig
	{
		internal ToDoListUserConfig(IMyWelririxItemConfigElement config)
			: base(config)
		{
		}

		public TodoListConfigElement ToDoListGlobalConfig
		{
			get { return GlobalConfig as TodoListConfigElement; }
		}

		/// <summary>
		/// Name of the configured to-do list.
		/// </summary>
		public string ConfigName
		{
			get { return ItemName; }
		}

		/// <summary>
		/// Name of the family of the configured to-do list.
		/// </summary>
		public string FamilyId
		{
			get { return FamilyName; }
		}
	}

	/// <summary>
	/// A user's custom box.
	/// </summary>
	public class CustomBoxUserConfig : MyWelririxItemUserConfig
	{
		internal CustomBoxUserConfig(IMyWelririxItemConfigElement config)
			: base(config)
		{
		}

		public CustomGroupBoxElement CustomBoxGlobalConfig
		{
			get { return GlobalConfig as CustomGroupBoxElement; }
		}
	}

	/// <summary>
	/// A user's panel of a dashboard: whether it shows, and the user's settings of its gauges.
	/// </summary>
	public class DashboardPanelUserConfig
	{
		internal DashboardPanelUserConfig(DashboardUserConfig dashboard, PanelConfigElement panel)
		{
			DashboardUserConfig = dashboard;
			PanelId = panel.Name;
			Show = true;
			UserGaugeConfigs = new DashboardGaugeUserConfigCollection();
			foreach (GaugeConfigElement gauge in panel.Gauges)
			{
				UserGaugeConfigs.Add(new DashboardGaugeUserConfig(this, gauge));
			}
		}

		public DashboardUserConfig DashboardUserConfig { get; private set; }

		/// <summary>
		/// Name of the configured panel.
		/// </summary>
		public string PanelId { get; private set; }

		public bool Show { get; set; }

		/// <summary>
		/// The configured panel, or null when the configuration no longer has it.
		/// </summary>
		public PanelConfigElement DashboardPanelGlobalConfig
		{
			get
			{
				DashboardConfigElement dashboard = DashboardUserConfig.DashboardGlobalConfig;
				return dashboard == null ? null : dashboard.GetPanel(PanelId);
			}
		}

		public DashboardGaugeUserConfigCollection UserGaugeConfigs { get; private set; }

		internal DashboardPanelUserConfig CopyFor(DashboardUserConfig dashboard)
		{
			DashboardPanelUserConfig copy = (DashboardPanelUserConfig)MemberwiseClone();
			copy.DashboardUserConfig = dashboard;
			copy.UserGaugeConfigs = new DashboardGaugeUserConfigCollection();
			foreach (DashboardGaugeUserConfig gauge in UserGaugeConfigs)
			{
				copy.UserGaugeConfigs.Add(gauge.CopyFor(copy));
			}
			return copy;
		}
	}

	/// <summary>
	/// A user's settings of a gauge: its scale, colour ranges and how many items it shows.
	/// </summary>
	public class DashboardGaugeUserConfig
	{
		internal DashboardGaugeUserConfig(DashboardPanelUserConfig panel, GaugeConfigElement gauge)
		{
			DashboardPanelUserConfig = panel;
			GaugeId = gauge.Name;
			MaxValue = 100;
			Range2StartValue = 60;
			Range3StartValue = 80;
			Range1Color = Color.Green;
			Range2Color = Color.Yellow;
			Range3Color = Color.Red;
			MaxItems = 10;
		}

		public DashboardPanelUserConfig DashboardPanelUserConfig { get; private set; }

		/// <summary>
		/// Name of the configured gauge.
		/// </summary>
		public string GaugeId { get; private set; }

		/// <summary>
		/// The configured gauge, or null when the configuration no longer has it.
		/// </summary>
		public GaugeConfigElement DashboardGaugeGlobalConfig
		{
			get
			{
				PanelConfigElement panel = DashboardPanelUserConfig.DashboardPanelGlobalConfig;
				return panel == null ? null : panel.GetGauge(GaugeId);
			}
		}

		/// <summary>
		/// The configured parameters of the gauge, handed to its report.
		/// </summary>
		public IDictionary Parameters
		{
			get
			{
				GaugeConfigElement gauge = DashboardGaugeGlobalConfig;
				return gauge == null ? new Hashtable() : new Hashtable(gauge.Parameters);
			}
		}

		public double MaxValue { get; set; }
		public double Range2StartValue { get; set; }
		public double Range3StartValue { get; set; }
		public double MinPercent { get; set; }
		public Color Range1Color { get; set; }
		public Color Range2Color { get; set; }
		public Color Range3Color { get; set; }
		public bool ShowPoints { get; set; }
		public int MaxItems { get; set; }

		internal DashboardGaugeUserConfig CopyFor(DashboardPanelUserConfig panel)
		{
			DashboardGaugeUserConfig copy = (DashboardGaugeUserConfig)MemberwiseClone();
			copy.DashboardPanelUserConfig = panel;
			return copy;
		}
	}

	/// <summary>
	/// The panels of a user's dashboard, by panel name.
	/// </summary>
	public class DashboardPanelUserConfigCollection : IEnumerable
	{
		private readonly List<DashboardPanelUserConfig> m_Panels = new List<DashboardPanelUserConfig>();

		/// <summary>
		/// The panel of that name, or null.
		/// </summary>
		public DashboardPanelUserConfig this[string name]
		{
			get { return m_Panels.FirstOrDefault(p => p.PanelId == name); }
		}

		internal void Add(DashboardPanelUserConfig panel)
		{
			m_Panels.Add(panel);
		}

		public IEnumerator GetEnumerator()
		{
			return m_Panels.GetEnumerator();
		}
	}

	/// <summary>
	/// The gauges of a user's panel, by gauge name.
	/// </summary>
	public class DashboardGaugeUserConfigCollection : IEnumerable
	{
		private readonly List<DashboardGaugeUserConfig> m_Gauges = new List<DashboardGaugeUserConfig>();

		/// <summary>
		/// The gauge of that name, or null.
		/// </summary>
		public DashboardGaugeUserConfig this[string name]
		{
			get { return m_Gauges.FirstOrDefault(g => g.GaugeId == name); }
		}

		internal void Add(DashboardGaugeUserConfig gauge)
		{
			m_Gauges.Add(gauge);
		}

		public IEnumerator GetEnumerator()
		{
			return m_Gauges.GetEnumerator();
		}
	}

	/// <summary>
	/// A user's My Welririx items. Get gives a working copy of what the user last saved (at first, the configuration's
	/// home page items); changes to it count only once Save stores it, so a copy got earlier keeps what was saved then.
	/// </summary>
	public class MyWelririxItemUserConfigCollection : IEnumerable
	{
		internal static readonly Dictionary<string, List<MyWelririxItemUserConfig>> s_Saved = new Dictionary<string, List<MyWelririxItemUserConfig>>();

		private readonly List<MyWelririxItemUserConfig> m_Items = new List<MyWelririxItemUserConfig>();
		private string m_UserName;

		/// <summary>
		/// An empty collection of no user: it cannot be saved.
		/// </summary>
		public MyWelririxItemUserConfigCollection()
		{
		}

		/// <summary>
		/// A working copy of the items the user saved last. The session is where the real host caches it; this host keeps
		/// the saved items for the run.
		/// </summary>
		public static MyWelririxItemUserConfigCollection Get(User user, HttpSessionState session = null)
		{
			List<MyWelririxItemUserConfig> saved;
			if (!s_Saved.TryGetValue(user.UserName, out saved))
			{
				saved = HomePageItems();
				s_Saved[user.UserName] = saved;
			}
			MyWelririxItemUserConfigCollection collection = new MyWelririxItemUserConfigCollection();
			collection.m_UserName = user.UserName;
			collection.m_Items.AddRange(saved.Select(i => i.Copy()));
			return collection;
		}

		/// <summary>
		/// Stores this collection as the user's items: the next Get returns it.
		/// </summary>
		public void Save()
		{
			if (m_UserName == null)
			{
				throw new InvalidOperationException("This collection was not got for a user and cannot be saved.");
			}
			s_Saved[m_UserName] = m_Items.Select(i => i.Copy()).ToList();
		}

		public int Count
		{
			get { return m_Items.Count; }
		}

		public MyWelririxItemUserConfig this[int index]
		{
			get { return m_Items[index]; }
		}

		/// <summary>
		/// The item of that UserConfigId, or null.
		/// </summary>
		public MyWelririxItemUserConfig this[string id]
		{
			get { return m_Items.FirstOrDefault(i => i.UserConfigId == id); }
		}

		public void Add(MyWelririxItemUserConfig config)
		{
			m_Items.Add(config);
		}

		public void Remove(MyWelririxItemUserConfig config)
		{
			m_Items.RemoveAll(i => i.UserConfigId == config.UserConfigId);
		}

		public void RemoveAt(int index)
		{
			m_Items.RemoveAt(index);
		}

		public void CopyTo(MyWelririxItemUserConfig[] array)
		{
			m_Items.CopyTo(array);
		}

		/// <summary>
		/// The user's items made from that configured item.
		/// </summary>
		public MyWelririxItemUserConfig[] GetUserConfigs(IMyWelririxItemConfigElement config)
		{
			return m_Items.Where(i => i.FamilyName == config.ParentFamily.Name && i.ItemName == config.Name).ToArray();
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		/// <summary>
		/// The items of the configuration's &lt;homePage&gt;, for a user who saved none yet.
		/// </summary>
		private static List<MyWelririxItemUserConfig> HomePageItems()
		{
			List<MyWelririxItemUserConfig> items = new List<MyWelririxItemUserConfig>();
			foreach (XmlElement e in ServerApplication.MyWelririx.Config.HomePageItems)
			{
				FamilyConfigElement family = ServerApplication.MyWelririx.Config.Families.GetFamily(ConfigXml.Text(e, "family"));
				IMyWelririxItemConfigElement config = family == null ? null : family.GetItem(ConfigXml.Text(e, "name"));
				if (config == null)
				{
					throw new XmlException("Home page item " + ConfigXml.Text(e, "family") + "/" + ConfigXml.Text(e, "name") + " is not configured");
				}
				MyWelririxItemUserConfig item = MyWelririxItemUserConfig.CreateUserConfig(config);
				item.UserConfigId = ConfigXml.Text(e, "id") ?? item.UserConfigId;
				item.Title = ConfigXml.Text(e, "title") ?? item.Title;
				item.Show = ConfigXml.Bool(e, "show", true);
				item.DisplayOrder = ConfigXml.Int(e, "order", 0);
				item.RefreshRate = ConfigXml.Int(e, "refreshRate", 0);
				item.Width = ConfigXml.Int(e, "width", item.Width);
				item.Height = ConfigXml.Int(e, "height", item.Height);
				if (e.HasAttribute("left") || e.HasAttribute("top"))
				{
					item.Left = ConfigXml.Int(e, "left", 0);
					item.Top = ConfigXml.Int(e, "top", 0);
				}
				items.Add(item);
			}
			return items;
		}
	}

	/// <summary>
	/// What the preferences dialog knows of each kind of item.
	/// </summary>
	public class MyWelririxItemTypesInfo
	{
		private static readonly MyWelririxItemTypesInfo[] s_Types =
		{
			new MyWelririxItemTypesInfo(typeof(DashboardConfigElement), typeof(DashboardUserConfig), true),
			new MyWelririxItemTypesInfo(typeof(TodoListConfigElement), typeof(ToDoListUserConfig), false),
			new MyWelririxItemTypesInfo(typeof(CustomGroupBoxElement), typeof(CustomBoxUserConfig), false)
		};

		private readonly Type m_ConfigType;
		private readonly Type m_UserConfigType;

		private MyWelririxItemTypesInfo(Type configType, Type userConfigType, bool mightHaveChildPreferences)
		{
			m_ConfigType = configType;
			m_UserConfigType = userConfigType;
			MightHaveChildPreferences = mightHaveChildPreferences;
		}

		/// <summary>
		/// Whether the item has parts with their own preferences (a dashboard's gauges).
		/// </summary>
		public bool MightHaveChildPreferences { get; private set; }

		/// <summary>
		/// The kind of a configured item, or null.
		/// </summary>
		public static MyWelririxItemTypesInfo LookupConfig(IMyWelririxItemConfigElement config)
		{
			return s_Types.FirstOrDefault(t => t.m_ConfigType.IsInstanceOfType(config));
		}

		/// <summary>
		/// The kind of a user's item, or null.
		/// </summary>
		public static MyWelririxItemTypesInfo LookupConfig(MyWelririxItemUserConfig config)
		{
			return s_Types.FirstOrDefault(t => t.m_UserConfigType.IsInstanceOfType(config));
		}
	}

	/// <summary>
	/// A kind of gauge, and the form that edits its settings (a user control under the module's views).
	/// </summary>
	public class DashboardGaugeType
	{
		private static readonly DashboardGaugeType[] s_Types =
		{
			new DashboardGaugeType("Angular", "/EditAngularGaugePrefs.ascx"),
			new DashboardGaugeType("Linear", "/EditLinearGaugePrefs.ascx")
		};

		private DashboardGaugeType(string name, string preferencesFormUrl)
		{
			Name = name;
			PreferencesFormUrl = preferencesFormUrl;
		}

		public string Name { get; private set; }

		/// <summary>
		/// The form's path under the applet's page path.
		/// </summary>
		public string PreferencesFormUrl { get; private set; }

		/// <summary>
		/// The gauge type of that name (any case), or null.
		/// </summary>
		public static DashboardGaugeType FromStringName(string name)
		{
			return s_Types.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
