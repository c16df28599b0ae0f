<%@ Control Language="C#" Inherits="userControls_add_curr_price" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel_add_curr" runat="server" ClientInstanceName="cp_add_curr" OnCallback="ASPxCallbackPanel_add_curr_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxPopupControl ID="ASPxPopupControl_add_curr" runat="server" HeaderText="سعر العملة">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxPanel ID="ASPxPanel1" runat="server"><PanelCollection><dx:PanelContent runat="server">
                    العملة <dx:ASPxTextBox ID="curr_name_" runat="server" />
                    من تاريخ <dx:ASPxTextBox ID="curr_price_date_" runat="server" />
                    السعر <dx:ASPxSpinEdit ID="curr_price_value" runat="server" />
                    <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                    <dx:ASPxButton ID="btn_add" runat="server" Text="إضافة" AutoPostBack="false">
                        <ClientSideEvents Click="function(s, e) { cp_add_curr.PerformCallback('add'); }" />
                    </dx:ASPxButton>
                </dx:PanelContent></PanelCollection></dx:ASPxPanel>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
