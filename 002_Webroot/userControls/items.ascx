<%@ Control Language="C#" Inherits="userControls_items" %>
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select a.id,a.name,a.item_type_id,a.is_active,a.o_qty,a.o_cost,a.o_date,a.e_date,a.remarks,a.unit_id,a.barcode,
u.unit_id unit_item_id,u.u_val unit_item_val,u.id unit_item_id_no from items a
left join lateral (select * from unit_item b where b.item_id=a.id and b.unit_id!=a.unit_id order by b.id limit 1) u on true where a.comp_id=? order by a.id">
    <SelectParameters><asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_types" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from item_type order by id" />
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from units order by id" />
<asp:SqlDataSource ID="SqlDataSource_unit_item" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select a.id,a.item_id,a.unit_id,a.u_val,a.barcode,i.name item_name from unit_item a join items i on i.id=a.item_id where a.item_id=? order by a.id">
    <SelectParameters><asp:Parameter Name="item_id" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
الشركة <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32" />
<dx:ASPxButton ID="ASPxButton1" runat="server" Text="نوع صنف جديد" CausesValidation="false" OnClick="ASPxButton1_Click" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_items" KeyFieldName="id;unit_item_id_no"
    OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnInitNewRow="ASPxGridView1_InitNewRow" OnRowValidating="ASPxGridView1_RowValidating"
    OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating" OnRowDeleting="ASPxGridView1_RowDeleting"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnToolbarItemClick="Grid_ToolbarItemClick">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" />
        <dx:GridViewToolbarItem Name="New2" Text="وحدة جديدة" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        <dx:GridViewToolbarItem Name="barcode_a4" Text="باركود A4" />
        <dx:GridViewToolbarItem Name="barcode_thr" Text="باركود حراري" />
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="name" Caption="اسم الصنف">
            <PropertiesTextEdit><ValidationSettings><RequiredField IsRequired="true" ErrorText="اسم الصنف مطلوب" /></ValidationSettings></PropertiesTextEdit>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataComboBoxColumn FieldName="item_type_id" Caption="النوع"><PropertiesComboBox DataSourceID="SqlDataSource_types" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataCheckColumn FieldName="is_active" Caption="فعال" />
        <dx:GridViewDataSpinEditColumn FieldName="o_qty" Caption="الكمية الافتتاحية" />
        <dx:GridViewDataSpinEditColumn FieldName="o_cost" Caption="التكلفة الافتتاحية" />
        <dx:GridViewDataDateColumn FieldName="o_date" Caption="التاريخ" />
        <dx:GridViewDataDateColumn FieldName="e_date" Caption="تاريخ الانتهاء" />
        <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
        <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة"><PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="barcode" Caption="الباركود" />
        <dx:GridViewDataComboBoxColumn FieldName="unit_item_id" Caption="الوحدة الثانية"><PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataSpinEditColumn FieldName="unit_item_val" Caption="معامل التحويل" />
    </Columns>
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager PageSize="50" />
    <ClientSideEvents
        ToolbarItemClick="function(s, e) {
            var n = e.item.name, i = s.GetFocusedRowIndex();
            if (n == 'New') { s.AddNewRow(); e.processOnServer = false; }
            else if (n == 'New2') { pc_unit.Show(); e.processOnServer = false; }
            else if (n == 'Edit') { s.StartEditRow(i); e.processOnServer = false; }
            else if (n == 'Delete') { if (confirm('حذف الصنف؟')) s.DeleteRow(i); e.processOnServer = false; }
            else e.usePostBack = true; }"
        FocusedRowChanged="function(s, e) { hf.Set('cbVal', s.GetRowKey(s.GetFocusedRowIndex()).split('|')[0]); cp_units.PerformCallback(hf.Get('cbVal')); }"
        EndCallback="function(s, e) { if (s.cpError) alert(s.cpError === true ? 'لا يمكن حذف صنف مستخدم في الفواتير' : 'أكمل بيانات الصنف'); s.cpError = null; }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<h4>وحدات الصنف</h4>
<dx:ASPxCallbackPanel ID="callbackPanel" runat="server" ClientInstanceName="cp_units" OnCallback="callbackPanel_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxGridView ID="ASPxGridView4" runat="server" ClientInstanceName="grid_units" DataSourceID="SqlDataSource_unit_item" KeyFieldName="id;item_id"
            OnInitNewRow="ASPxGridView4_InitNewRow" OnCellEditorInitialize="ASPxGridView4_CellEditorInitialize"
            OnRowInserting="ASPxGridView4_RowInserting" OnRowUpdating="ASPxGridView4_RowUpdating" OnRowDeleting="ASPxGridView4_RowDeleting">
            <Columns>
                <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
                <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة"><PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
                <dx:GridViewDataSpinEditColumn FieldName="u_val" Caption="معامل التحويل" />
                <dx:GridViewDataTextColumn FieldName="barcode" Caption="الباركود" />
                <dx:GridViewDataTextColumn FieldName="item_name" Caption="الصنف" ReadOnly="true" />
            </Columns>
            <ClientSideEvents EndCallback="function(s, e) { if (s.cpUpdate) { s.cpUpdate = null; cp_units.PerformCallback('-1'); } }" />
        </dx:ASPxGridView>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_add" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="function(s, e) { grid.Refresh(); }" />
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxPopupControl ID="popup_add" runat="server" ClientInstanceName="pc_type" HeaderText="نوع صنف جديد">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxTextBox ID="item_type_add" runat="server" />
                <dx:ASPxButton ID="btn_type" runat="server" Text="حفظ" AutoPostBack="false">
                    <ClientSideEvents Click="function(s, e) { cp_add.PerformCallback('1'); }" />
                </dx:ASPxButton>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
        <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" ClientInstanceName="pc_unit" HeaderText="وحدة جديدة">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxTextBox ID="unit_add" runat="server" />
                <dx:ASPxButton ID="btn_unit" runat="server" Text="حفظ" AutoPostBack="false">
                    <ClientSideEvents Click="function(s, e) { cp_add.PerformCallback('2'); }" />
                </dx:ASPxButton>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
