<%@ Control Language="C#" Inherits="userControls_trail_balance" %>
<%-- each account (f5 2) and its parent node (f5 1): debit and credit between the dates in the base currency, then its debit or credit balance --%>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="with s as (select b.id,b.name,b.acc_p_id,x.sg,r.out*(case when r.curr_id=0 then 1 else r.curr_price end) v
from (select ?::text f,?::text t,?::int c) p join transactions r on r.comp_id=p.c and (p.f='%' or r.date_>=p.f::date) and (p.t='%' or p.t::date>=r.date_)
cross join lateral (values(r.cus_id,r.in),(r.t_cus_id,-r.in)) x(acc,sg) join customers b on b.id=x.acc and b.comp_id=r.comp_id)
select id,f1,f5,cr_l,db_l,greatest(cr_l-db_l,0) cr_f,greatest(db_l-cr_l,0) db_f from (
select id,name f1,2 f5,acc_p_id p,sum(case when sg=1 then v else 0 end) cr_l,sum(case when sg=-1 then v else 0 end) db_l from s group by id,name,acc_p_id
union all select s.acc_p_id,a.name,1,s.acc_p_id,sum(case when sg=1 then v else 0 end),sum(case when sg=-1 then v else 0 end)
from s left join account_tree a on a.id=s.acc_p_id group by s.acc_p_id,a.name) y order by p::text,f5,f1">
    <SelectParameters><asp:Parameter Name="f_date" DefaultValue="%" /><asp:Parameter Name="t_date" DefaultValue="%" /><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="f5;id"
    OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText">
    <Columns>
        <dx:GridViewBandColumn Name="title" Caption="ميزان المراجعة"><Columns>
            <dx:GridViewDataTextColumn FieldName="f1" Caption="الحساب" />
            <dx:GridViewDataTextColumn FieldName="cr_l" Caption="مجموع مدين" />
            <dx:GridViewDataTextColumn FieldName="db_l" Caption="مجموع دائن" />
            <dx:GridViewDataTextColumn FieldName="cr_f" Caption="رصيد مدين" />
            <dx:GridViewDataTextColumn FieldName="db_f" Caption="رصيد دائن" />
        </Columns></dx:GridViewBandColumn>
    </Columns>
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="dates"><Template>
            من <dx:ASPxDateEdit ID="f_date" runat="server" OnLoad="f_date_Load" /> إلى <dx:ASPxDateEdit ID="t_date" runat="server" OnLoad="t_date_Load" />
        </Template></dx:GridViewToolbarItem>
        <dx:GridViewToolbarItem Name="Refresh" Text="عرض" />
        <dx:GridViewToolbarItem Name="New" Text="قيد جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="كشف الحساب" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
        <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
        <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
    </Items></dx:GridViewToolbar></Toolbars>
    <TotalSummary><dx:ASPxSummaryItem FieldName="cr_l" SummaryType="Custom" /></TotalSummary>
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager PageSize="100" />
    <ClientSideEvents RowDblClick="function(s, e) { s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }"
        ToolbarItemClick="function(s, e) { if (e.item.name != 'Refresh') e.usePostBack = true; }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
