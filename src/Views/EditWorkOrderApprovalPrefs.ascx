<%@ Control Language="C#" Inherits="Welririx.MyWelririx.EditWorkOrderApprovalPrefs" %>
<welririx:DropDownBox id="DropDownBox1" runat="server" />
<welririx:Grid id="gWorkOrderApprovals" runat="server" MultiSelect="true" />
