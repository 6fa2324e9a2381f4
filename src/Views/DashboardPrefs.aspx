<%@ Page Language="C#" Inherits="Welririx.MyWelririx.DashboardPrefs" %>
<welririx:NavigationBar id="NavigationBar1" runat="server" />
<welririx:Splitter id="Splitter1" runat="server" />
<welririx:GroupBox id="Left" runat="server">
	<welririx:Tree id="PreferencesTree" runat="server" />
</welririx:GroupBox>
<welririx:GroupBox id="Right" runat="server">
	<welririx:GroupBox id="GroupBox1" runat="server">
		<welririx:UserControlContainer id="UserControlContainer1" runat="server" />
	</welririx:GroupBox>
	<welririx:GroupBox id="GroupBox2" runat="server">
		<welririx:UserControlContainer id="Sample" runat="server" />
	</welririx:GroupBox>
</welririx:GroupBox>
