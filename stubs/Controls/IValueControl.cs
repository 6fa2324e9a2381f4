// Stand-in for the Welririx host: how the host reads and sets the value of a control, and the mark of a
// control whose layout the user may personalize.
namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A control holding a value that the user types or picks. The host reads it for the applets' GetControlValue
	/// calls and sets it from what the user typed: the setter takes a plain string and converts it.
	/// </summary>
	public interface IValueControl
	{
		object Value { get; set; }

		/// <summary>
		/// True when the markup says Required="true": left empty, the page fails validation.
		/// </summary>
		bool Required { get; }
	}

	/// <summary>
	/// A control whose layout the user may personalize; the preference service finds such controls by id.
	/// </summary>
	public interface IPersonalizable
	{
	}
}
