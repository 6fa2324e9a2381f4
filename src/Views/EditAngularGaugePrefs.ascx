<%@ Control Language="C#" Inherits="Welririx.MyWelririx.EditAngularGaugePrefs" %>
<welririx:EditBox id="_ebMaxValue" runat="server" DataType="double" />
<welririx:Label id="Label1" runat="server" />
<welririx:EditBox id="_ebRange2Begin" runat="server" DataType="double" />
<welririx:Label id="Label2" runat="server" />
<welririx:EditBox id="_ebRange3Begin" runat="server" DataType="double" />
<welririx:Label id="Label3" runat="server" />
<welririx:ColorSelector id="_ebNormalColor" runat="server" />
<welririx:ColorSelector id="_ebWarningColor" runat="server" />
<welririx:ColorSelector id="_ebDangerColor" runat="server" />
