<%@ Control Language="C#" Inherits="userControls_account_tree2_cc" %>
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource_parents" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select 0 id,'الرئيسي' as name union all select id,name from cc_account_tree where comp_id=? order by 1">
    <SelectParameters><asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" DefaultValue="1" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select acc_no id,name acc_name,acc_p_id parent_id,1 acc_type from cc_customers where acc_p_id=? and comp_id=?
union all select id,name,parent_id,0 from cc_account_tree where parent_id=? and comp_id=? order by 1">
    <SelectParameters>
        <asp:SessionParameter Name="acc_p_id" SessionField="cc_parent_id" DefaultValue="0" />
        <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" DefaultValue="1" />
        <asp:SessionParameter Name="parent_id" SessionField="cc_parent_id" DefaultValue="0" />
        <asp:ControlParameter Name="comp_id2" ControlID="ASPxComboBox1" PropertyName="Value" DefaultValue="1" />
    </SelectParameters>
</asp:SqlDataSource>
الشركة
<dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32">
    <ClientSideEvents SelectedIndexChanged="function(s, e) { cp_tree.PerformCallback('1'); grid_cc.PerformCallback(''); }" />
</dx:ASPxComboBox>
بحث
<dx:ASPxComboBox ID="ASPxComboBox2" runat="server" TextField="acc_name" ValueField="acc_id" DropDownStyle="DropDown"
    OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL" OnItemRequestedByValue="ASPxComboBox_OnItemRequestedByValue_SQL" />
أقل عدد أحرف للبحث
<dx:ASPxSpinEdit ID="FilterMinLengthSpinEdit" runat="server" Number="0" AutoPostBack="true" OnValueChanged="FilterMinLengthSpinEdit_ValueChanged" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp_tree" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxTreeView ID="treeView" runat="server" OnVirtualModeCreateChildren="treeView_VirtualModeCreateChildren" OnExpandedChanging="treeView_ExpandedChanging">
            <ClientSideEvents NodeClick="function(s, e) { grid_cc.PerformCallback(e.node.GetText()); }" />
        </dx:ASPxTreeView>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid_cc" DataSourceID="SqlDataSource1" KeyFieldName="id"
    OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating" OnDetailRowGetButtonVisibility="ASPxGridView1_DetailRowGetButtonVisibility"
    OnDataBinding="ASPxGridView1_DataBinding" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnInitNewRow="ASPxGridView1_InitNewRow">
    <Columns>
        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
        <dx:GridViewDataTextColumn FieldName="acc_name" Caption="الاسم" />
        <dx:GridViewDataComboBoxColumn FieldName="acc_type" Caption="النوع">
            <PropertiesComboBox ValueType="System.Int32"><Items><dx:ListEditItem Text="مجموعة" Value="0" /><dx:ListEditItem Text="مركز تكلفة" Value="1" /></Items></PropertiesComboBox>
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="parent_id" Caption="يتبع"><PropertiesComboBox DataSourceID="SqlDataSource_parents" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="id" Caption="الرقم" ReadOnly="true" />
    </Columns>
    <ClientSideEvents EndCallback="function(s, e) { if (s.cpParentValue != null) { s.cpParentValue = null; cp_tree.PerformCallback('1'); s.Refresh(); } }" />
</dx:ASPxGridView>
<script>
    function editor_KeyDown(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); grid_cc.UpdateEdit(); } }
</script>
