<%@ Page Language="C#" Inherits="Welririx.MyWelririx.MyWelririxPage" %>
<welririx:NavigationBar id="NavigationBar1" runat="server" />
<form id="Form1" runat="server">
	<welririx:Button id="button1" runat="server" />
	<welririx:Button id="button2" runat="server" />
	<welririx:Button id="button3" runat="server" />
	<welririx:Button id="button4" runat="server" />
</form>
