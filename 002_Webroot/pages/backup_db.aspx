<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_backup_db" Title="النسخ الاحتياطي" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>النسخ الاحتياطي</h3>
</asp:Content>
