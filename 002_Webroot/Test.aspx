<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="_Test" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <dx:ASPxButton ID="ASPxButton1" runat="server" Text="Test" OnClick="ASPxButton1_Click" />
</asp:Content>
