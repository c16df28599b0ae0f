<%@ Control Language="C#" Inherits="userControls_currency" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name,code_name from currency order by id"
    InsertCommand="insert into currency(name,code_name) values(?,?)" UpdateCommand="update currency set name=?,code_name=? where id=?">
    <InsertParameters><asp:Parameter Name="name" /><asp:Parameter Name="code_name" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="name" /><asp:Parameter Name="code_name" /><asp:Parameter Name="id" /></UpdateParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,curr_id,price,f_date,t_date from currency_price where curr_id=? and ?::int<>0 order by f_date"
    InsertCommand="insert into currency_price(curr_id,price,f_date) values(?,?,?)" UpdateCommand="update currency_price set price=?,f_date=? where id=?"
    DeleteCommand="delete from currency_price where id=?">
    <SelectParameters>
        <asp:SessionParameter Name="curr_id" SessionField="curr_id" DefaultValue="0" />
        <asp:SessionParameter Name="curr_id2" SessionField="curr_id" DefaultValue="0" />
    </SelectParameters>
    <InsertParameters><asp:Parameter Name="curr_id" /><asp:Parameter Name="price" /><asp:Parameter Name="f_date" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="price" /><asp:Parameter Name="f_date" /><asp:Parameter Name="id" /></UpdateParameters>
    <DeleteParameters><asp:Parameter Name="id" /></DeleteParameters>
</asp:SqlDataSource>
<h3>العملات</h3>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_curr" DataSourceID="SqlDataSource1" KeyFieldName="id"
    OnFocusedRowChanged="ASPxGridView1_FocusedRowChanged" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize">
    <Columns>
        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
        <dx:GridViewDataTextColumn FieldName="name" Caption="العملة" />
        <dx:GridViewDataTextColumn FieldName="code_name" Caption="الرمز" />
    </Columns>
    <SettingsBehavior AllowFocusedRow="true" />
    <ClientSideEvents FocusedRowChanged="function(s, e) { grid_price.PerformCallback(s.GetRowKey(s.GetFocusedRowIndex())); }" />
</dx:ASPxGridView>
<h3>أسعار الصرف</h3>
<dx:ASPxGridView ID="ASPxGridView2" runat="server" ClientInstanceName="grid_price" DataSourceID="SqlDataSource2" KeyFieldName="id"
    OnCustomCallback="ASPxGridView2_CustomCallback" OnInitNewRow="ASPxGridView2_InitNewRow" OnCellEditorInitialize="ASPxGridView2_CellEditorInitialize"
    OnRowInserted="ASPxGridView2_RowInserted" OnRowUpdated="ASPxGridView2_RowUpdated" OnRowDeleted="ASPxGridView2_RowDeleted">
    <Columns>
        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
        <dx:GridViewDataSpinEditColumn FieldName="price" Caption="السعر" />
        <dx:GridViewDataDateColumn FieldName="f_date" Caption="من تاريخ" />
        <dx:GridViewDataDateColumn FieldName="t_date" Caption="إلى تاريخ" ReadOnly="true" />
        <dx:GridViewDataComboBoxColumn FieldName="curr_id" Caption="العملة" ReadOnly="true"><PropertiesComboBox DataSourceID="SqlDataSource1" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
    </Columns>
</dx:ASPxGridView>
<script>
    function editor_KeyDown(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); grid_curr.UpdateEdit(); } }
    function editor_KeyDown2(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); grid_price.UpdateEdit(); } }
</script>
