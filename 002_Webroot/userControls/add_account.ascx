<%@ Control Language="C#" Inherits="userControls_add_account" %>
<asp:SqlDataSource ID="SqlDataSource_parents" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from account_tree a where not exists(select 1 from account_tree b where b.parent_id=a.id) order by id" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel2" runat="server" ClientInstanceName="cp_add_account" OnCallback="ASPxCallbackPanel2_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" HeaderText="حساب جديد">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxPanel ID="ASPxPanel1" runat="server"><PanelCollection><dx:PanelContent runat="server">
                    اسم الحساب <dx:ASPxTextBox ID="acc_name_add" runat="server" />
                    الحساب الرئيسي <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_parents" TextField="name" ValueField="id" />
                    <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                    <dx:ASPxButton ID="btn_add" runat="server" Text="إضافة" AutoPostBack="false">
                        <ClientSideEvents Click="function(s, e) { cp_add_account.PerformCallback('add'); }" />
                    </dx:ASPxButton>
                </dx:PanelContent></PanelCollection></dx:ASPxPanel>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
