<%@ Control Language="C#" Inherits="userControls_excel_import_account" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>" ProviderName="System.Data.Odbc"
    SelectCommand="select f1,f2,f3,f4,f5,f6,error from excel_log where user_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxButton ID="ASPxButton1" runat="server" Text="تحميل ملف نموذجي" CausesValidation="false" OnCommand="ASPxButton1_Command" />
<dx:ASPxUploadControl ID="ASPxUploadControl2" runat="server" ClientInstanceName="upload" ShowUploadButton="true" OnFileUploadComplete="ASPxUploadControl2_FileUploadComplete">
    <ClientSideEvents FileUploadComplete="function(s, e) { if (e.isValid) grid.PerformCallback('1'); else alert(e.errorText); }" />
</dx:ASPxUploadControl>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" OnCustomCallback="ASPxGridView1_CustomCallback">
    <ClientSideEvents EndCallback="function(s, e) { if (s.cpFailure) { s.SetVisible(true); alert('لم يتم الاستيراد: صحح الأخطاء في الملف'); } }" />
</dx:ASPxGridView>
