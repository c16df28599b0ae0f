<%@ Control Language="C#" Inherits="userControls_transactions_opening" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc" TagName="add_account" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc" TagName="add_curr_price" %>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_cc_customers" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select acc_no id,name from cc_customers where comp_id=? order by acc_no">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" DefaultValue="1" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_account_money" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select name from customers where (acc_p_id=211 or id=-13) and comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" DefaultValue="1" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select a.id,a.date_,case when s=1 then a.out else 0 end cr_amount,case when s=-1 then a.out else 0 end db_amount,c.name curr_name,a.remarks,a.cc_cus_id
from transactions a cross join lateral (select case when a.cus_id=a.fund_id then -a.in else a.in end s) x join currency c on c.id=a.curr_id
where a.bill_id=-1 and a.comp_id=? and case when a.cus_id=a.fund_id then a.t_cus_id else a.cus_id end=? order by a.date_,a.id">
    <SelectParameters><asp:Parameter Name="comp_id" DefaultValue="0" /><asp:Parameter Name="b_id" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_open" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" ColCount="2">
            <Items>
                <dx:LayoutItem Caption="الحساب"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxComboBox ID="acc_name" runat="server" ClientInstanceName="acc_name" TextField="acc_name" ValueField="id" DropDownStyle="DropDown"
                        OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL" OnItemRequestedByValue="ASPxComboBox_OnItemRequestedByValue_SQL">
                        <ClientSideEvents SelectedIndexChanged="function(s, e) { grid_open.PerformCallback(s.GetValue()); }" />
                    </dx:ASPxComboBox>
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Caption="التاريخ"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxDateEdit ID="date_" runat="server" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Caption="المبلغ"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxSpinEdit ID="amount" runat="server" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Caption="العملة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxComboBox ID="curr" runat="server" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Caption="الرصيد"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxRadioButtonList ID="l_cr_db" runat="server"><Items><dx:ListEditItem Text="مدين" Value="1" /><dx:ListEditItem Text="دائن" Value="-1" /></Items></dx:ASPxRadioButtonList>
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Caption="مركز التكلفة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxComboBox ID="cc_cus_id" runat="server" DataSourceID="SqlDataSource_cc_customers" TextField="name" ValueField="id" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Caption="مقابل"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxHyperLink ID="fund_name" runat="server" ClientInstanceName="fund_name" NavigateUrl="javascript:pc_fund.Show()" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Caption="البيان"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxTextBox ID="remarks" runat="server" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Caption="رقم القيد"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxTextBox ID="tr_id" runat="server" />
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Name="l_add"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxButton ID="btn_credit" runat="server" Text="مدين" AutoPostBack="false"><ClientSideEvents Click="function(s, e) { cp_open.PerformCallback('1'); }" /></dx:ASPxButton>
                    <dx:ASPxButton ID="btn_debit" runat="server" Text="دائن" AutoPostBack="false"><ClientSideEvents Click="function(s, e) { cp_open.PerformCallback('-1'); }" /></dx:ASPxButton>
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                <dx:LayoutItem Name="l_save"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                    <dx:ASPxButton ID="btn_save" runat="server" Text="حفظ" AutoPostBack="false"><ClientSideEvents Click="function(s, e) { cp_open.PerformCallback('-100'); }" /></dx:ASPxButton>
                    <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false"><ClientSideEvents Click="function(s, e) { cp_open.PerformCallback('-400'); }" /></dx:ASPxButton>
                </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
            </Items>
        </dx:ASPxFormLayout>
        <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf_open" />
        <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_open" DataSourceID="SqlDataSource_gv" KeyFieldName="id"
            OnCustomCallback="ASPxGridView1_CustomCallback" OnRowDeleting="ASPxGridView1_RowDeleting" OnRowDeleted="ASPxGridView1_RowDeleted"
            OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
            <Columns>
                <dx:GridViewCommandColumn ShowDeleteButton="true" />
                <dx:GridViewDataTextColumn FieldName="id" Caption="رقم القيد" />
                <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
                <dx:GridViewDataTextColumn FieldName="cr_amount" Caption="مدين" />
                <dx:GridViewDataTextColumn FieldName="db_amount" Caption="دائن" />
                <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" />
                <dx:GridViewDataTextColumn FieldName="remarks" Caption="البيان" />
                <dx:GridViewDataComboBoxColumn FieldName="cc_cus_id" Caption="مركز التكلفة" Visible="false"><PropertiesComboBox DataSourceID="SqlDataSource_cc_customers" TextField="name" ValueField="id" /></dx:GridViewDataComboBoxColumn>
            </Columns>
        </dx:ASPxGridView>
        <dx:ASPxPopupControl ID="ASPxPopupControl1" runat="server" ClientInstanceName="pc_fund" HeaderText="الصندوق">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxPanel ID="Panel1" runat="server"><PanelCollection><dx:PanelContent runat="server">
                    <dx:ASPxRadioButtonList ID="ASPxRadioButtonList1" runat="server" DataSourceID="SqlDataSource_account_money" TextField="name" ValueField="name">
                        <ClientSideEvents SelectedIndexChanged="function(s, e) { hf_open.Set('cbVal', s.GetValue()); fund_name.SetText(s.GetValue()); pc_fund.Hide(); }" />
                    </dx:ASPxRadioButtonList>
                    صندوق جديد <dx:ASPxButtonEdit ID="account_money" runat="server" OnButtonClick="account_money_ButtonClick"><Buttons><dx:EditButton Text="+" /></Buttons></dx:ASPxButtonEdit>
                </dx:PanelContent></PanelCollection></dx:ASPxPanel>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
        <uc:add_account ID="add_account" runat="server" />
        <uc:add_curr_price ID="add_curr_price" runat="server" />
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
