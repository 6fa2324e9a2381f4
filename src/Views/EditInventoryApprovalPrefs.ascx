<%@ Control Language="C#" Inherits="Welririx.MyWelririx.EditInventoryApprovalPrefs" %>
<welririx:DropDownBox id="DropDownBox1" runat="server" />
<welririx:Grid id="gInventoryApprovals" runat="server" MultiSelect="true" />
