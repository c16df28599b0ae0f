// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// ASPxWebControl is the base of every control here. It renders the control's element (id = ClientID,
// data-theme = GlobalTheme, display:none when ClientVisible is false) followed by
//   <script>dx.init(clientId, uniqueId, type, props, {Event: function...})</script>
// which builds the client object (named ClientInstanceName) from dx.js. Markup of every control:
//   <dx:ASPxXxx ID=".." runat="server" ClientInstanceName=".." ClientVisible="..">
//     <ClientSideEvents EndCallback="function(s, e) {..}" ValueChanged=".." />   (any client event name)
// Callbacks are ASP.NET script callbacks: a POST with __CALLBACKID = UniqueID and __CALLBACKPARAM runs
// OnCallback(param); the answer is "0|" + JSON: {h: new HTML of the control, p: JSProperties} or {e: error text}.
// RedirectOnCallback answers {r: url} and ends the response.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

[assembly: WebResource("dx.js", "application/javascript")]

namespace DevExpress.Web
{
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxWebControl : WebControl, ICallbackEventHandler
    {
        /// <summary>
        /// Here the theme only becomes a data-theme attribute on each control's element, while
        /// DevExpress loads and applies the named theme's styles.
        /// </summary>
        public static string GlobalTheme { get; set; }
        public static event EventHandler CallbackError;

        public static void RedirectOnCallback(string url)
        {
            var ctx = HttpContext.Current;
            var page = ctx.Handler as Page;
            if (page == null || !page.IsCallback) { ctx.Response.Redirect(url); return; }
            ctx.Response.Write(Json(new Dictionary<string, object> { { "r", page.ResolveUrl(url) } }));
            ctx.Response.Flush();
            ctx.Response.SuppressContent = true;   // Mono's page may still write the ThreadAbortException of End() as a callback error
            ctx.Response.End();
        }

        Dictionary<string, object> jsProperties;
        readonly ClientSideEvents clientSideEvents = new ClientSideEvents();
        string callbackError;

        public Dictionary<string, object> JSProperties { get { return jsProperties ?? (jsProperties = new Dictionary<string, object>()); } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ClientSideEvents ClientSideEvents { get { return clientSideEvents; } }

        public string ClientInstanceName { get { return (string)ViewState["cin"]; } set { ViewState["cin"] = value; } }
        public bool ClientVisible { get { return (bool?)ViewState["cv"] ?? true; } set { ViewState["cv"] = value; } }
        public bool IsCallback { get { return Page != null && Page.IsCallback && Page.Request.Form["__CALLBACKID"] == UniqueID; } }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptResource(typeof(ASPxWebControl), "dx.js");
            Page.ClientScript.GetPostBackEventReference(this, "");
        }

        protected override void AddAttributesToRender(HtmlTextWriter w)
        {
            base.AddAttributesToRender(w);
            if (!ClientVisible) w.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            w.AddAttribute("data-dx", GetType().Name);
            if (GlobalTheme != null) w.AddAttribute("data-theme", GlobalTheme);
        }

        protected override void Render(HtmlTextWriter w)
        {
            base.Render(w);
            var props = new Dictionary<string, object> { { "name", ClientInstanceName } };
            AddClientProperties(props);
            if (jsProperties != null) foreach (var p in jsProperties) props[p.Key] = p.Value;
            w.Write("<script>dx.init(" + Json(ClientID) + "," + Json(UniqueID) + "," + Json(GetType().Name) + "," + Json(props) + ",{");
            string sep = "";
            foreach (var ev in clientSideEvents.Handlers) { w.Write(sep + ev.Key + ":" + ev.Value); sep = ","; }
            w.Write("})</script>");
        }

        // Values the client object starts with, besides name and JSProperties.
        protected virtual void AddClientProperties(Dictionary<string, object> props) { }

        void ICallbackEventHandler.RaiseCallbackEvent(string argument)
        {
            try { OnCallback(argument ?? ""); }
            catch (Exception ex) when (!(ex is ThreadAbortException))
            {
                callbackError = (ex.InnerException ?? ex).Message;
                CallbackError?.Invoke(this, EventArgs.Empty);
            }
        }

        string ICallbackEventHandler.GetCallbackResult()
        {
            var result = new Dictionary<string, object>();
            if (callbackError != null) result["e"] = callbackError;
            else AddCallbackResult(result);
            result["p"] = JSProperties;
            return Json(result);
        }

        protected virtual void OnCallback(string argument) { }

        protected virtual void AddCallbackResult(Dictionary<string, object> result) { result["h"] = RenderToString(); }

        protected string RenderToString()
        {
            var sw = new StringWriter();
            RenderControl(new HtmlTextWriter(sw));
            return sw.ToString();
        }

        internal static string Json(object o)
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(o).Replace("</", "<\\/");
        }

        internal static object FromJson(string s)
        {
            return string.IsNullOrEmpty(s) ? null : new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(s);
        }

        internal static Control FindNear(Control c, string id)
        {
            for (Control nc = c.NamingContainer; nc != null; nc = nc.NamingContainer)
            {
                var found = nc.FindControl(id);
                if (found != null) return found;
            }
            return null;
        }

        // The rows of a DataSource (DataTable, DataView, IDataSource such as SqlDataSource, IEnumerable) or of the
        // data source control named by dataSourceID.
        internal static IEnumerable SelectData(Control owner, object dataSource, string dataSourceID)
        {
            if (dataSource == null && !string.IsNullOrEmpty(dataSourceID)) dataSource = FindNear(owner, dataSourceID);
            var ds = dataSource as IDataSource;
            if (ds != null)
            {
                IEnumerable rows = null;
                ds.GetView("").Select(DataSourceSelectArguments.Empty, data => rows = data);
                return rows ?? new object[0];
            }
            var table = dataSource as DataTable;
            if (table != null) return table.DefaultView;
            var list = dataSource as IListSource;
            if (list != null) return list.GetList();
            return dataSource as IEnumerable ?? new object[0];
        }

        internal static object Field(object row, string field)
        {
            if (row == null || string.IsNullOrEmpty(field)) return null;
            try
            {
                var v = DataBinder.GetPropertyValue(row, field);
                return v is DBNull ? null : v;
            }
            catch (HttpException) { return null; }
        }

        // Properties that code sets on items (which are not controls) on the first request, kept in ViewState.
        internal static object[] SaveItems<T>(IEnumerable<T> items, Func<T, object[]> get) { return items.SelectMany(get).ToArray(); }

        internal static void LoadItems<T>(IEnumerable<T> items, object saved, int width, Action<T, object[]> set)
        {
            var values = saved as object[] ?? new object[0];
            int i = 0;
            foreach (var item in items.ToList())
            {
                if ((i + 1) * width > values.Length) return;
                set(item, values.Skip(i++ * width).Take(width).ToArray());
            }
        }

        internal static string Str(object v) { return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) ?? ""; }
    }

    // <ClientSideEvents Name="js" .../>: any attribute is a client event handler (a function or a function name).
    public class ClientSideEvents : IAttributeAccessor
    {
        internal readonly Dictionary<string, string> Handlers = new Dictionary<string, string>();
        public string GetAttribute(string key) { string v; Handlers.TryGetValue(key, out v); return v; }
        public void SetAttribute(string key, string value) { Handlers[key] = value; }
        public string KeyDown { get { return GetAttribute("KeyDown"); } set { SetAttribute("KeyDown", value); } }
    }

    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
    }
}
