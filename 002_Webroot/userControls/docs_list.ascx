<%@ Control Language="C#" Inherits="userControls_docs_list" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select distinct on (a.p_id) a.p_id,a.p_ref_no,a.p_date,a.tr_type,b.name cash_name,a.p_amount,a.p_remarks
from transactions a left join customers b on b.id=a.cash_id and b.comp_id=a.comp_id
where a.bill_id=-3 and a.comp_id=? and check_user(a.r_user_id,?) order by a.p_id desc">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_types" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from tran_type where id in (5,6)" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_docs" DataSourceID="SqlDataSource1" KeyFieldName="p_id"
    OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
    <ClientSideEvents EndCallback="function(s, e) { if (s.cp_redirect) location = s.cp_redirect_url; }"
        RowDblClick="function(s, e) { s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }"
        ToolbarItemClick="function(s, e) { e.usePostBack = e.item.name != 'Print'; }" />
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Visible="false" />
        <dx:GridViewToolbarItem Name="Print" Text="طباعة" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="p_id" Caption="رقم القيد" />
        <dx:GridViewDataTextColumn FieldName="p_ref_no" Caption="رقم السند" />
        <dx:GridViewDataDateColumn FieldName="p_date" Caption="التاريخ" />
        <dx:GridViewDataComboBoxColumn FieldName="tr_type" Caption="النوع">
            <PropertiesComboBox DataSourceID="SqlDataSource_types" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="cash_name" Caption="الصندوق / البنك" />
        <dx:GridViewDataTextColumn FieldName="p_amount" Caption="المبلغ" />
        <dx:GridViewDataTextColumn FieldName="p_remarks" Caption="البيان" />
    </Columns>
    <SettingsBehavior AllowFocusedRow="true" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
