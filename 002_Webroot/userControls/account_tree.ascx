<%@ Control Language="C#" Inherits="userControls_account_tree" %>
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource_parents" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from account_tree order by id::text" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id+1000000 acc_id,name acc_name,acc_p_id parent_id,1 acc_type,gsm phone,address,email,acc_no,vat_no from customers where comp_id=?
union all select id,name,parent_id,0,'','','',id::text,'' from account_tree order by acc_no,acc_type">
    <SelectParameters><asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" DefaultValue="1" /></SelectParameters>
</asp:SqlDataSource>
الشركة
<dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32">
    <ClientSideEvents SelectedIndexChanged="function(s, e) { grid_acc.PerformCallback('-1'); }" />
</dx:ASPxComboBox>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_acc" DataSourceID="SqlDataSource1" KeyFieldName="acc_id"
    OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating" OnRowDeleting="ASPxGridView1_RowDeleting"
    OnDetailRowGetButtonVisibility="ASPxGridView1_DetailRowGetButtonVisibility" OnDataBinding="ASPxGridView1_DataBinding"
    OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnFocusedRowChanged="ASPxGridView1_FocusedRowChanged">
    <Columns>
        <dx:GridViewDataTextColumn FieldName="acc_name" Caption="اسم الحساب" />
        <dx:GridViewDataComboBoxColumn FieldName="parent_id" Caption="الحساب الرئيسي"><PropertiesComboBox DataSourceID="SqlDataSource_parents" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="acc_type" Caption="النوع">
            <PropertiesComboBox ValueType="System.Int32"><Items><dx:ListEditItem Text="رئيسي" Value="0" /><dx:ListEditItem Text="فرعي" Value="1" /></Items></PropertiesComboBox>
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="acc_no" Caption="رقم الحساب" />
        <dx:GridViewDataTextColumn FieldName="phone" Caption="الجوال" />
        <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
        <dx:GridViewDataTextColumn FieldName="email" Caption="البريد" />
        <dx:GridViewDataTextColumn FieldName="vat_no" Caption="الرقم الضريبي" />
    </Columns>
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
    </Items></dx:GridViewToolbar></Toolbars>
    <Templates><DetailRow>
        <dx:ASPxGridView ID="detailGrid" runat="server" KeyFieldName="acc_id" DataSource='<%# userControls_account_tree.GetData(Convert.ToInt32(Container.KeyValue), ASPxComboBox1.Value) %>'>
            <Columns>
                <dx:GridViewDataTextColumn FieldName="acc_name" Caption="اسم الحساب" />
                <dx:GridViewDataTextColumn FieldName="acc_type" Caption="النوع" />
                <dx:GridViewDataTextColumn FieldName="phone" Caption="الجوال" />
                <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
            </Columns>
        </dx:ASPxGridView>
    </DetailRow></Templates>
    <SettingsDetail ShowDetailRow="true" />
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager PageSize="50" />
    <ClientSideEvents ToolbarItemClick="function(s, e) {
        if (e.item.name == 'New') { s.AddNewRow(); e.processOnServer = false; }
        else if (e.item.name == 'Edit') { s.StartEditRow(s.GetFocusedRowIndex()); e.processOnServer = false; }
        else e.usePostBack = true; }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<script>
    // a new account's number follows its parent and kind
    document.addEventListener('change', function (e) {
        var f = document.forms[0], g = '<%= ASPxGridView1.UniqueID %>$E';
        if (e.target.name == g + '1' || e.target.name == g + '2')
            grid_acc.PerformCallback(f[g + '1$V'].value + '|' + f[g + '2$V'].value);
    });
</script>
