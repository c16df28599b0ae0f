<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_offer" Title="عروض الأسعار" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>عروض الأسعار</h3>
</asp:Content>
