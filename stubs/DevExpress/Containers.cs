// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// Containers, button, hidden field, upload and hint. Markup:
//   <dx:ASPxPanel ID="p" runat="server"><PanelCollection><dx:PanelContent runat="server"> controls </dx:PanelContent></PanelCollection></dx:ASPxPanel>
//   <dx:ASPxCallbackPanel ID="cp" runat="server" ClientInstanceName="cp" OnCallback="..">
//     <ClientSideEvents EndCallback="function(s, e) { if (s.cp_redirect) location = s.cp_redirect_url; }" />
//     <PanelCollection><dx:PanelContent runat="server"> controls </dx:PanelContent></PanelCollection>
//   </dx:ASPxCallbackPanel>       (client cp.PerformCallback(p): Callback(e.Parameter = p), the panel is rendered anew)
//   <dx:ASPxPopupControl ID="pc" runat="server" HeaderText=".." ShowOnPageLoad="false" ClientInstanceName="pc">
//     <ContentCollection><dx:PopupControlContentControl runat="server"> controls </dx:PopupControlContentControl></ContentCollection>
//   </dx:ASPxPopupControl>        (client pc.Show() / pc.Hide())
//   <dx:ASPxButton ID="b" runat="server" Text=".." AutoPostBack="true" UseSubmitBehavior="true" CausesValidation="false"
//       OnClick=".." OnCommand=".." />   (AutoPostBack="false": client Click only)
//   <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />   (posts its pairs as JSON under UniqueID)
//   <dx:ASPxUploadControl ID="up" runat="server" ClientInstanceName="up" ShowUploadButton="true" OnFileUploadComplete=".."
//       ><ClientSideEvents FileUploadComplete="function(s, e) { e.callbackData ... }" /></dx:ASPxUploadControl>
//     (up.Upload() posts the form as multipart with the file under UniqueID, __CALLBACKID = UniqueID and
//      __CALLBACKPARAM = "U"; the answer is {d: CallbackData, ok: IsValid, t: ErrorText})
//   <dx:ASPxHint ID="h" runat="server" TargetSelector=".qty" Content=".." />   (the content is the title of the targets)
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    // A collection of content controls that become the owner's children.
    public class ContentCollection<T> : Collection<T> where T : Control
    {
        readonly Control owner;
        internal ContentCollection(Control owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); owner.Controls.Add(item); }
    }

    public class PanelContent : Control { }

    public class PopupControlContentControl : Control { }

    public class ASPxPanel : ASPxWebControl
    {
        ContentCollection<PanelContent> panelCollection;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ContentCollection<PanelContent> PanelCollection { get { return panelCollection ?? (panelCollection = new ContentCollection<PanelContent>(this)); } }
    }

    public class ASPxCallbackPanel : ASPxPanel
    {
        public event EventHandler<CallbackEventArgsBase> Callback;

        protected override void OnCallback(string argument) { Callback?.Invoke(this, new CallbackEventArgsBase(argument)); }
    }

    public class ASPxPopupControl : ASPxWebControl
    {
        ContentCollection<PopupControlContentControl> contentCollection;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ContentCollection<PopupControlContentControl> ContentCollection { get { return contentCollection ?? (contentCollection = new ContentCollection<PopupControlContentControl>(this)); } }

        public bool ShowOnPageLoad { get { return (bool?)ViewState["s"] ?? false; } set { ViewState["s"] = value; } }
        public string HeaderText { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter w)
        {
            base.AddAttributesToRender(w);
            w.AddStyleAttribute("position", "fixed");
            w.AddStyleAttribute("top", "15%");
            w.AddStyleAttribute("left", "30%");
            w.AddStyleAttribute("z-index", "1000");
            w.AddStyleAttribute("background", "#fff");
            w.AddStyleAttribute("border", "1px solid #888");
            if (!ShowOnPageLoad) w.AddAttribute("hidden", "hidden");
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            w.WriteEncodedText(HeaderText ?? "");
            w.Write("<button type=\"button\" data-close=\"1\">×</button>");
            w.RenderEndTag();
            RenderChildren(w);
        }
    }

    public class ASPxHiddenField : ASPxWebControl, IPostBackDataHandler
    {
        Dictionary<string, object> values = new Dictionary<string, object>();

        public void Set(string key, object value) { values[key] = value; }
        public object Get(string key) { object v; values.TryGetValue(key, out v); return v; }
        public bool Contains(string key) { return values.ContainsKey(key); }
        public bool TryGet(string key, out object value) { return values.TryGetValue(key, out value); }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Input; } }

        protected override void AddAttributesToRender(HtmlTextWriter w)
        {
            base.AddAttributesToRender(w);
            w.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Value, Json(values));
        }

        bool IPostBackDataHandler.LoadPostData(string key, NameValueCollection form)
        {
            var posted = FromJson(form[key]) as Dictionary<string, object>;
            if (posted != null) values = posted;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }

    public class ASPxButton : ASPxWebControl, IPostBackEventHandler
    {
        public string Text { get { return (string)ViewState["t"]; } set { ViewState["t"] = value; } }
        public bool AutoPostBack { get { return (bool?)ViewState["ap"] ?? true; } set { ViewState["ap"] = value; } }
        public bool UseSubmitBehavior { get { return (bool?)ViewState["sb"] ?? true; } set { ViewState["sb"] = value; } }
        public bool CausesValidation { get; set; } = true;

        public event EventHandler Click;
        public event CommandEventHandler Command;

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Input; } }

        protected override void AddAttributesToRender(HtmlTextWriter w)
        {
            base.AddAttributesToRender(w);
            w.AddAttribute(HtmlTextWriterAttribute.Type, AutoPostBack && UseSubmitBehavior ? "submit" : "button");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Value, Text ?? "");
        }

        protected override void AddClientProperties(Dictionary<string, object> props) { props["ap"] = AutoPostBack; }

        void IPostBackEventHandler.RaisePostBackEvent(string argument)
        {
            // Page.Validate() runs every validator on the page; the DevExpress button validates
            // only the validators in its ValidationGroup, a property this stub does not have.
            if (CausesValidation) Page.Validate();
            Click?.Invoke(this, EventArgs.Empty);
            // Command always gets an empty command name and a null argument here; the DevExpress
            // button passes its CommandName and CommandArgument, which this stub lacks.
            Command?.Invoke(this, new CommandEventArgs("", null));
        }
    }

    public class ASPxUploadControl : ASPxWebControl
    {
        FileUploadCompleteEventArgs result;

        public bool ShowUploadButton { get; set; }
        public event EventHandler<FileUploadCompleteEventArgs> FileUploadComplete;

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Span; } }

        protected override void RenderContents(HtmlTextWriter w)
        {
            w.Write("<input type=\"file\" name=\"" + UniqueID + "\" />");
            if (ShowUploadButton) w.Write("<button type=\"button\" data-upload=\"1\">Upload</button>");
        }

        protected override void OnCallback(string argument)
        {
            var file = Page.Request.Files[UniqueID];
            result = new FileUploadCompleteEventArgs(new UploadedFile(file));
            if (file == null || file.ContentLength == 0) { result.IsValid = false; result.ErrorText = "No file"; return; }
            FileUploadComplete?.Invoke(this, result);
        }

        protected override void AddCallbackResult(Dictionary<string, object> r)
        {
            r["d"] = result.CallbackData;
            r["ok"] = result.IsValid;
            r["t"] = result.ErrorText;
        }
    }

    public class UploadedFile
    {
        readonly HttpPostedFile file;
        internal UploadedFile(HttpPostedFile file) { this.file = file; }

        public string FileName { get { return file == null ? "" : Path.GetFileName(file.FileName); } }
        public long ContentLength { get { return file == null ? 0 : file.ContentLength; } }
        public void SaveAs(string fileName) { file.SaveAs(fileName); }
    }

    public class FileUploadCompleteEventArgs : EventArgs
    {
        internal FileUploadCompleteEventArgs(UploadedFile file) { UploadedFile = file; }
        public UploadedFile UploadedFile { get; private set; }
        public string CallbackData { get; set; }
        public bool IsValid { get; set; } = true;
        public string ErrorText { get; set; }
    }

    public class ASPxHint : ASPxWebControl
    {
        public string Content { get; set; }
        public string TargetSelector { get; set; }

        protected override void AddClientProperties(Dictionary<string, object> props)
        {
            props["t"] = TargetSelector;
            props["c"] = Content;
        }
    }
}
