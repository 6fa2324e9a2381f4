/*
 * A preferences page that sets its header title during initialization, before base OnInit runs.
 * The declared buttons, tree, splitter, group boxes and user control containers are page control
 * fields that no code here uses.
 */
using System.Web;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;

namespace Welririx.MyWelririx {
	/// <summary>
	/// Summary description for MyWelririxPrefs.
	/// </summary>
	public class MyWelririxPrefs : Page {
		protected Button button1;
		protected Button btn_Close;
		protected Button button2;
		protected Button button3;
		protected Tree PreferencesTree;
		protected UserControlContainer Sample;
		protected UserControlContainer UserControlContainer1;
		protected Splitter Splitter1;
		protected GroupBox Left;
		protected GroupBox Right;
		protected GroupBox GroupBox1;
		protected GroupBox GroupBox2;
		protected NavigationBar NavigationBar1;


		protected override void OnInit(System.EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent() {
			this.HeaderTitle = "My Contoso Preferences";
			return;
		}

	}
}
