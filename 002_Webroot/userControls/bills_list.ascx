<%@ Control Language="C#" Inherits="userControls_bills_list" %>
<asp:SqlDataSource ID="SqlDataSource_bills" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select b.id,b.bill_no2,b.date_,COALESCE(c.name,b.param2,'') cus_name,y.name bill_type_name,b.amount t_amount,b.d_amount,b.tax_amount,b.remarks,
b.xml_file,case when b.xml_file is null then null else 'xml' end xml_
from bills b join bill_type y on y.id=b.bill_type left join customers c on c.id=b.cus_id and c.comp_id=b.comp_id
where b.tr_type=? and b.comp_id=? order by b.id desc">
    <SelectParameters><asp:QueryStringParameter Name="t" QueryStringField="t" /><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_bills" KeyFieldName="id"
    OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnRowDeleting="ASPxGridView1_RowDeleting"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="إضافة" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" />
        <dx:GridViewToolbarItem Name="Print" Text="طباعة" />
        <dx:GridViewToolbarItem Name="Refresh" Text="تحديث" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="id" Caption="#" />
        <dx:GridViewDataTextColumn FieldName="bill_no2" Caption="رقم الفاتورة" />
        <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ"><PropertiesDateEdit DisplayFormatString="dd/MM/yyyy" /></dx:GridViewDataDateColumn>
        <dx:GridViewDataTextColumn FieldName="cus_name" Caption="الحساب" />
        <dx:GridViewDataTextColumn FieldName="bill_type_name" Caption="النوع" />
        <dx:GridViewDataTextColumn FieldName="t_amount" Caption="الصافي" />
        <dx:GridViewDataTextColumn FieldName="d_amount" Caption="الخصم" />
        <dx:GridViewDataTextColumn FieldName="tax_amount" Caption="الضريبة" />
        <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
        <dx:GridViewDataTextColumn FieldName="xml_" Caption="XML" Visible="false">
            <DataItemTemplate><dx:ASPxHyperLink ID="hyperLink" runat="server" OnInit="hyperLink_Init" /></DataItemTemplate>
        </dx:GridViewDataTextColumn>
    </Columns>
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior AllowFocusedRow="true" />
    <ClientSideEvents
        ToolbarItemClick="function(s, e) {
            if (e.item.name == 'Delete') { e.processOnServer = false; if (confirm('حذف الفاتورة؟')) s.DeleteRow(s.GetFocusedRowIndex()); }
            else if (e.item.name != 'Print') e.usePostBack = true; }"
        RowDblClick="function(s, e) { s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }"
        EndCallback="function(s, e) {
            if (s.cp_redirect) { s.cp_redirect = false; location = s.cp_redirect_url; }
            if (s.cp_print_thr) { s.cp_print_thr = false; window.open('download_.aspx?print=' + s.cp_print_file); } }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
