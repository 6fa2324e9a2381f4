/*
 * Code-behind for a user control holding fifteen checkboxes. It declares fields for them and
 * attaches an empty Page_Load handler during initialization, so the control adds no behavior of
 * its own.
 */
namespace MyWelririxApplet
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	using Welririx.Core;

	public class EditAssetLifeHistoryPrefs : System.Web.UI.UserControl
	{
		/// <summary>
		/// Protected fields named after control ids, which ASP.NET links to the matching controls
		/// in the markup; the numbering skips 15.
		/// </summary>
		protected Welririx.UI.Web.Controls.CheckBox CheckBox1;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox3;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox4;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox5;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox6;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox7;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox8;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox9;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox10;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox11;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox12;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox13;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox14;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox16;
		protected Welririx.UI.Web.Controls.CheckBox CheckBox2;
	

#region ' Web Form Designer Generated Code '

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// InitializeComponent runs during Init, before base.OnInit, so the Load handler is
		/// attached before the Load event fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

#endregion
	}
}
