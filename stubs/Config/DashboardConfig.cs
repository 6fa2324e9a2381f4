// Stand-in for the Welririx host: the My Welririx configuration elements (families of dashboards, to-do lists and custom boxes), read from Data/MyWelririx.xml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Welririx.Core.Data;

namespace Welririx.Core.ConfigurationNew.Derived.Dashboard
{
	/// <summary>
	/// An item of a family that a user can put on the home page: a dashboard, a to-do list or a custom box.
	/// </summary>
	public interface IMyWelririxItemConfigElement
	{
		/// <summary>
		/// Access id the user needs to see the item; 0 for everyone.
		/// </summary>
		int AccessID { get; }
		string Name { get; }
		string Title { get; }

		/// <summary>
		/// Moniker of the applet that edits the item's preferences; empty for the standard editor.
		/// </summary>
		string PreferenceMoniker { get; }
		FamilyConfigElement ParentFamily { get; }
	}

	/// <summary>
	/// What the three kinds of item read from their element: name, title, access id and preference applet.
	/// </summary>
	public abstract class MyWelririxItemConfigElement : IMyWelririxItemConfigElement
	{
		internal MyWelririxItemConfigElement(XmlElement element, FamilyConfigElement family)
		{
			Name = ConfigXml.Text(element, "name");
			Title = ConfigXml.Text(element, "title") ?? Name;
			AccessID = ConfigXml.Int(element, "accessId", 0);
			PreferenceMoniker = ConfigXml.Text(element, "preferenceMoniker");
			ParentFamily = family;
		}

		public int AccessID { get; private set; }
		public string Name { get; private set; }
		public string Title { get; private set; }
		public string PreferenceMoniker { get; private set; }
		public FamilyConfigElement ParentFamily { get; private set; }
	}

	/// <summary>
	/// All families of the configuration.
	/// </summary>
	public class FamiliesConfigElement
	{
		private readonly List<FamilyConfigElement> m_Families = new List<FamilyConfigElement>();

		internal FamiliesConfigElement(XmlElement element)
		{
			if (element != null)
			{
				foreach (XmlElement family in element.SelectNodes("family"))
				{
					m_Families.Add(new FamilyConfigElement(family));
				}
			}
		}

		public IEnumerable<FamilyConfigElement> Families
		{
			get { return m_Families; }
		}

		/// <summary>
		/// The family of that name, or null.
		/// </summary>
		public FamilyConfigElement GetFamily(string name)
		{
			return m_Families.FirstOrDefault(f => f.Name == name);
		}
	}

	/// <summary>
	/// A family: a named group of items behind an optional access id.
	/// </summary>
	public class FamilyConfigElement
	{
		private readonly List<IMyWelririxItemConfigElement> m_Items = new List<IMyWelririxItemConfigElement>();

		internal FamilyConfigElement(XmlElement element)
		{
			Name = ConfigXml.Text(element, "name");
			AccessID = ConfigXml.Int(element, "accessId", 0);
			foreach (XmlNode node in element.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child == null)
				{
					continue;
				}
				switch (child.Name)
				{
					case "dashboard":
						m_Items.Add(new DashboardConfigElement(child, this));
						break;
					case "todoList":
						m_Items.Add(new TodoListConfigElement(child, this));
						break;
					case "customBox":
						m_Items.Add(new CustomGroupBoxElement(child, this));
						break;
					default:
						throw new XmlException("Unknown My Welririx item <" + child.Name + "> in family " + Name);
				}
			}
		}

		public string Name { get; private set; }
		public int AccessID { get; private set; }

		/// <summary>
		/// Every item of the family, in file order.
		/// </summary>
		public IEnumerable<IMyWelririxItemConfigElement> AllChildren
		{
			get { return m_Items; }
		}

		/// <summary>
		/// The item of that name, or null.
		/// </summary>
		public IMyWelririxItemConfigElement GetItem(string name)
		{
			return m_Items.FirstOrDefault(i => i.Name == name);
		}
	}

	/// <summary>
	/// A dashboard: panels of gauges, an optional report and licence.
	/// </summary>
	public class DashboardConfigElement : MyWelririxItemConfigElement
	{
		private readonly List<PanelConfigElement> m_Panels = new List<PanelConfigElement>();

		internal DashboardConfigElement(XmlElement element, FamilyConfigElement family)
			: base(element, family)
		{
			ReportId = ConfigXml.Text(element, "reportId");
			License = ConfigXml.Text(element, "license");
			foreach (XmlElement panel in element.SelectNodes("panel"))
			{
				m_Panels.Add(new PanelConfigElement(panel));
			}
		}

		public string ReportId { get; private set; }
		public string License { get; private set; }

		public IEnumerable<PanelConfigElement> Panels
		{
			get { return m_Panels; }
		}

		/// <summary>
		/// The panel of that name, or null.
		/// </summary>
		public PanelConfigElement GetPanel(string name)
		{
			return m_Panels.FirstOrDefault(p => p.Name == name);
		}
	}

	/// <summary>
	/// A panel of a dashboard: its gauges, and what clicking an item opens (a report, or the map drawer with a query).
	/// </summary>
	public class PanelConfigElement
	{
		private readonly List<GaugeConfigElement> m_Gauges = new List<GaugeConfigElement>();

		internal PanelConfigElement(XmlElement element)
		{
			Name = ConfigXml.Text(element, "name");
			ReportId = ConfigXml.Text(element, "reportId");
			License = ConfigXml.Text(element, "license");
			MapDrawerMoniker = ConfigXml.Text(element, "mapDrawerMoniker");
			XmlElement query = element.SelectSingleNode("mapDrawerQuery") as XmlElement;
			if (query != null)
			{
				MapDrawerQuery = new SQLQuery(Regex.Replace(query.InnerText, @"\s+", " ").Trim());
			}
			foreach (XmlElement gauge in element.SelectNodes("gauge"))
			{
				m_Gauges.Add(new GaugeConfigElement(gauge));
			}
		}

		public string Name { get; private set; }
		public string ReportId { get; private set; }
		public string License { get; private set; }
		public string MapDrawerMoniker { get; private set; }

		/// <summary>
		/// The query whose rows the map drawer shows; null when the panel has none.
		/// </summary>
		public SQLQuery MapDrawerQuery { get; private set; }

		internal IEnumerable<GaugeConfigElement> Gauges
		{
			get { return m_Gauges; }
		}

		internal GaugeConfigElement GetGauge(string name)
		{
			return m_Gauges.FirstOrDefault(g => g.Name == name);
		}

		/// <summary>
		/// The map-drawer query's text for the database platform, or null when the panel has none.
		/// </summary>
		public string GetMapDrawerQueryString(object platformVendor)
		{
			return MapDrawerQuery == null ? null : MapDrawerQuery.GetQueryString(platformVendor);
		}
	}

	/// <summary>
	/// A gauge of a panel: its type (a DashboardGaugeType name), title, and the parameters handed to its report.
	/// </summary>
	public class GaugeConfigElement
	{
		internal GaugeConfigElement(XmlElement element)
		{
			Name = ConfigXml.Text(element, "name");
			Type = ConfigXml.Text(element, "type");
			Title = ConfigXml.Text(element, "title");
			Parameters = new Hashtable();
			foreach (XmlElement parameter in element.SelectNodes("parameter"))
			{
				Parameters[ConfigXml.Text(parameter, "name")] = ConfigXml.Text(parameter, "value");
			}
		}

		internal string Name { get; private set; }
		public string Type { get; private set; }
		public string Title { get; private set; }
		internal Hashtable Parameters { get; private set; }
	}

	/// <summary>
	/// A to-do list: a grid filled by the applet named by Moniker.
	/// </summary>
	public class TodoListConfigElement : MyWelririxItemConfigElement
	{
		internal TodoListConfigElement(XmlElement element, FamilyConfigElement family)
			: base(element, family)
		{
			Moniker = ConfigXml.Text(element, "moniker");
		}

		public string Moniker { get; private set; }
	}

	/// <summary>
	/// A custom box: a web page shown in a frame.
	/// </summary>
	public class CustomGroupBoxElement : MyWelririxItemConfigElement
	{
		internal CustomGroupBoxElement(XmlElement element, FamilyConfigElement family)
			: base(element, family)
		{
			WebAddress = ConfigXml.Text(element, "webAddress");
		}

		public string WebAddress { get; private set; }
	}

	/// <summary>
	/// Reading attributes of the configuration files: a missing attribute gives null or the default.
	/// </summary>
	internal static class ConfigXml
	{
		public static string Text(XmlElement element, string name)
		{
			return element.HasAttribute(name) ? element.GetAttribute(name) : null;
		}

		public static int Int(XmlElement element, string name, int defaultValue)
		{
			string text = Text(element, name);
			return text == null ? defaultValue : int.Parse(text, CultureInfo.InvariantCulture);
		}

		public static bool Bool(XmlElement element, string name, bool defaultValue)
		{
			string text = Text(element, name);
			return text == null ? defaultValue : XmlConvert.ToBoolean(text);
		}

		/// <summary>
		/// The root element of a data file of the module (Data/ under the host's base directory).
		/// </summary>
		public static XmlElement Load(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(System.IO.Path.Combine(Welririx.UI.Web.Host.BaseDirectory, "Data", fileName));
			return doc.DocumentElement;
		}
	}
}
