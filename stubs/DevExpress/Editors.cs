// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// Editors. Each posts its value under its UniqueID and keeps it across postbacks (IPostBackDataHandler, ViewState).
// Markup:
//   <dx:ASPxTextBox ID="x" runat="server" Text=".." AutoPostBack="false" OnValueChanged=".." OnValidation=".." />
//   <dx:ASPxButtonEdit ID="x" runat="server" OnButtonClick=".."><Buttons><dx:EditButton Text="..." /></Buttons></dx:ASPxButtonEdit>
//     (Buttons also on ASPxSpinEdit, ASPxDateEdit and ASPxComboBox; a click posts back "B|index" when the control has
//      a server ButtonClick handler or AutoPostBack, unless the client ButtonClick sets e.processOnServer = false)
//   <dx:ASPxSpinEdit Number="0" />  (Number is decimal)      <dx:ASPxDateEdit />  (posted and Text as yyyy-MM-dd)
//   <dx:ASPxMemo Rows="3" />   <dx:ASPxCheckBox Text=".." Checked="true" />
//   <dx:ASPxLabel Text=".." />   <dx:ASPxHyperLink Text=".." NavigateUrl=".." Target="_blank" />
// Server validation: Validate(), or Page.Validate() (editors are page validators), raises Validation; an invalid
// editor shows ErrorText beside it.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;

namespace DevExpress.Web
{
    public abstract class ASPxEditBase : ASPxWebControl, IPostBackDataHandler, IValidator
    {
        public virtual object Value { get { return ViewState["v"]; } set { ViewState["v"] = value; } }
        public bool AutoPostBack { get { return (bool?)ViewState["ap"] ?? false; } set { ViewState["ap"] = value; } }
        public bool IsValid { get; set; } = true;
        public string ErrorText { get; set; }
        string IValidator.ErrorMessage { get { return ErrorText; } set { ErrorText = value; } }

        public event EventHandler ValueChanged;
        public event EventHandler<ValidationEventArgs> Validation;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.Validators.Add(this);
        }

        /// <summary>
        /// Validity here comes from the Validation handler alone; DevExpress editors also apply
        /// their ValidationSettings rules, such as RequiredField, which this stub does not have.
        /// </summary>
        public void Validate()
        {
            var args = new ValidationEventArgs();
            Validation?.Invoke(this, args);
            IsValid = args.IsValid;
            ErrorText = args.ErrorText;
        }

        bool IPostBackDataHandler.LoadPostData(string key, NameValueCollection form)
        {
            string old = Str(Value);
            LoadPosted(form[key], form);
            return Str(Value) != old;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { OnValueChanged(); }

        protected virtual void OnValueChanged() { ValueChanged?.Invoke(this, EventArgs.Empty); }

        // Reads the posted value (also used by the grid for its editors).
        internal virtual void LoadPosted(string posted, NameValueCollection form) { Value = Parse(posted); }

        internal virtual object Parse(string s) { return string.IsNullOrEmpty(s) ? null : s; }

        protected override void AddClientProperties(System.Collections.Generic.Dictionary<string, object> props)
        {
            props["ap"] = AutoPostBack;
        }

        protected void RenderError(HtmlTextWriter w)
        {
            if (IsValid || string.IsNullOrEmpty(ErrorText)) return;
            w.AddAttribute(HtmlTextWriterAttribute.Class, "dxe-error");
            w.RenderBeginTag(HtmlTextWriterTag.Span);
            w.WriteEncodedText(ErrorText);
            w.RenderEndTag();
        }

        protected void RenderInput(HtmlTextWriter w, string type, string name, string value)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Type, type);
            w.AddAttribute(HtmlTextWriterAttribute.Name, name);
            w.AddAttribute(HtmlTextWriterAttribute.Value, value);
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }
    }

    // Text editors: an <input> (or <textarea>) named UniqueID, buttons after it, then the error text.
    public abstract class ASPxTextEdit : ASPxEditBase, IPostBackEventHandler
    {
        readonly Collection<EditButton> buttons = new Collection<EditButton>();

        public virtual string Text { get { return Format(Value); } set { Value = Parse(value); } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Collection<EditButton> Buttons { get { return buttons; } }

        public event EventHandler<ButtonEditClickEventArgs> ButtonClick;

        internal virtual string Format(object v) { return Str(v); }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Span; } }

        protected override void AddClientProperties(System.Collections.Generic.Dictionary<string, object> props)
        {
            base.AddClientProperties(props);
            props["sb"] = AutoPostBack || ButtonClick != null;
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            RenderEditor(w);
            for (int i = 0; i < buttons.Count; i++)
            {
                w.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                w.AddAttribute("data-b", i.ToString());
                w.RenderBeginTag(HtmlTextWriterTag.Button);
                w.WriteEncodedText(buttons[i].Text ?? "…");
                w.RenderEndTag();
            }
            RenderError(w);
        }

        protected virtual void RenderEditor(HtmlTextWriter w) { RenderInput(w, "text", UniqueID, Text); }

        void IPostBackEventHandler.RaisePostBackEvent(string argument)
        {
            if (argument != null && argument.StartsWith("B|"))
                ButtonClick?.Invoke(this, new ButtonEditClickEventArgs(int.Parse(argument.Substring(2))));
        }
    }

    public class ASPxTextBox : ASPxTextEdit { }

    public class ASPxButtonEdit : ASPxTextEdit { }

    public class ASPxMemo : ASPxTextEdit
    {
        public int Rows { get; set; } = 3;

        protected override void RenderEditor(HtmlTextWriter w)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Rows, Rows.ToString());
            w.RenderBeginTag(HtmlTextWriterTag.Textarea);
            w.WriteEncodedText(Text);
            w.RenderEndTag();
        }
    }

    public class ASPxSpinEdit : ASPxTextEdit
    {
        public decimal Number { get { return Value == null ? 0 : Convert.ToDecimal(Value, CultureInfo.InvariantCulture); } set { Value = value; } }

        protected override void RenderEditor(HtmlTextWriter w)
        {
            w.AddAttribute("step", "any");
            RenderInput(w, "number", UniqueID, Text);
        }

        internal override object Parse(string s)
        {
            decimal d;
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? (object)d : null;
        }
    }

    public class ASPxDateEdit : ASPxTextEdit
    {
        protected override void RenderEditor(HtmlTextWriter w) { RenderInput(w, "date", UniqueID, Text); }

        /// <summary>
        /// Text here does not depend on the culture; in the DevExpress date editor Text follows the
        /// editor's format and the current culture.
        /// </summary>
        internal override string Format(object v) { return v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd") : Str(v); }

        internal override object Parse(string s)
        {
            DateTime d;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? (object)d : null;
        }
    }

    public class ASPxCheckBox : ASPxEditBase
    {
        public bool Checked { get { return GridViewDataCheckColumn.IsChecked(Value); } set { Value = value; } }
        public string Text { get; set; }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Span; } }

        internal override object Parse(string s) { return s != null && s.EndsWith("1"); }

        protected override void RenderContents(HtmlTextWriter w)
        {
            RenderInput(w, "hidden", UniqueID, "0");
            w.RenderBeginTag(HtmlTextWriterTag.Label);
            if (Checked) w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            RenderInput(w, "checkbox", UniqueID, "1");
            w.WriteEncodedText(Text ?? "");
            w.RenderEndTag();
            RenderError(w);
        }
    }

    public class ASPxLabel : ASPxEditBase
    {
        public string Text { get { return Str(Value); } set { Value = value; } }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Span; } }

        protected override void RenderContents(HtmlTextWriter w) { w.WriteEncodedText(Text); }
    }

    public class ASPxHyperLink : ASPxLabel
    {
        public string NavigateUrl { get { return (string)ViewState["u"]; } set { ViewState["u"] = value; } }
        public string Target { get; set; }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.A; } }

        protected override void AddAttributesToRender(HtmlTextWriter w)
        {
            base.AddAttributesToRender(w);
            if (!string.IsNullOrEmpty(NavigateUrl)) w.AddAttribute(HtmlTextWriterAttribute.Href, ResolveClientUrl(NavigateUrl));
            if (!string.IsNullOrEmpty(Target)) w.AddAttribute(HtmlTextWriterAttribute.Target, Target);
        }
    }

    public class EditButton
    {
        public string Text { get; set; }
    }

    public class ValidationEventArgs : EventArgs
    {
        public bool IsValid { get; set; } = true;
        public string ErrorText { get; set; }
    }

    public class ButtonEditClickEventArgs : EventArgs
    {
        public ButtonEditClickEventArgs(int buttonIndex) { ButtonIndex = buttonIndex; }
        public int ButtonIndex { get; private set; }
    }
}
