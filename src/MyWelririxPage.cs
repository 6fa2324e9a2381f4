using System;
using System.Web;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.ThreadSecurity;

namespace Welririx.MyWelririx
{
	/// <summary>
	/// Summary description for MyWelririxPage.
	/// </summary>
	public class MyWelririxPage : Page
	{
		/// <summary>
		/// The id of the container that the preference panes are swapped into.
		/// </summary>
		public const string UserControlContainer = "UserControlContainer1";
		protected Button button1;
		protected Button button2;
		protected NavigationBar NavigationBar1;
		protected Button button4;
		protected Button button3;
		private void Page_Load(object sender, EventArgs e)
		{
            string tabTitle = string.Empty;
            // The tab title comes from the localized resource MyWelririxApplet_TabTitle and fills
            // the header title.
            ServerApplication.Strings.LoadLocalString(ref tabTitle, "MyWelririxApplet_TabTitle");
            this.HeaderTitle = tabTitle;

            return;
		}

		/// <summary>
		/// Runs InitializeComponent before base.OnInit, so Page_Load is attached to Load before the
		/// base class does its own initialization.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
