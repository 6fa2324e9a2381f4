/*
 * Code-behind for the dashboard preferences page. Its fields are the controls declared in the
 * markup, the Tree property exposes the preferences tree to code in the same assembly, and OnInit
 * sets the header title before the base initialization.
 */
using System.Web ; 
using System.Web.UI ; 

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Security;
using Welririx.Core.Security.Provider;

using Welririx.MetaData;
using Welririx.UI.Web;
using Welririx.UI.Web.Applets ;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Messages;


namespace Welririx.MyWelririx
{
	/// <summary>
	/// Base class for DashboardPrefs.aspx
	/// </summary>
	public class DashboardPrefs : Welririx.UI.Web.Controls.Page
	{
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.Tree PreferencesTree;
        protected Welririx.UI.Web.Controls.GroupBox Left;
        protected Welririx.UI.Web.Controls.UserControlContainer UserControlContainer1;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.UserControlContainer Sample;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
        protected Welririx.UI.Web.Controls.GroupBox Right;
        protected Welririx.UI.Web.Controls.Splitter Splitter1;

        /// <summary>
        /// Read-only access to PreferencesTree for other classes in the assembly.
        /// </summary>
        internal Welririx.UI.Web.Controls.Tree Tree
        {
            get { return PreferencesTree; }
        }

		/// <summary>
		/// InitializeComponent runs first, so HeaderTitle is already set when the base page
		/// initializes.
		/// </summary>
		protected override void OnInit(System.EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{    
            HeaderTitle = "Dashboard Preferences";
		}	
	}
}
