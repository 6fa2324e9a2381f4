<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<asp:PlaceHolder id="dashboard_sampleDashboard" runat="server" />
