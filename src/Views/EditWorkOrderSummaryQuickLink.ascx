<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<welririx:Grid id="gdWOQuickLink" runat="server" />
