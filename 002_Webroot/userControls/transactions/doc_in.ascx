<%@ Control Language="C#" Inherits="userControls_transactions_doc_in" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc" TagName="add_account" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc" TagName="add_curr_price" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select a.tr_type,a.pay_id,b.name fund_name,a.p_ref_no,a.p_date,a.p_curr_id,a.p_amount,a.p_remarks,a.p_cc_cus_id
from tr_p_temps a left join customers b on b.id=a.cash_id and b.comp_id=? where a.session_id=? and a.user_id=? order by a.no_ limit 1">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /><asp:SessionParameter Name="session_id" SessionField="session_id" /><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_tr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select no_ id,cus_id cus_name,curr_id curr_name,out amount,remarks,cc_cus_id,cheque_no,cheque_date from tr_p_temps where session_id=? and user_id=? order by no_">
    <SelectParameters><asp:SessionParameter Name="session_id" SessionField="session_id" /><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_accounts" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from customers where comp_id=? and name<>? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /><asp:Parameter Name="fund_name" DefaultValue="" ConvertEmptyStringToNull="false" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_funds" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select name from customers where comp_id=? and (acc_p_id::text like '211%' or acc_p_id::text like '212%') order by id desc">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_cc" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from cc_customers where comp_id=? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_doc" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="function(s, e) { if (s.cp_redirect) location = s.cp_redirect_url; if (s.cp_redirect2) location = s.cp_redirect_url2; }" />
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1" OnDataBinding="ASPxFormLayout1_DataBinding" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
            <Items>
                <dx:LayoutGroup Name="form_title" Caption="سند قبض" ColCount="2"><Items>
                    <dx:LayoutItem Caption="نوع السند" FieldName="tr_type"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxRadioButtonList ID="ASPxRadioButtonList2" runat="server" ValueType="System.Int32">
                            <Items><dx:ListEditItem Text="قبض" Value="5" /><dx:ListEditItem Text="صرف" Value="6" /></Items>
                            <ClientSideEvents ValueChanged="function(s, e) { cp_doc.PerformCallback('4'); }" />
                        </dx:ASPxRadioButtonList>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="طريقة الدفع" FieldName="pay_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxRadioButtonList ID="ASPxRadioButtonList3" runat="server" ValueType="System.Int32">
                            <Items><dx:ListEditItem Text="نقداً" Value="0" /><dx:ListEditItem Text="بنك / شيك" Value="1" /></Items>
                            <ClientSideEvents ValueChanged="function(s, e) { cp_doc.PerformCallback('14'); }" />
                        </dx:ASPxRadioButtonList>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Name="fund_name_" Caption="ح/ الصندوق:-" FieldName="fund_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="fund_name" runat="server" DataSourceID="SqlDataSource_funds" TextField="name" ValueField="name">
                            <ClientSideEvents SelectedIndexChanged="function(s, e) { cp_doc.PerformCallback('3'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="رقم القيد"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="tr_id" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="رقم السند" FieldName="p_ref_no"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="doc_ref_no" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="التاريخ" FieldName="p_date"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="date_" runat="server"><ClientSideEvents ValueChanged="function(s, e) { cp_doc.PerformCallback('2'); }" /></dx:ASPxDateEdit>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="العملة" FieldName="p_curr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="curr" runat="server" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32">
                            <ClientSideEvents SelectedIndexChanged="function(s, e) { cp_doc.PerformCallback('2'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="المبلغ" FieldName="p_amount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxButtonEdit ID="amount" runat="server" OnValidation="amount_Validation" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="البيان" FieldName="p_remarks"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="remarks" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="مركز التكلفة" FieldName="p_cc_cus_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="cc_cus_id" runat="server" DataSourceID="SqlDataSource_cc" TextField="name" ValueField="id" ValueType="System.Int32" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                </Items></dx:LayoutGroup>
                <dx:LayoutGroup Name="form_accounts" Caption="من حسابات:"><Items>
                    <dx:LayoutItem><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_doc" DataSourceID="SqlDataSource_tr" KeyFieldName="id"
                            OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating" OnRowUpdating="ASPxGridView1_RowUpdating"
                            OnRowDeleting="ASPxGridView1_RowDeleting" OnRowDeleted="ASPxGridView1_RowDeleted" OnInitNewRow="ASPxGridView1_InitNewRow"
                            OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText"
                            OnFocusedRowChanged="ASPxGridView1_FocusedRowChanged" OnParseValue="ASPxGridView1_ParseValue" OnStartRowEditing="ASPxGridView1_StartRowEditing">
                            <ClientSideEvents EndCallback="function(s, e) { if (s.cpAddAccount) { s.cpAddAccount = false; cp_doc.PerformCallback(s.cpCusName); } }" />
                            <Columns>
                                <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowDeleteButton="true" />
                                <dx:GridViewDataTextColumn FieldName="id" Visible="false" />
                                <dx:GridViewDataComboBoxColumn FieldName="cus_name" Caption="الحساب">
                                    <PropertiesComboBox DataSourceID="SqlDataSource_accounts" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
                                <dx:GridViewDataComboBoxColumn FieldName="curr_name" Caption="العملة">
                                    <PropertiesComboBox DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
                                <dx:GridViewDataSpinEditColumn FieldName="amount" Caption="المبلغ" />
                                <dx:GridViewDataTextColumn FieldName="remarks" Caption="البيان" />
                                <dx:GridViewDataComboBoxColumn FieldName="cc_cus_id" Caption="مركز التكلفة" Visible="false">
                                    <PropertiesComboBox DataSourceID="SqlDataSource_cc" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
                                <dx:GridViewDataTextColumn FieldName="cheque_no" Caption="رقم الشيك" />
                                <dx:GridViewDataDateColumn FieldName="cheque_date" Caption="تاريخ الشيك" />
                            </Columns>
                            <TotalSummary><dx:ASPxSummaryItem FieldName="amount" SummaryType="Sum" DisplayFormat="{0}" Tag="C2_Sum" /></TotalSummary>
                            <Settings ShowFooter="true" />
                            <SettingsEditing Mode="Batch" />
                            <SettingsPager Mode="ShowAllRecords" />
                        </dx:ASPxGridView>
                        <dx:ASPxButton ID="btn_lines" runat="server" Text="حفظ الأسطر" AutoPostBack="false">
                            <ClientSideEvents Click="function(s, e) { grid_doc.UpdateEdit(); }" />
                        </dx:ASPxButton>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                </Items></dx:LayoutGroup>
            </Items>
        </dx:ASPxFormLayout>
        <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false" OnLoad="btnAdd_Load">
            <ClientSideEvents Click="function(s, e) { cp_doc.PerformCallback('1'); }" />
        </dx:ASPxButton>
        <dx:ASPxButton ID="btn_save_print" runat="server" Text="حفظ وطباعة" AutoPostBack="false">
            <ClientSideEvents Click="function(s, e) { cp_doc.PerformCallback('13'); }" />
        </dx:ASPxButton>
        <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false">
            <ClientSideEvents Click="function(s, e) { if (confirm('حذف السند؟')) cp_doc.PerformCallback('-1'); }" />
        </dx:ASPxButton>
        <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false">
            <ClientSideEvents Click="function(s, e) { cp_doc.PerformCallback('5'); }" />
        </dx:ASPxButton>
        <dx:ASPxLabel ID="curr_price_list" runat="server" ClientVisible="false" />
        <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
        <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
        <dx:ASPxHiddenField ID="hf_opt" runat="server" ClientInstanceName="hf_opt" />
        <uc:add_account ID="add_account" runat="server" />
        <uc:add_curr_price ID="add_curr_price" runat="server" />
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
