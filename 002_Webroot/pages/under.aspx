<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_under" Title="قيد الإنشاء" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>قيد الإنشاء</h3>
</asp:Content>
