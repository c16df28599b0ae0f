<%@ Control Language="C#" Inherits="userControls_setting_others" %>
<asp:SqlDataSource ID="SqlDataSource_cash" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from customers where acc_p_id=211 and comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" DefaultValue="1" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_bank" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from customers where acc_p_id=212 and comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" DefaultValue="1" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" ColCount="2">
    <Items>
        <dx:LayoutItem Caption="طريقة الطباعة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxRadioButtonList ID="printer_type" runat="server"><Items>
                <dx:ListEditItem Text="A4" Value="0" /><dx:ListEditItem Text="طابعة حرارية على الخادم" Value="1" /><dx:ListEditItem Text="طابعة حرارية في المتصفح" Value="2" />
            </Items></dx:ASPxRadioButtonList>
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="حساب التكلفة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxRadioButtonList ID="avg_type" runat="server"><Items><dx:ListEditItem Text="المتوسط المرجح" Value="1" /><dx:ListEditItem Text="آخر سعر شراء" Value="2" /></Items></dx:ASPxRadioButtonList>
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="الصندوق الافتراضي"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxRadioButtonList ID="cash_type_rl" runat="server" DataSourceID="SqlDataSource_cash" TextField="name" ValueField="id" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="البنك الافتراضي"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxRadioButtonList ID="bank_type_rl" runat="server" DataSourceID="SqlDataSource_bank" TextField="name" ValueField="id" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="الطابعة الحرارية"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxComboBox ID="thermal_printer_name" runat="server" DropDownStyle="DropDown" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="ملاحظات الفاتورة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxMemo ID="thermal_remarks" runat="server" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="ملاحظات كشف الحساب"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxMemo ID="account_remarks" runat="server" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption="خيارات"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxCheckBox ID="qty_nevgative" runat="server" Text="السماح بالبيع بكمية سالبة" />
            <dx:ASPxCheckBox ID="cost_price" runat="server" Text="السماح بالبيع بأقل من التكلفة" />
            <dx:ASPxCheckBox ID="doc_negative" runat="server" Text="السماح بسندات تتجاوز رصيد الصندوق" />
            <dx:ASPxCheckBox ID="item_price_edit" runat="server" Text="تعديل السعر في الفاتورة" />
            <dx:ASPxCheckBox ID="paid_amount" runat="server" Text="إظهار المبلغ المدفوع" />
            <dx:ASPxCheckBox ID="bill_type" runat="server" Text="الفاتورة نقدية افتراضياً" />
            <dx:ASPxCheckBox ID="qr_bill" runat="server" Text="الفاتورة الإلكترونية" />
            <dx:ASPxCheckBox ID="print_bill" runat="server" Text="الطباعة بعد الحفظ" />
            <dx:ASPxCheckBox ID="cost_center" runat="server" Text="مراكز التكلفة" />
            <dx:ASPxCheckBox ID="end_date" runat="server" Text="تاريخ الصلاحية" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        <dx:LayoutItem Caption=""><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
            <dx:ASPxButton ID="ASPxFormLayout1_E2" runat="server" Text="حفظ" OnClick="ASPxFormLayout1_E2_Click" />
        </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
    </Items>
</dx:ASPxFormLayout>
