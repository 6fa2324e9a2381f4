<%@ Control Language="C#" Inherits="Welririx.MyWelririx.EditAssetPrefs" %>
<welririx:DropDownBox id="ddbDisplayUnit" runat="server" />
