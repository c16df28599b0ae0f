<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_contact_us" Title="اتصل بنا" %>
<%@ Register Src="~/userControls/contacts.ascx" TagPrefix="uc" TagName="contacts" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:contacts ID="contacts" runat="server" />
</asp:Content>
