<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<welririx:Tree id="trProdFamily" runat="server" />
