<%@ Control Language="C#" Inherits="userControls_comp_branch" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name,gsm,address,tax_no from companies order by id"
    InsertCommand="insert into companies(name,gsm,address,tax_no) values(?,?,?,?)" UpdateCommand="update companies set name=?,gsm=?,address=?,tax_no=? where id=?">
    <InsertParameters><asp:Parameter Name="name" /><asp:Parameter Name="gsm" /><asp:Parameter Name="address" /><asp:Parameter Name="tax_no" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="name" /><asp:Parameter Name="gsm" /><asp:Parameter Name="address" /><asp:Parameter Name="tax_no" /><asp:Parameter Name="id" /></UpdateParameters>
</asp:SqlDataSource>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_comp" DataSourceID="SqlDataSource1" KeyFieldName="id"
    OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnHtmlRowCreated="ASPxGridView1_HtmlRowCreated">
    <Columns>
        <dx:GridViewCommandColumn Name="new" ShowNewButtonInHeader="true" ShowEditButton="true" />
        <dx:GridViewDataTextColumn FieldName="name" Caption="الشركة" />
        <dx:GridViewDataTextColumn FieldName="gsm" Caption="الهاتف" />
        <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
        <dx:GridViewDataTextColumn FieldName="tax_no" Caption="الرقم الضريبي" />
    </Columns>
    <SettingsDetail ShowDetailRow="true" />
    <Templates><DetailRow>
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
            SelectCommand='<%# "select id,name,is_active from branches where comp_id=" + Container.KeyValue + " order by id" %>'
            InsertCommand='<%# "insert into branches(name,is_active,comp_id) values(?,?," + Container.KeyValue + ")" %>' UpdateCommand="update branches set name=?,is_active=? where id=?">
            <InsertParameters><asp:Parameter Name="name" /><asp:Parameter Name="is_active" /></InsertParameters>
            <UpdateParameters><asp:Parameter Name="name" /><asp:Parameter Name="is_active" /><asp:Parameter Name="id" /></UpdateParameters>
        </asp:SqlDataSource>
        <dx:ASPxGridView ID="ASPxGridView2" runat="server" DataSourceID="SqlDataSource2" KeyFieldName="id" OnBeforePerformDataSelect="detailGrid_DataSelect"
            OnCellEditorInitialize="ASPxGridView2_CellEditorInitialize" OnInitNewRow="ASPxGridView2_InitNewRow">
            <Columns>
                <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
                <dx:GridViewDataTextColumn FieldName="name" Caption="الفرع" />
                <dx:GridViewDataCheckColumn FieldName="is_active" Caption="فعال" />
            </Columns>
        </dx:ASPxGridView>
    </DetailRow></Templates>
</dx:ASPxGridView>
<script>
    function editor_KeyDown(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); grid_comp.UpdateEdit(); } }
    function editor_KeyDown2(s, e) { if (e.htmlEvent.keyCode == 13) e.htmlEvent.preventDefault(); }
</script>
