<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<welririx:EditBox id="ebName" runat="server" DataType="text" Required="true" Bind="MapQuery.Name" />
<welririx:EditBox id="ebDescription" runat="server" DataType="text" Bind="MapQuery.Description" />
<welririx:EditBox id="ebAccessID" runat="server" DataType="int" Bind="MapQuery.AccessID" />
<welririx:EditBox id="ebComponent" runat="server" DataType="text" Bind="MapQuery.ComponentMoniker" />
<welririx:EditBox id="ebMapSymbol" runat="server" DataType="text" Bind="MapQuery.MapSymbol" />
<welririx:DropDownBox id="ddbType" runat="server" Bind="MapQuery.QueryType">
	<welririx:DropDownItem runat="server" Value="SQLQuery" Text="SQL query" />
	<welririx:DropDownItem runat="server" Value="AdHocReport" Text="Ad hoc report" />
</welririx:DropDownBox>
<welririx:CheckBox id="cbAllowDateFiltering" runat="server" Bind="MapQuery.AllowsDateFiltering" />
<welririx:EditBox id="ebSQLQuery" runat="server" DataType="text" Bind="MapQuery.SQLText" />
<welririx:EditBox id="ebDateFilter" runat="server" DataType="text" Bind="MapQuery.DateFilter" />
<welririx:EditBox id="ebOrderBy" runat="server" DataType="text" Bind="MapQuery.OrderBy" />
<welririx:EditBox id="ebAdHocReport" runat="server" DataType="text" Bind="MapQuery.AdHocReportName" />
<welririx:EditBox id="ebAdHocReportFilter" runat="server" DataType="text" Bind="MapQuery.AdHocReportFilterName" />
<welririx:Button id="btnAction" runat="server" ButtonText="Actions" />
<welririx:Button id="btSave" runat="server" ButtonText="Save" />
