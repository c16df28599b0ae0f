<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_users" Title="المستخدمون والصلاحيات" %>
<%@ Register Src="~/userControls/roles2.ascx" TagPrefix="uc" TagName="roles2" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>المستخدمون</h3>
    <asp:SqlDataSource ID="SqlDataSource_users" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
        SelectCommand="select id,name,'' password,role_id,comp_id,br_id from users order by id"
        InsertCommand="insert into users(id,name,password,role_id,comp_id,br_id) values((select coalesce(max(id),0)+1 from users),?,crypt(?,gen_salt('bf')),?,?,?)"
        UpdateCommand="update users set name=?,password=coalesce(crypt(nullif(?,''),gen_salt('bf')),password),role_id=?,comp_id=?,br_id=? where id=?">
        <InsertParameters><asp:Parameter Name="name" /><asp:Parameter Name="password" /><asp:Parameter Name="role_id" /><asp:Parameter Name="comp_id" /><asp:Parameter Name="br_id" /></InsertParameters>
        <UpdateParameters><asp:Parameter Name="name" /><asp:Parameter Name="password" /><asp:Parameter Name="role_id" /><asp:Parameter Name="comp_id" /><asp:Parameter Name="br_id" /><asp:Parameter Name="id" /></UpdateParameters>
    </asp:SqlDataSource>
    <asp:SqlDataSource ID="SqlDataSource_roles" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from roles order by id" />
    <asp:SqlDataSource ID="SqlDataSource_companies" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from companies order by id" />
    <asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" SelectCommand="select id,name from branches order by id" />
    <dx:ASPxGridView ID="grid_users" runat="server" ClientInstanceName="grid_users" DataSourceID="SqlDataSource_users" KeyFieldName="id">
        <Columns>
            <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
            <dx:GridViewDataTextColumn FieldName="name" Caption="اسم المستخدم" />
            <dx:GridViewDataTextColumn FieldName="password" Caption="كلمة المرور" />
            <dx:GridViewDataComboBoxColumn FieldName="role_id" Caption="الصلاحية"><PropertiesComboBox DataSourceID="SqlDataSource_roles" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
            <dx:GridViewDataComboBoxColumn FieldName="comp_id" Caption="الشركة"><PropertiesComboBox DataSourceID="SqlDataSource_companies" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
            <dx:GridViewDataComboBoxColumn FieldName="br_id" Caption="الفرع"><PropertiesComboBox DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
        </Columns>
    </dx:ASPxGridView>
    <h3>الصلاحيات</h3>
    <uc:roles2 ID="roles2" runat="server" />
</asp:Content>
