<%@ Control Language="C#" Inherits="MyWelririxApplet.EditAssetLifeHistoryPrefs" %>
<welririx:CheckBox id="_cbWorkStatus" runat="server" />
<welririx:CheckBox id="_cbRecentWorkOrders" runat="server" />
<welririx:CheckBox id="_cbRecentServiceRequests" runat="server" />
<welririx:CheckBox id="_cbRecentInspections" runat="server" />
<welririx:Grid id="AssetLifeHistoryPrefGrid" runat="server">
	<welririx:GridColumn runat="server" ID="gcKey" />
	<welririx:GridColumn runat="server" ID="gcID" />
	<welririx:GridColumn runat="server" ID="gcItem" />
	<welririx:GridColumn runat="server" ID="gcDisplay" />
</welririx:Grid>
<welririx:CheckBox id="CheckBox1" runat="server" />
<welririx:CheckBox id="CheckBox2" runat="server" />
<welririx:CheckBox id="CheckBox3" runat="server" />
<welririx:CheckBox id="CheckBox4" runat="server" />
<welririx:CheckBox id="CheckBox5" runat="server" />
<welririx:CheckBox id="CheckBox6" runat="server" />
<welririx:CheckBox id="CheckBox7" runat="server" />
<welririx:CheckBox id="CheckBox8" runat="server" />
<welririx:CheckBox id="CheckBox9" runat="server" />
<welririx:CheckBox id="CheckBox10" runat="server" />
<welririx:CheckBox id="CheckBox11" runat="server" />
<welririx:CheckBox id="CheckBox12" runat="server" />
<welririx:CheckBox id="CheckBox13" runat="server" />
<welririx:CheckBox id="CheckBox14" runat="server" />
<welririx:CheckBox id="CheckBox16" runat="server" />
