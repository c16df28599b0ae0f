<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_excel_import" Title="استيراد الأصناف" %>
<%@ Register Src="~/userControls/excel_import.ascx" TagPrefix="uc" TagName="excel_import" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:excel_import ID="excel_import" runat="server" />
</asp:Content>
