<%@ Control Language="C#" Inherits="userControls_cost_details_list" %>
<asp:SqlDataSource ID="SqlDataSource_cc" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select id,name from cc_customers where comp_id=? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select * from get_cc_account_det(?,?,?,?)">
    <SelectParameters><asp:SessionParameter Name="cc_id" SessionField="cost_details_id" DefaultValue="0" /><asp:SessionParameter Name="comp_id" SessionField="comp_id" />
        <asp:Parameter Name="f_date" DefaultValue="%" /><asp:Parameter Name="t_date" DefaultValue="%" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_cost" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="function(s, e) { if (s.cp_redirect) { s.cp_redirect = false; window.open(s.cp_redirect_url); } }" />
    <PanelCollection><dx:PanelContent runat="server">
        مركز التكلفة <dx:ASPxComboBox ID="cus_name" runat="server" DataSourceID="SqlDataSource_cc" TextField="name" ValueField="id" ValueType="System.Int32"
            OnLoad="cus_name_Load" OnSelectedIndexChanged="inp_cus_name__SelectedIndexChanged" />
        من <dx:ASPxDateEdit ID="f_date" runat="server" OnLoad="f_date__Load" /> إلى <dx:ASPxDateEdit ID="t_date" runat="server" OnLoad="t_date_Load" />
        <dx:ASPxButton ID="btn_show" runat="server" Text="عرض" AutoPostBack="false"><ClientSideEvents Click="function(s, e) { cp_cost.PerformCallback('100'); }" /></dx:ASPxButton>
        <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false"><ClientSideEvents Click="function(s, e) { cp_cost.PerformCallback('200'); }" /></dx:ASPxButton>
        <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id"
            OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate"
            OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText">
            <Columns>
                <dx:GridViewBandColumn Name="title" Caption="كشف مركز التكلفة"><Columns>
                    <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" />
                    <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ"><PropertiesDateEdit DisplayFormatString="dd/MM/yyyy" /></dx:GridViewDataDateColumn>
                    <dx:GridViewDataTextColumn FieldName="p_id" Caption="رقم المستند" />
                    <dx:GridViewDataTextColumn FieldName="doc_type" Caption="نوع المستند" />
                    <dx:GridViewDataTextColumn FieldName="org_remarks" Caption="البيان" />
                    <dx:GridViewDataTextColumn FieldName="cr" Caption="مدين" />
                    <dx:GridViewDataTextColumn FieldName="db" Caption="دائن" />
                    <dx:GridViewDataTextColumn FieldName="bal" Caption="الرصيد" />
                </Columns></dx:GridViewBandColumn>
            </Columns>
            <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
                <dx:GridViewToolbarItem Name="Refresh" Text="تحديث" />
                <dx:GridViewToolbarItem Name="Edit" Text="فتح المستند" />
                <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
                <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
                <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
            </Items></dx:GridViewToolbar></Toolbars>
            <GroupSummary><dx:ASPxSummaryItem FieldName="bal" SummaryType="Custom" /></GroupSummary>
            <SettingsBehavior AllowFocusedRow="true" />
            <SettingsPager PageSize="100" />
            <ClientSideEvents RowDblClick="function(s, e) { s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }"
                ToolbarItemClick="function(s, e) { if (e.item.name != 'Refresh') e.usePostBack = true; }" />
        </dx:ASPxGridView>
        <div><%= GenerateFooter() %></div>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
