<%@ Control Language="C#" Inherits="userControls_bill_edit" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc" TagName="add_account" %>
<%@ Register Src="~/userControls/add_item.ascx" TagPrefix="uc" TagName="add_item" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc" TagName="add_curr_price" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select b.id tr_id,b.bill_no2 doc_ref_no,b.date_,b.due_date,b.curr_id curr,b.br_id br_name,b.cus_id cus_name,b.cc_cus_id,b.bill_type,b.is_back,
b.remarks,b.d_amount discount,'1' discount_type,COALESCE(f.name,'') fund_name
from bills b left join customers f on f.id=b.cash_id and f.comp_id=b.comp_id where b.id::text=? and b.tr_type::text=?">
    <SelectParameters><asp:SessionParameter Name="bill_tr_id" SessionField="bill_tr_id" Type="String" /><asp:Parameter Name="tr_type" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_grid" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select a.no_ id,a.item_id,u.name unit_id,a.qty,round(a.price*a.u_val,4) item_price,round(a.qty*a.price*a.u_val,2) item_total,a.tax_id,
round(a.t_val,2) t_val,a.remark,a.e_date,a.e_date item_date,1 selected
from items_temp a left join units u on u.id=a.unit_id where a.session_id=? and a.user_id=? order by a.no_">
    <SelectParameters><asp:SessionParameter Name="session_id" SessionField="session_id" /><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id item_id,name from items where comp_id=? and is_active=1 order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select distinct b.name from units b left join unit_item a on a.unit_id=b.id where ?::int in (-1,a.item_id) order by b.name">
    <SelectParameters><asp:Parameter Name="item_id" DefaultValue="-1" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_tax" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from tax order by id" />
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_br" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from branches where comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_cus" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name acc_name from customers where comp_id=? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_cc" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from cc_customers where comp_id=? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_bill" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="function(s, e) {
        if (s.cp_redirect) { s.cp_redirect = false; location = s.cp_redirect_url; }
        if (s.cp_print_thr) { s.cp_print_thr = false; window.open('download_.aspx?print=' + s.cp_print_file); }
        if (s.cp_error) { s.cp_error = false; alert('لم تحفظ الفاتورة'); }
        if (s.cp_bill_succ) { s.cp_bill_succ = false; alert('حفظت الفاتورة'); } }" />
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
            <Items>
                <dx:LayoutGroup Name="form_title" Caption="فاتورة" ColCount="3"><Items>
                    <dx:LayoutItem Caption="رقم القيد" FieldName="tr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="tr_id" runat="server" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="رقم الفاتورة" FieldName="doc_ref_no"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="doc_ref_no" runat="server" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="نوع الفاتورة" FieldName="bill_type"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxRadioButtonList ID="ASPxRadioButtonList2" runat="server" ValueType="System.Int32">
                            <Items><dx:ListEditItem Text="نقدي" Value="1" /><dx:ListEditItem Text="آجل" Value="2" /></Items>
                            <ClientSideEvents ValueChanged="function(s, e) { cp_bill.PerformCallback('4'); }" />
                        </dx:ASPxRadioButtonList></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="date_" runat="server" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="تاريخ الاستحقاق" FieldName="due_date"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="due_date" runat="server" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الصندوق" FieldName="fund_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxHyperLink ID="fund_name" runat="server" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Name="l_cus_name" Caption="العميل" FieldName="cus_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="cus_name" runat="server" DataSourceID="SqlDataSource_cus" TextField="acc_name" ValueField="id" ValueType="System.Int32" DropDownStyle="DropDown"
                            OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL" OnItemRequestedByValue="ASPxComboBox_OnItemRequestedByValue_SQL"
                            OnButtonClick="cus_name_ButtonClick"><Buttons><dx:EditButton Text="كشف حساب" /></Buttons></dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="مركز التكلفة" FieldName="cc_cus_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="cc_cus_id" runat="server" DataSourceID="SqlDataSource_cc" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="العملة" FieldName="curr"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="curr" runat="server" ClientInstanceName="curr" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الفرع" FieldName="br_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="br_name" runat="server" ClientInstanceName="br_name" DataSourceID="SqlDataSource_br" TextField="name" ValueField="id" ValueType="System.Int32">
                            <ClientSideEvents ValueChanged="function(s, e) { cp_bill.PerformCallback('7'); }" /></dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="مرتجع" FieldName="is_back"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxCheckBox ID="chk_is_back" runat="server" ClientInstanceName="chk_is_back" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الخصم" FieldName="discount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="discount" runat="server"><ClientSideEvents ValueChanged="function(s, e) { cp_bill.PerformCallback('2'); }" /></dx:ASPxTextBox>
                        <dx:ASPxComboBox ID="discount_type" runat="server" DropDownStyle="DropDownList">
                            <Items><dx:ListEditItem Text="%" Value="0" /><dx:ListEditItem Text="مبلغ" Value="1" /></Items>
                            <ClientSideEvents ValueChanged="function(s, e) { cp_bill.PerformCallback('2'); }" /></dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="ملاحظات" FieldName="remarks"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxMemo ID="remarks" runat="server" Rows="2" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="المبلغ"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxButtonEdit ID="amount" runat="server" OnValidation="amount_Validation" OnButtonClick="amount_ButtonClick" /></dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Name="paid_amount" Caption="المدفوع"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="p_amount" runat="server"><ClientSideEvents ValueChanged="function(s, e) { cp_bill.PerformCallback('11'); }" /></dx:ASPxSpinEdit>
                        <dx:ASPxLabel ID="label_error" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                </Items></dx:LayoutGroup>
            </Items>
        </dx:ASPxFormLayout>
        <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
        <dx:ASPxHiddenField ID="hf" runat="server" />
        <dx:ASPxHiddenField ID="hf_opt" runat="server" />
        <dx:ASPxHiddenField ID="hf_tr_id" runat="server" />
        <dx:ASPxHiddenField ID="hf_b_tr_id" runat="server" ClientInstanceName="hf_b_tr_id" />
        <dx:ASPxHiddenField ID="hf_change" runat="server" />
        <dx:ASPxHiddenField ID="h_item_id" runat="server" />
        <dx:ASPxHint ID="ASPxHint1" runat="server" />
        الصنف أو الباركود <input type="text" id="bill_find" onkeydown="if (event.key == 'Enter') { event.preventDefault(); bill_find_item(this.value); }" />
        <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_grid" KeyFieldName="id"
            OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating" OnRowUpdating="ASPxGridView1_RowUpdating"
            OnRowDeleting="ASPxGridView1_RowDeleting" OnRowDeleted="ASPxGridView1_RowDeleted" OnInitNewRow="ASPxGridView1_InitNewRow"
            OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnCustomCallback="ASPxGridView1_CustomCallback"
            OnCustomButtonInitialize="ASPxGridView1_CustomButtonInitialize">
            <Columns>
                <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowDeleteButton="true" />
                <dx:GridViewDataTextColumn FieldName="id" Visible="false" />
                <dx:GridViewDataComboBoxColumn FieldName="item_id" Caption="الصنف">
                    <PropertiesComboBox DataSourceID="SqlDataSource_items" TextField="name" ValueField="item_id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
                <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
                    <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="name" /></dx:GridViewDataComboBoxColumn>
                <dx:GridViewDataSpinEditColumn FieldName="qty" Caption="الكمية" />
                <dx:GridViewDataSpinEditColumn FieldName="item_price" Caption="السعر" />
                <dx:GridViewDataTextColumn FieldName="item_total" Caption="المجموع" ReadOnly="true" />
                <dx:GridViewDataComboBoxColumn FieldName="tax_id" Caption="الضريبة">
                    <PropertiesComboBox DataSourceID="SqlDataSource_tax" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
                <dx:GridViewDataDateColumn FieldName="e_date" Caption="تاريخ الانتهاء" Visible="false" />
                <dx:GridViewDataDateColumn FieldName="item_date" Caption="تاريخ الانتهاء" Visible="false" />
                <dx:GridViewDataTextColumn FieldName="remark" Caption="ملاحظة" />
                <dx:GridViewDataCheckColumn FieldName="selected" Caption="إرجاع" Visible="false" />
            </Columns>
            <TotalSummary>
                <dx:ASPxSummaryItem FieldName="item_total" SummaryType="Sum" DisplayFormat="{0}" Tag="C1_Sum" />
                <dx:ASPxSummaryItem FieldName="t_val" SummaryType="Sum" DisplayFormat="{0}" Tag="C2_Sum" ShowInColumn="tax_id" />
            </TotalSummary>
            <SettingsEditing Mode="Batch" />
            <SettingsPager Mode="ShowAllRecords" />
            <ClientSideEvents EndCallback="function(s, e) {
                if (s.cpAddAccount) { s.cpAddAccount = false; cp_bill.PerformCallback(s.cpCusName); }
                else if (s.cpHasChnage) { s.cpHasChnage = false; cp_bill.PerformCallback('2'); } }" />
        </dx:ASPxGridView>
        <input type="button" value="حفظ السطور" onclick="grid.UpdateEdit()" />
        <div style="white-space:pre-line;font-weight:bold"><%= GetTotalSummaryValue() %></div>
        <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false" OnLoad="btnAdd_Load">
            <ClientSideEvents Click="function(s, e) { cp_bill.PerformCallback('1'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_print" runat="server" Text="حفظ وطباعة" AutoPostBack="false">
            <ClientSideEvents Click="function(s, e) { cp_bill.PerformCallback('5'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false">
            <ClientSideEvents Click="function(s, e) { if (confirm('حذف الفاتورة؟')) cp_bill.PerformCallback('-1'); }" /></dx:ASPxButton>
        <input type="button" value="حفظ وطباعة وجديد" onclick="cp_bill.PerformCallback('13')" />
        <input type="button" value="مرتجع" onclick="cp_bill.PerformCallback('6')" />
        <uc:add_account ID="add_account" runat="server" />
        <uc:add_item ID="add_item" runat="server" />
        <uc:add_curr_price ID="add_curr_price" runat="server" />
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<script>
// a grid row's item brings its units (ProcessRequest_units), the first expiry date in stock (ProcessRequest_end_date),
// and a unit its price and the quantity in stock (ProcessRequest_qty); a name or barcode finds the item (ProcessRequest_item_id)
function bill_cell(row, f) { return row.querySelector('[data-f="' + f + '"]'); }
function bill_set(row, f, v) { var i = bill_cell(row, f); if (i) { i.value = v; i.dispatchEvent(new Event('change', { bubbles: true })); } }
function bill_find_item(text) {
    PageMethods.ProcessRequest_item_id(text, function (r) {
        if (!r) { cp_bill.PerformCallback(text); return; }
        grid.AddNewRow();
        var row = grid.GetMainElement().querySelector('[data-new]');
        row.unit = r[2];
        bill_set(row, 'item_id', r[0]);
    });
}
document.addEventListener('change', function (ev) {
    var t = ev.target, f = t.getAttribute('data-f'), row = t.closest('tr'), item;
    if (!row || !row.closest('[data-dx=ASPxGridView]') || !(item = bill_cell(row, 'item_id').value)) return;
    if (f == 'item_id') PageMethods.ProcessRequest_units(+item, function (units) {
        bill_cell(row, 'unit_id').innerHTML = units.map(function (u) { return '<option>' + u + '</option>'; }).join('');
        bill_set(row, 'unit_id', row.unit || units[0]);
        if (bill_cell(row, 'item_date'))
            PageMethods.ProcessRequest_end_date(+br_name.GetValue(), +item, function (d) { if (d.length) bill_set(row, 'item_date', d[0]); });
    });
    if (f == 'unit_id' || f == 'item_date')
        PageMethods.ProcessRequest_qty(item, bill_cell(row, 'unit_id').value, String(curr.GetValue() || 0), new URLSearchParams(location.search).get('t') || '1',
            chk_is_back.GetValue(), String(br_name.GetValue()), hf_b_tr_id.Get('cbVal') || '0', (bill_cell(row, 'item_date') || {}).value || '',
            !!bill_cell(row, 'item_date'), function (r) {
                if (f == 'unit_id') bill_set(row, 'item_price', r[0]);
                bill_cell(row, 'qty').title = 'الكمية المتاحة: ' + r[1];
            });
});
</script>
