// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// List editors: items from markup, from code (Items.Add) or bound (DataSource / DataSourceID, TextField, ValueField);
// the posted value is converted to ValueType. Items set or bound in code are kept in ViewState.
// Markup:
//   <dx:ASPxComboBox ID="x" runat="server" DataSourceID="ds" TextField="name" ValueField="id" ValueType="System.Int32"
//       DropDownStyle="DropDown" FilterMinLength="0" OnItemsRequestedByFilterCondition=".." OnItemRequestedByValue=".."
//       OnSelectedIndexChanged=".." OnButtonClick="..">
//     <Items><dx:ListEditItem Text=".." Value=".." /></Items>
//   </dx:ASPxComboBox>
//   <dx:ASPxRadioButtonList ID="x" runat="server" AutoPostBack="true" OnValueChanged=".."><Items>..</Items></dx:ASPxRadioButtonList>
// The combo box posts its text under UniqueID and the chosen item's value under UniqueID$V (empty when the text
// matches no item: then Value is the typed text with DropDownStyle="DropDown", null otherwise).
// Combo callbacks (__CALLBACKPARAM): "F|filter|beginIndex|endIndex" raises ItemsRequestedByFilterCondition (when it
// has no handler the items are filtered by text), "V|value" raises ItemRequestedByValue; both answer
// {i: [[text, value], ...], p: JSProperties}. The client PerformCallback(p) sends "F|".
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web.UI;

namespace DevExpress.Web
{
    public abstract class ASPxListEdit : ASPxTextEdit
    {
        readonly ListEditItemCollection items = new ListEditItemCollection();
        bool itemsChanged, bound;

        protected ASPxListEdit() { items.Changed = () => itemsChanged |= IsTrackingViewState; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items { get { return items; } }

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }

        [TypeConverter(typeof(TypeNameConverter))]
        public Type ValueType { get; set; } = typeof(string);

        public int SelectedIndex
        {
            get { var item = Items.FindByValue(Value); return item == null ? -1 : Items.IndexOf(item); }
            set { Value = value >= 0 && value < Items.Count ? Items[value].Value : null; }
        }

        public override void DataBind()
        {
            base.DataBind();
            BindItems();
        }

        void BindItems()
        {
            if (DataSource == null && string.IsNullOrEmpty(DataSourceID)) return;
            bound = true;
            items.Clear();
            foreach (var row in SelectData(this, DataSource, DataSourceID))
                items.Add(Str(Field(row, TextField ?? ValueField)), Field(row, ValueField ?? TextField));
        }

        // A DataSourceID is bound once a request, without keeping the items in ViewState.
        internal void EnsureItems()
        {
            if (bound || DataSource != null || string.IsNullOrEmpty(DataSourceID)) return;
            bool changed = itemsChanged;
            BindItems();
            itemsChanged = changed;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            EnsureItems();
        }

        internal object ToValueType(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            try { return Convert.ChangeType(s, ValueType ?? typeof(string), CultureInfo.InvariantCulture); }
            catch (Exception) { return s; }
        }

        internal override object Parse(string s) { return ToValueType(s); }

        protected override object SaveViewState()
        {
            if (itemsChanged) ViewState["items"] = items.SelectMany(i => new[] { i.Text, i.Value }).ToArray();
            return base.SaveViewState();
        }

        protected override void LoadViewState(object state)
        {
            base.LoadViewState(state);
            var saved = ViewState["items"] as object[];
            if (saved == null) return;
            items.Clear();
            for (int i = 0; i < saved.Length; i += 2) items.Add((string)saved[i], saved[i + 1]);
            itemsChanged = true;
        }
    }

    public enum DropDownStyle { DropDownList, DropDown }

    public class ASPxComboBox : ASPxListEdit
    {
        List<ListEditItem> answer;

        public DropDownStyle DropDownStyle { get; set; }
        public int FilterMinLength { get; set; }

        public override object Value { get { return base.Value; } set { base.Value = value; ViewState["t"] = null; } }

        public override string Text
        {
            get
            {
                var item = Items.FindByValue(Value);
                return item != null ? item.Text : (string)ViewState["t"] ?? Str(Value);
            }
            set
            {
                EnsureItems();
                var item = Items.FirstOrDefault(i => i.Text == value);
                Value = item != null ? item.Value : string.IsNullOrEmpty(value) ? null : value;
                ViewState["t"] = value;
            }
        }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler<ListEditItemsRequestedByFilterConditionEventArgs> ItemsRequestedByFilterCondition;
        public event EventHandler<ListEditItemRequestedByValueEventArgs> ItemRequestedByValue;

        internal override void LoadPosted(string posted, NameValueCollection form)
        {
            string v = form[UniqueID + "$V"];
            if (!string.IsNullOrEmpty(v)) base.Value = ToValueType(v);
            else base.Value = DropDownStyle == DropDownStyle.DropDown && !string.IsNullOrEmpty(posted) ? posted : null;
            ViewState["t"] = posted;
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void AddClientProperties(Dictionary<string, object> props)
        {
            base.AddClientProperties(props);
            props["cbf"] = ItemsRequestedByFilterCondition != null;
            props["fml"] = FilterMinLength;
        }

        protected override void RenderEditor(HtmlTextWriter w)
        {
            EnsureItems();
            if (Value != null && Items.FindByValue(Value) == null)
                ItemRequestedByValue?.Invoke(this, new ListEditItemRequestedByValueEventArgs(Value));
            w.AddAttribute("list", ClientID + "_L");
            w.AddAttribute(HtmlTextWriterAttribute.AutoComplete, "off");
            RenderInput(w, "text", UniqueID, Text);
            bool known = Items.FindByValue(Value) != null || DropDownStyle == DropDownStyle.DropDownList;
            RenderInput(w, "hidden", UniqueID + "$V", known ? Str(Value) : "");
            w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_L");
            w.RenderBeginTag("datalist");
            foreach (var item in Items)
            {
                w.AddAttribute(HtmlTextWriterAttribute.Value, item.Text);
                w.AddAttribute("data-v", Str(item.Value));
                w.RenderBeginTag("option");
                w.RenderEndTag();
            }
            w.RenderEndTag();
        }

        protected override void OnCallback(string argument)
        {
            var parts = argument.Split('|');
            if (parts[0] == "V")
            {
                object value = ToValueType(parts.Length > 1 ? parts[1] : "");
                ItemRequestedByValue?.Invoke(this, new ListEditItemRequestedByValueEventArgs(value));
                EnsureItems();
                answer = Items.Where(i => Str(i.Value) == Str(value)).ToList();
                return;
            }
            string filter = parts.Length > 1 ? parts[1] : "";
            int begin, end;
            int.TryParse(parts.Length > 2 ? parts[2] : "", out begin);
            if (!int.TryParse(parts.Length > 3 ? parts[3] : "", out end)) end = int.MaxValue;
            if (ItemsRequestedByFilterCondition != null)
            {
                ItemsRequestedByFilterCondition(this, new ListEditItemsRequestedByFilterConditionEventArgs(filter));
                answer = Items.ToList();
                return;
            }
            EnsureItems();
            answer = Items.Where(i => (i.Text ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                .Skip(begin).Take(end < int.MaxValue ? end - begin + 1 : int.MaxValue).ToList();
        }

        protected override void AddCallbackResult(Dictionary<string, object> result)
        {
            result["i"] = answer.Select(i => new[] { i.Text, Str(i.Value) }).ToArray();
        }
    }

    public class ASPxRadioButtonList : ASPxListEdit
    {
        protected override void RenderContents(HtmlTextWriter w)
        {
            EnsureItems();
            foreach (var item in Items)
            {
                w.RenderBeginTag(HtmlTextWriterTag.Label);
                if (Str(item.Value) == Str(Value)) w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                RenderInput(w, "radio", UniqueID, Str(item.Value));
                w.WriteEncodedText(item.Text ?? "");
                w.RenderEndTag();
            }
            RenderError(w);
        }
    }

    public class ListEditItem
    {
        public ListEditItem() { }
        public ListEditItem(string text, object value) { Text = text; Value = value; }
        public string Text { get; set; }
        public object Value { get; set; }
    }

    public class ListEditItemCollection : Collection<ListEditItem>
    {
        internal Action Changed;

        public ListEditItem Add(string text) { return Add(text, text); }

        public ListEditItem Add(string text, object value)
        {
            var item = new ListEditItem(text, value);
            Add(item);
            return item;
        }

        internal ListEditItem FindByValue(object value)
        {
            return value == null ? null : this.FirstOrDefault(i => ASPxWebControl.Str(i.Value) == ASPxWebControl.Str(value));
        }

        protected override void InsertItem(int index, ListEditItem item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }

    public class ListEditItemsRequestedByFilterConditionEventArgs : EventArgs
    {
        /// <summary>
        /// Only Filter is carried, whereas DevExpress's arguments also give BeginIndex and
        /// EndIndex; in this stub the range from the callback is applied only by the built-in text
        /// filtering, and a handler's items are all sent back unpaged.
        /// </summary>
        public ListEditItemsRequestedByFilterConditionEventArgs(string filter) { Filter = filter; }
        public string Filter { get; private set; }
    }

    public class ListEditItemRequestedByValueEventArgs : EventArgs
    {
        public ListEditItemRequestedByValueEventArgs(object value) { Value = value; }
        public object Value { get; private set; }
    }

    // ValueType="System.Int32" in markup.
    public class TypeNameConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) { return Type.GetType((string)value, true); }
    }
}
