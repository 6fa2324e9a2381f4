/*
 * User control with one drop-down box field. OnInit wires an empty Page_Load to the Load event and
 * then runs the base OnInit, so the control adds no load-time logic of its own.
 */
using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Security;
using Welririx.Core.Security.Provider;

using Welririx.MetaData;
using Welririx.UI.Web;
using Welririx.UI.Web.Applets ;
using Welririx.UI.Web.Controls;


namespace Welririx.MyWelririx
{
	public abstract class EditWorkOrderApprovalPrefs : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.DropDownBox DropDownBox1;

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
