<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<welririx:CheckBox id="cbMapBrowserMyWelririx" runat="server" />
<welririx:Grid id="gdMyQueries" runat="server" MultiSelect="true" />
