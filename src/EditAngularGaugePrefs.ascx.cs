namespace Welririx.MyWelririx
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	using Welririx.Core;

	/// <summary>
	/// Abstract: only the class ASP.NET generates from the markup, which derives from this one, is
	/// ever instantiated.
	/// </summary>
	public abstract class EditAngularGaugePrefs : System.Web.UI.UserControl
	{
		/// <summary>
		/// Filled from the markup control with the same ID; renaming either side leaves the field
		/// null.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox EditBox1;
		protected Welririx.UI.Web.Controls.EditBox eb_Range2Begin;
		protected Welririx.UI.Web.Controls.ColorSelector OkColor;
		protected Welririx.UI.Web.Controls.ColorSelector WarningColor;
		protected Welririx.UI.Web.Controls.ColorSelector DangerColor;
		protected Welririx.UI.Web.Controls.Label Label1;
		protected Welririx.UI.Web.Controls.Label Label2;
		protected Welririx.UI.Web.Controls.Label Label3;
		protected Welririx.UI.Web.Controls.EditBox eb_Range3Begin;

#region ' Web Form Designer Generated Code '

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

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
