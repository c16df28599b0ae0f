<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_costs" Title="مراكز التكلفة" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>مراكز التكلفة</h3>
</asp:Content>
