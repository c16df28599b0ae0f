<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_total_accounts" Title="إجماليات الحسابات" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>إجماليات الحسابات</h3>
</asp:Content>
