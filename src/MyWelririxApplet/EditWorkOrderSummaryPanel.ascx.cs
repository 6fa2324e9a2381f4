/*
 * Code-behind for a user control that declares fifteen checkbox fields for the control's markup
 * and attaches an empty Load handler during initialization.
 */
namespace MyWelririxApplet
{
using System;
using System.Web.UI;
using Welririx.UI.Web.Controls;


	public class EditWorkOrderSummaryPanel : System.Web.UI.UserControl
	{
	    protected CheckBox CheckBox1;
	    protected CheckBox CheckBox3;
	    protected CheckBox CheckBox4;
	    protected CheckBox CheckBox5;
	    protected CheckBox CheckBox6;
	    protected CheckBox CheckBox7;
	    protected CheckBox CheckBox8;
	    protected CheckBox CheckBox9;
	    protected CheckBox CheckBox10;
	    protected CheckBox CheckBox11;
	    protected CheckBox CheckBox12;
	    protected CheckBox CheckBox13;
	    protected CheckBox CheckBox14;
	    protected CheckBox CheckBox16;
	    protected CheckBox CheckBox2;

		/// <summary>
		/// Empty; nothing runs on load.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}
		
		protected override void OnInit(EventArgs e)
        {
            // Runs before base.OnInit so that the Load handler is attached before the control
            // loads.
            InitializeComponent();

            base.OnInit(e);
        }
		
		/// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            Load += new System.EventHandler(this.Page_Load);
        }
	}
}
