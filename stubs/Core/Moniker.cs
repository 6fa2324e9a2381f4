// Stand-in for the Welririx host: the framework's reading of component monikers ("Welririx.MetaData.Table").
namespace Welririx.Core
{
	/// <summary>
	/// Parts of a component moniker: the namespace, then the component's name after the last dot.
	/// </summary>
	public static class Moniker
	{
		/// <summary>
		/// The component's name: what follows the last dot of the moniker.
		/// </summary>
		public static string GetCompName(string monikerName)
		{
			if (monikerName == null)
			{
				return null;
			}
			return monikerName.Substring(monikerName.LastIndexOf('.') + 1);
		}
	}
}
