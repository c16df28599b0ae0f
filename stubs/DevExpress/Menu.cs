// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// Menus (also the base of grid toolbar items) and the virtual-mode tree view. Markup:
//   <dx:ASPxMenu ID="m" runat="server" DataSourceID="xmlDs" TextField="Text" NavigateUrlField="NavigateUrl" NameField="Name"
//       OnItemDataBound=".." OnItemClick="..">
//     <Items><dx:MenuItem Name=".." Text=".." NavigateUrl=".."><Items>..sub items..</Items></dx:MenuItem></Items>
//   </dx:ASPxMenu>
//   <dx:BootstrapMenu ...> the same (tag prefix registered for DevExpress.Web.Bootstrap)
// A hierarchical data source (XmlDataSource, SiteMapDataSource) gives nested items, any other data source flat
// ones; a DataSourceID menu binds once a request, raising ItemDataBound for each item. An item without
// NavigateUrl posts back "I|<index path, e.g. 0.2>" and raises ItemClick (client ItemClick may set
// e.processOnServer = false).
//   <dx:ASPxTreeView ID="tv" runat="server" OnVirtualModeCreateChildren=".." OnExpandedChanging="..">
//     <ClientSideEvents NodeClick="function(s, e) { e.node.GetText() }" /></dx:ASPxTreeView>
// The tree is virtual: VirtualModeCreateChildren gives the children of a node (NodeName null for the root);
// ExpandAll() renders every level, otherwise a node's children come by the callback "E|<node name>" ({c: HTML}).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class MenuItem
    {
        MenuItemCollection items;
        Style itemStyle;

        public string Name { get; set; }
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
        public bool Visible { get; set; } = true;
        public bool ClientVisible { get; set; } = true;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuItemCollection Items { get { return items ?? (items = new MenuItemCollection()); } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Style ItemStyle { get { return itemStyle ?? (itemStyle = new Style()); } }

        internal void Render(HtmlTextWriter w, Control owner, string path)
        {
            if (!ClientVisible) w.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            w.AddAttribute("data-path", path);
            w.AddAttribute("data-name", Name ?? "");
            w.RenderBeginTag(HtmlTextWriterTag.Li);
            if (itemStyle != null) itemStyle.AddAttributesToRender(w);
            if (!string.IsNullOrEmpty(NavigateUrl)) w.AddAttribute(HtmlTextWriterAttribute.Href, owner.ResolveClientUrl(NavigateUrl));
            w.RenderBeginTag(HtmlTextWriterTag.A);
            w.WriteEncodedText(Text ?? Name ?? "");
            w.RenderEndTag();
            if (items != null) items.Render(w, owner, path + ".");
            w.RenderEndTag();
        }
    }

    public class MenuItemCollection : Collection<MenuItem>
    {
        public MenuItem FindByName(string name)
        {
            foreach (var item in this)
            {
                var found = item.Name == name ? item : item.Items.FindByName(name);
                if (found != null) return found;
            }
            return null;
        }

        internal void Render(HtmlTextWriter w, Control owner, string prefix)
        {
            if (Count == 0) return;
            w.RenderBeginTag(HtmlTextWriterTag.Ul);
            for (int i = 0; i < Count; i++)
                if (this[i].Visible) this[i].Render(w, owner, prefix + i);
            w.RenderEndTag();
        }

        internal MenuItem ByPath(string path)
        {
            MenuItem item = null;
            var list = this;
            foreach (var part in path.Split('.')) { item = list[int.Parse(part)]; list = item.Items; }
            return item;
        }
    }

    public abstract class ASPxMenuBase : ASPxWebControl, IPostBackEventHandler
    {
        readonly MenuItemCollection items = new MenuItemCollection();
        bool bound;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuItemCollection Items { get { return items; } }

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string TextField { get; set; } = "Text";
        public string NavigateUrlField { get; set; } = "NavigateUrl";
        public string NameField { get; set; } = "Name";

        protected abstract void RaiseItemDataBound(MenuItem item);
        protected abstract void RaiseItemClick(MenuItem item);
        protected abstract bool HasItemClick { get; }

        public override void DataBind()
        {
            base.DataBind();
            if (DataSource == null && string.IsNullOrEmpty(DataSourceID)) return;
            bound = true;
            items.Clear();
            var hierarchical = (DataSource ?? FindNear(this, DataSourceID)) as IHierarchicalDataSource;
            if (hierarchical != null) AddItems(items, hierarchical.GetHierarchicalView("").Select());
            else foreach (var row in SelectData(this, DataSource, DataSourceID)) items.Add(BindItem(row));
        }

        void AddItems(MenuItemCollection list, IHierarchicalEnumerable data)
        {
            foreach (var row in data)
            {
                var item = BindItem(row);
                list.Add(item);
                var node = data.GetHierarchyData(row);
                if (node.HasChildren) AddItems(item.Items, node.GetChildren());
            }
        }

        MenuItem BindItem(object row)
        {
            var item = new MenuItem();
            item.Text = Str(Value(row, TextField));
            item.NavigateUrl = Str(Value(row, NavigateUrlField));
            item.Name = Str(Value(row, NameField));
            // Handlers get the item with Text, NavigateUrl and Name already filled in. This stub's
            // MenuItem has no DataItem, so the source row can't be read in ItemDataBound, whereas
            // DevExpress exposes it as MenuItem.DataItem.
            RaiseItemDataBound(item);
            return item;
        }

        static object Value(object row, string field)
        {
            try { return Field(row, field); }
            catch (Exception) { return null; }
        }

        void EnsureBound()
        {
            if (!bound && DataSource == null && !string.IsNullOrEmpty(DataSourceID)) DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            EnsureBound();
        }

        protected override void AddClientProperties(Dictionary<string, object> props) { props["sc"] = HasItemClick; }

        protected override void RenderContents(HtmlTextWriter w) { items.Render(w, this, ""); }

        void IPostBackEventHandler.RaisePostBackEvent(string argument)
        {
            EnsureBound();
            if (argument.StartsWith("I|")) RaiseItemClick(items.ByPath(argument.Substring(2)));
        }
    }

    public class ASPxMenu : ASPxMenuBase
    {
        public event EventHandler<MenuItemEventArgs> ItemDataBound;
        public event EventHandler<MenuItemEventArgs> ItemClick;

        protected override void RaiseItemDataBound(MenuItem item) { ItemDataBound?.Invoke(this, new MenuItemEventArgs(item)); }
        protected override void RaiseItemClick(MenuItem item) { ItemClick?.Invoke(this, new MenuItemEventArgs(item)); }
        protected override bool HasItemClick { get { return ItemClick != null; } }
    }

    public class MenuItemEventArgs : EventArgs
    {
        public MenuItemEventArgs(MenuItem item) { Item = item; }
        public MenuItem Item { get; private set; }
    }

    public class ASPxTreeView : ASPxWebControl
    {
        string expandedNode;

        public event EventHandler<TreeViewVirtualModeCreateChildrenEventArgs> VirtualModeCreateChildren;
        public event EventHandler<TreeViewNodeCancelEventArgs> ExpandedChanging;

        bool ExpandedAll { get { return (bool?)ViewState["all"] ?? false; } set { ViewState["all"] = value; } }

        public void ExpandAll() { ExpandedAll = true; }
        /// <summary>
        /// Empty in this stub, while DevExpress's method rebuilds the virtual tree's nodes. Here
        /// the nodes are asked for again from VirtualModeCreateChildren on every render and
        /// callback, so nothing is cached that would need a refresh.
        /// </summary>
        public void RefreshVirtualTree() { }

        protected override void RenderContents(HtmlTextWriter w) { RenderNodes(w, null); }

        void RenderNodes(HtmlTextWriter w, string parent)
        {
            var args = new TreeViewVirtualModeCreateChildrenEventArgs(parent);
            VirtualModeCreateChildren?.Invoke(this, args);
            if (args.Children == null || args.Children.Count == 0) return;
            w.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (var node in args.Children)
            {
                w.AddAttribute("data-name", node.Name);
                w.RenderBeginTag(HtmlTextWriterTag.Li);
                if (!node.IsLeaf) w.Write(ExpandedAll ? "<b data-e=\"1\">−</b> " : "<b data-e=\"0\">+</b> ");
                w.RenderBeginTag(HtmlTextWriterTag.A);
                w.WriteEncodedText(node.Text ?? "");
                w.RenderEndTag();
                if (!node.IsLeaf && ExpandedAll) RenderNodes(w, node.Name);
                w.RenderEndTag();
            }
            w.RenderEndTag();
        }

        protected override void OnCallback(string argument)
        {
            expandedNode = argument.Substring(2);
            // The event arguments here name no node and carry no Cancel flag, and the callback
            // result is rendered whatever the handler does. DevExpress's
            // TreeViewNodeCancelEventArgs gives the Node being expanded and lets a handler set
            // Cancel to stop it.
            ExpandedChanging?.Invoke(this, new TreeViewNodeCancelEventArgs());
        }

        protected override void AddCallbackResult(Dictionary<string, object> result)
        {
            var sw = new System.IO.StringWriter();
            RenderNodes(new HtmlTextWriter(sw), expandedNode);
            result["c"] = sw.ToString();
        }
    }

    public class TreeViewVirtualNode
    {
        public TreeViewVirtualNode(string name, string text) { Name = name; Text = text; }
        public string Name { get; private set; }
        public string Text { get; private set; }
        public bool IsLeaf { get; set; }
    }

    public class TreeViewVirtualModeCreateChildrenEventArgs : EventArgs
    {
        public TreeViewVirtualModeCreateChildrenEventArgs(string nodeName) { NodeName = nodeName; }
        public string NodeName { get; private set; }
        public IList<TreeViewVirtualNode> Children { get; set; }
    }

    public class TreeViewNodeCancelEventArgs : EventArgs { }
}

namespace DevExpress.Web.Bootstrap
{
    /// <summary>
    /// Built on ASPxMenuBase, so its items and event arguments carry DevExpress.Web.MenuItem, not
    /// the BootstrapMenuItem type of the DevExpress Bootstrap menu. It also renders the same markup
    /// as ASPxMenu.
    /// </summary>
    public class BootstrapMenu : DevExpress.Web.ASPxMenuBase
    {
        public event EventHandler<BootstrapMenuItemEventArgs> ItemDataBound;
        public event EventHandler<BootstrapMenuItemEventArgs> ItemClick;

        protected override void RaiseItemDataBound(DevExpress.Web.MenuItem item) { ItemDataBound?.Invoke(this, new BootstrapMenuItemEventArgs(item)); }
        protected override void RaiseItemClick(DevExpress.Web.MenuItem item) { ItemClick?.Invoke(this, new BootstrapMenuItemEventArgs(item)); }
        protected override bool HasItemClick { get { return ItemClick != null; } }
    }

    public class BootstrapMenuItemEventArgs : EventArgs
    {
        public BootstrapMenuItemEventArgs(DevExpress.Web.MenuItem item) { Item = item; }
        public DevExpress.Web.MenuItem Item { get; private set; }
    }
}
