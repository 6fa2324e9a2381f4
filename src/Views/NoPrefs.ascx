<%@ Control Language="C#" Inherits="Welririx.MyWelririxApplet.Blank" %>
<asp:Literal id="litNoPrefs" runat="server" Text="There are no preferences to set here." />
