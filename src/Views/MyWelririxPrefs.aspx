<%@ Page Language="C#" Inherits="Welririx.MyWelririx.MyWelririxPrefs" %>
<welririx:NavigationBar id="NavigationBar1" runat="server" />
<welririx:Splitter id="Splitter1" runat="server" />
<welririx:GroupBox id="Left" runat="server">
	<welririx:Tree id="PreferencesTree" runat="server" OnSelectRuleId="evt_TreeNodeSelect">
		<welririx:TreeNodeWeb runat="server" NodeId="GeneralPreferences" DisplayText="General" />
		<welririx:TreeNodeWeb runat="server" NodeId="MyWelririxItemPreferences" DisplayText="My Welririx Items" MightHaveChildren="true" />
	</welririx:Tree>
</welririx:GroupBox>
<welririx:GroupBox id="Right" runat="server">
	<welririx:GroupBox id="GroupBox1" runat="server">
		<welririx:UserControlContainer id="UserControlContainer1" runat="server" />
	</welririx:GroupBox>
	<welririx:GroupBox id="GroupBox2" runat="server">
		<welririx:UserControlContainer id="Sample" runat="server" />
	</welririx:GroupBox>
</welririx:GroupBox>
<welririx:Button id="button1" runat="server" />
<welririx:Button id="button2" runat="server" />
<welririx:Button id="button3" runat="server" />
<welririx:Button id="btn_Close" runat="server" />
