<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="_Default" Title="الرئيسية" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>المحاسب</h2>
    <p><dx:ASPxLabel ID="app_ver" runat="server" /></p>
    <p><dx:ASPxLabel ID="app_support" runat="server" /></p>
    <p><dx:ASPxLabel ID="last_backup" runat="server" Text="آخر نسخة احتياطية:" /> <dx:ASPxLabel ID="last_backup_date" runat="server" /></p>
    <p><asp:LinkButton ID="update_link" runat="server" Visible="false" OnClick="update_link_Click" /></p>
    <p>المظهر:</p>
    <dx:ASPxRadioButtonList ID="ASPxRadioButtonList2" runat="server" AutoPostBack="true" OnValueChanged="ASPxRadioButtonList2_ValueChanged">
        <Items>
            <dx:ListEditItem Text="Office365" Value="Office365" />
            <dx:ListEditItem Text="DevEx" Value="DevEx" />
            <dx:ListEditItem Text="Material" Value="Material" />
            <dx:ListEditItem Text="Moderno" Value="Moderno" />
            <dx:ListEditItem Text="MetropolisBlue" Value="MetropolisBlue" />
        </Items>
    </dx:ASPxRadioButtonList>
</asp:Content>
