<%@ Control Language="C#" Inherits="userControls_roles2" %>
<asp:SqlDataSource ID="SqlDataSource_roles" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from roles order by id" />
<asp:SqlDataSource ID="SqlDataSource_priv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select p.page_id id,max(case when p.priv_id=1 and r.role_id is not null then 1 else 0 end) p1,max(case when p.priv_id=2 and r.role_id is not null then 1 else 0 end) p2,
max(case when p.priv_id=3 and r.role_id is not null then 1 else 0 end) p3,max(case when p.priv_id=4 and r.role_id is not null then 1 else 0 end) p4
from page_privilege p left join role_privilege r on r.page_priv_id=p.id and r.role_id=? group by p.page_id order by 1">
    <SelectParameters><asp:ControlParameter Name="role_id" ControlID="ASPxComboBox1" PropertyName="Value" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_page_priv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select p.id,p.priv_id,case when r.role_id is null then 0 else 1 end enable_ from page_privilege p left join role_privilege r on r.page_priv_id=p.id and r.role_id=? where p.page_id=? order by p.priv_id">
    <SelectParameters><asp:ControlParameter Name="role_id" ControlID="ASPxComboBox1" PropertyName="Value" DefaultValue="0" /><asp:SessionParameter Name="page_id" SessionField="page_id" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_roles" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="function(s, e) { if (s.cpRefresh) { s.cpRefresh = false; grid_priv.Refresh(); } }" />
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" ClientInstanceName="cb_role" DataSourceID="SqlDataSource_roles" TextField="name" ValueField="id" ValueType="System.Int32">
            <ClientSideEvents SelectedIndexChanged="function(s, e) { cp_roles.PerformCallback('0'); }" />
        </dx:ASPxComboBox>
        <dx:ASPxButton ID="btn_new_role" runat="server" Text="صلاحية جديدة" AutoPostBack="false">
            <ClientSideEvents Click="function(s, e) { pcLogin.Show(); }" />
        </dx:ASPxButton>
        <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_priv" DataSourceID="SqlDataSource_priv" KeyFieldName="id"
            OnBatchUpdate="ASPxGridView1_BatchUpdate" OnCustomCallback="ASPxGridView1_CustomCallback" OnHtmlRowCreated="ASPxGridView1_HtmlRowCreated"
            OnDetailRowExpandedChanged="ASPxGridView1_DetailRowExpandedChanged">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="id" Caption="الصفحة" ReadOnly="true" />
                <dx:GridViewDataCheckColumn FieldName="p1" Caption="عرض" />
                <dx:GridViewDataCheckColumn FieldName="p2" Caption="إضافة" />
                <dx:GridViewDataCheckColumn FieldName="p3" Caption="تعديل" />
                <dx:GridViewDataCheckColumn FieldName="p4" Caption="حذف" />
            </Columns>
            <SettingsEditing Mode="Batch" />
            <SettingsPager PageSize="30" />
            <SettingsDetail ShowDetailRow="true" />
            <Templates><DetailRow>
                <dx:ASPxVerticalGrid ID="ASPxGridView2" runat="server" DataSourceID="SqlDataSource_page_priv" KeyFieldName="id"
                    OnBeforePerformDataSelect="detailGrid_DataSelect" OnRecordUpdating="ASPxGridView2_RecordUpdating">
                    <Rows><dx:VerticalGridDataRow FieldName="priv_id" Caption="الصلاحية" /><dx:VerticalGridDataRow FieldName="enable_" Caption="مفعلة" /></Rows>
                </dx:ASPxVerticalGrid>
            </DetailRow></Templates>
        </dx:ASPxGridView>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxPopupControl ID="pcLogin" runat="server" ClientInstanceName="pcLogin" HeaderText="صلاحية جديدة">
    <ContentCollection><dx:PopupControlContentControl runat="server">
        <dx:ASPxTextBox ID="tbLogin" runat="server" ClientInstanceName="tbLogin" />
        <dx:ASPxButton ID="btOK" runat="server" Text="حفظ" AutoPostBack="false" OnClick="btOK_Click">
            <ClientSideEvents Click="function(s, e) { pcLogin.Hide(); cp_roles.PerformCallback('customsave'); }" />
        </dx:ASPxButton>
    </dx:PopupControlContentControl></ContentCollection>
</dx:ASPxPopupControl>
