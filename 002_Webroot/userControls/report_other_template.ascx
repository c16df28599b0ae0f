<%@ Control Language="C#" Inherits="userControls_report_other_template" %>
<%-- the report's query, columns and summaries are set by the code from the query string id --%>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc" EnableViewState="false" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid"
    OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText">
    <Columns><dx:GridViewBandColumn Name="title" /></Columns>
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="dates"><Template>
            من <dx:ASPxDateEdit ID="f_date" runat="server" OnLoad="f_date__Load" /> إلى <dx:ASPxDateEdit ID="t_date" runat="server" OnLoad="t_date_Load" />
        </Template></dx:GridViewToolbarItem>
        <dx:GridViewToolbarItem Name="Refresh" Text="عرض" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
    </Items></dx:GridViewToolbar></Toolbars>
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager PageSize="100" />
    <ClientSideEvents RowDblClick="function(s, e) { s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }"
        EndCallback="function(s, e) { if (s.cp_redirect) { s.cp_redirect = false; location.href = s.cp_redirect_url; } }"
        ToolbarItemClick="function(s, e) { if (e.item.name != 'Refresh') e.usePostBack = true; }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
