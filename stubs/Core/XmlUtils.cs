// Stand-in for the Welririx host: the framework's loading of XML files.
using System;
using System.IO;
using System.Xml;

namespace Welririx.Core
{
	/// <summary>
	/// Helpers for XML documents.
	/// </summary>
	public static class XmlUtils
	{
		/// <summary>
		/// Loads the file into a new document; fails (and leaves doc alone) when it is missing or not XML.
		/// </summary>
		public static Result LoadXMLDomFromFile(string path, ref XmlDocument doc)
		{
			Result res = Result.Success;
			if (!File.Exists(path))
			{
				res += new Result(1, ResultSeverity.Error, "No XML file " + path);
				return res;
			}
			try
			{
				XmlDocument loaded = new XmlDocument();
				loaded.Load(path);
				doc = loaded;
			}
			catch (XmlException ex)
			{
				res += new Result(2, ResultSeverity.Error, "The file " + path + " is not XML: " + ex.Message, ex);
			}
			return res;
		}
	}
}
