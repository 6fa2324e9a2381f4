<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<welririx:CheckBox id="suspendPrefs" runat="server" />
<welririx:CheckBox id="disableTooltips" runat="server" />
<welririx:CheckBox id="hideHeader" runat="server" />
<welririx:CheckBox id="hideMenu" runat="server" />
<welririx:CheckBox id="showContent" runat="server" />
<welririx:CheckBox id="newPopup" runat="server" />
<welririx:CheckBox id="showDevTools" runat="server" />
<welririx:DropDownBox id="theme" runat="server" />
