<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<welririx:EditBox id="eb_DashboardTitle" runat="server" DataType="text" Required="true" />
<welririx:EditBox id="eb_DashboardRefresh" runat="server" DataType="int" Required="true" />
