/*
 * User control with no fields of its own. OnInit attaches an empty Page_Load to the Load event and
 * then runs the base initialization, so the control contributes only what its markup and the base
 * UserControl provide.
 */
using System;
using System.Web ;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core.Data ;
using Welririx.Core.Security ;
using Welririx.Core.Security.Provider ;
using Welririx.Core.Business;
using Welririx.Core.Data.Provider;
using Welririx.Core ;
using Welririx.UI.Web ;
using Welririx.UI.Web.Applets;
using Welririx.UI.Web.ProductionControls ;

namespace Welririx.MyWelririxApplet
{
	public abstract class Blank : System.Web.UI.UserControl
	{
		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit (e);
		}

		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
