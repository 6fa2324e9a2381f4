<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<welririx:EditBox id="_ebMaxItems" runat="server" DataType="int" />
<welririx:EditBox id="_ebMinPercent" runat="server" DataType="int" />
<welririx:CheckBox id="_cbShowPoints" runat="server" />
<welririx:ColorSelector id="_ebNormalColor" runat="server" />
