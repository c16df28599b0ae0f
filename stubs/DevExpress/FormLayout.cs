// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// ASPxFormLayout: groups and items with captions; the editors inside stay ordinary child controls of the layout
// (so the page's fields are bound to them). DataBind() takes the first row of DataSource / DataSourceID, sets
// each nested editor's Value from its item's FieldName and raises LayoutItemDataBound. Markup:
//   <dx:ASPxFormLayout ID="fl" runat="server" DataSourceID="ds" ColCount="2" OnLayoutItemDataBound="..">
//     <SettingsAdaptivity AdaptivityMode="SingleColumnWindowLimit" />
//     <Items>
//       <dx:LayoutGroup Caption=".." Name="form_title" ColCount="2"><Items> ...items... </Items></dx:LayoutGroup>
//       <dx:LayoutItem Caption=".." Name="l_save" FieldName="tr_id">
//         <LayoutItemNestedControlCollection>
//           <dx:LayoutItemNestedControlContainer runat="server"> <dx:ASPxTextBox ID="tr_id" runat="server" /> </dx:LayoutItemNestedControlContainer>
//         </LayoutItemNestedControlCollection>
//       </dx:LayoutItem>
//     </Items>
//   </dx:ASPxFormLayout>
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI;

namespace DevExpress.Web
{
    public enum FormLayoutAdaptivityMode { Off, SingleColumnWindowLimit }

    public class FormLayoutAdaptivitySettings
    {
        public FormLayoutAdaptivityMode AdaptivityMode { get; set; }
    }

    public class ASPxFormLayout : ASPxWebControl
    {
        readonly LayoutItemCollection items;
        readonly FormLayoutAdaptivitySettings settingsAdaptivity = new FormLayoutAdaptivitySettings();

        public ASPxFormLayout() { items = new LayoutItemCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public LayoutItemCollection Items { get { return items; } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public FormLayoutAdaptivitySettings SettingsAdaptivity { get { return settingsAdaptivity; } }

        public int ColCount { get; set; } = 1;
        public object DataSource { get; set; }
        public string DataSourceID { get; set; }

        public event EventHandler<LayoutItemDataBoundEventArgs> LayoutItemDataBound;

        public LayoutItemBase FindItemOrGroupByName(string name) { return LayoutItemCollection.All(items).FirstOrDefault(i => i.Name == name); }

        public override void DataBind()
        {
            base.DataBind();
            if (DataSource == null && string.IsNullOrEmpty(DataSourceID)) return;
            var row = SelectData(this, DataSource, DataSourceID).Cast<object>().FirstOrDefault();
            if (row == null) return;
            foreach (var item in LayoutItemCollection.All(items).OfType<LayoutItem>().Where(i => !string.IsNullOrEmpty(i.FieldName)))
            {
                object value = Field(row, item.FieldName);
                var editor = item.GetNestedControl() as ASPxEditBase;
                if (editor != null) editor.Value = value;
                LayoutItemDataBound?.Invoke(this, new LayoutItemDataBoundEventArgs(item, value));
            }
        }

        protected override object SaveViewState()
        {
            ViewState["items"] = SaveItems(LayoutItemCollection.All(items), i => new object[] { i.Caption, i.Visible, i.ClientVisible });
            return base.SaveViewState();
        }

        protected override void LoadViewState(object state)
        {
            base.LoadViewState(state);
            LoadItems(LayoutItemCollection.All(items), ViewState["items"], 3, (i, v) => { i.Caption = (string)v[0]; i.Visible = (bool)v[1]; i.ClientVisible = (bool)v[2]; });
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            // Any mode other than Off renders one column at every window width here, whereas in
            // DevExpress SingleColumnWindowLimit switches to a single column only when the browser
            // window is narrower than SwitchToSingleColumnAtWindowInnerWidth.
            RenderItems(w, items, SettingsAdaptivity.AdaptivityMode == FormLayoutAdaptivityMode.Off ? ColCount : 1);
        }

        static void RenderItems(HtmlTextWriter w, IEnumerable<LayoutItemBase> list, int colCount)
        {
            w.AddStyleAttribute("display", "grid");
            w.AddStyleAttribute("grid-template-columns", "repeat(" + colCount + ", auto)");
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            foreach (var item in list.Where(i => i.Visible))
            {
                if (!item.ClientVisible) w.AddStyleAttribute("display", "none");
                w.AddAttribute("data-name", item.Name ?? "");
                var group = item as LayoutGroup;
                w.RenderBeginTag(group != null ? HtmlTextWriterTag.Fieldset : HtmlTextWriterTag.Div);
                if (!string.IsNullOrEmpty(item.Caption))
                {
                    w.RenderBeginTag(group != null ? HtmlTextWriterTag.Legend : HtmlTextWriterTag.Label);
                    w.WriteEncodedText(item.Caption);
                    w.RenderEndTag();
                }
                if (group != null) RenderItems(w, group.Items, group.ColCount);
                else foreach (var c in ((LayoutItem)item).LayoutItemNestedControlCollection) c.RenderControl(w);
                w.RenderEndTag();
            }
            w.RenderEndTag();
        }
    }

    public class LayoutItemCollection : Collection<LayoutItemBase>
    {
        readonly ASPxFormLayout owner;
        public LayoutItemCollection() { }
        internal LayoutItemCollection(ASPxFormLayout owner) { this.owner = owner; }

        internal static IEnumerable<LayoutItemBase> All(IEnumerable<LayoutItemBase> list)
        {
            foreach (var item in list)
            {
                yield return item;
                var group = item as LayoutGroup;
                if (group != null) foreach (var inner in All(group.Items)) yield return inner;
            }
        }

        // Items reach the layout complete, so their nested controls are added to its children here.
        protected override void InsertItem(int index, LayoutItemBase item)
        {
            base.InsertItem(index, item);
            if (owner == null) return;
            foreach (var layoutItem in All(new[] { item }).OfType<LayoutItem>())
                foreach (var c in layoutItem.LayoutItemNestedControlCollection) owner.Controls.Add(c);
        }
    }

    public abstract class LayoutItemBase
    {
        public string Caption { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public bool ClientVisible { get; set; } = true;
    }

    public class LayoutGroup : LayoutItemBase
    {
        readonly LayoutItemCollection items = new LayoutItemCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public LayoutItemCollection Items { get { return items; } }

        public int ColCount { get; set; } = 1;
    }

    public class LayoutItem : LayoutItemBase
    {
        readonly Collection<LayoutItemNestedControlContainer> nested = new Collection<LayoutItemNestedControlContainer>();

        public string FieldName { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Collection<LayoutItemNestedControlContainer> LayoutItemNestedControlCollection { get { return nested; } }

        public Control GetNestedControl()
        {
            foreach (var container in nested)
                foreach (Control c in container.Controls)
                    if (!(c is LiteralControl)) return c;
            return null;
        }
    }

    public class LayoutItemNestedControlContainer : Control { }

    public class LayoutItemDataBoundEventArgs : EventArgs
    {
        public LayoutItemDataBoundEventArgs(LayoutItem item, object value) { LayoutItem = item; NestedControlValue = value; }
        public LayoutItem LayoutItem { get; private set; }
        public object NestedControlValue { get; private set; }
    }
}
