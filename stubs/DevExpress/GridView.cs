// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// ASPxGridView renders a plain table of its rows. Markup:
//   <dx:ASPxGridView ID="g" runat="server" ClientInstanceName="grid" DataSourceID="ds" KeyFieldName="id;no_"
//       OnCustomCallback=".." OnRowInserting=".." ...all events below... >
//     <Columns>
//       <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
//       <dx:GridViewBandColumn Name="title" Caption=".."><Columns> ...columns... </Columns></dx:GridViewBandColumn>
//       <dx:GridViewDataTextColumn FieldName="name" Caption=".." ReadOnly="false" Visible="true" GroupIndex="-1">
//         <DataItemTemplate><dx:ASPxHyperLink ID="hyperLink" runat="server" OnInit=".." /></DataItemTemplate>
//       </dx:GridViewDataTextColumn>
//       <dx:GridViewDataDateColumn FieldName=".."><PropertiesDateEdit DisplayFormatString="dd/MM/yyyy" /></dx:GridViewDataDateColumn>
//       <dx:GridViewDataSpinEditColumn FieldName=".." />   <dx:GridViewDataCheckColumn FieldName=".." />
//       <dx:GridViewDataComboBoxColumn FieldName="item_id">
//         <PropertiesComboBox DataSourceID="ds2" TextField="name" ValueField="id" ValueType="System.Int32" /></dx:GridViewDataComboBoxColumn>
//     </Columns>
//     <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
//       <dx:GridViewToolbarItem Name="New" Text=".." />
//       <dx:GridViewToolbarItem Name="dates"><Template><dx:ASPxDateEdit ID="f_date_" runat="server" OnLoad=".." /></Template></dx:GridViewToolbarItem>
//     </Items></dx:GridViewToolbar></Toolbars>
//     <TotalSummary><dx:ASPxSummaryItem FieldName="amount" SummaryType="Sum" DisplayFormat="{0}" Tag="C2_Sum" ShowInColumn=".." /></TotalSummary>
//     <GroupSummary> ...ASPxSummaryItem... </GroupSummary>
//     <FormatConditions><dx:GridViewFormatConditionHighlight FieldName="f5" Expression="[f5] = 1" ApplyToRow="true" /></FormatConditions>
//     <Templates><DetailRow> controls (e.g. a detail grid) </DetailRow></Templates>
//     <SettingsDetail ShowDetailRow="true" />  <SettingsEditing Mode="Batch" />  <SettingsPager PageSize="10" Mode="ShowPager" />
//     <SettingsBehavior AllowFocusedRow="true" />  <Settings ShowFooter="true" />
//     <SettingsDataSecurity AllowInsert="true" AllowEdit="true" AllowDelete="true" />
//     <ClientSideEvents EndCallback=".." RowDblClick=".." FocusedRowChanged=".." ToolbarItemClick=".." />
//   </dx:ASPxGridView>
// Data comes from DataSource / DataSourceID (re-selected when needed, e.g. SqlDataSource over ODBC); inserts,
// updates and deletes that the Row*ing handlers do not cancel go to the data source control's commands.
//
// State: the grid posts a hidden field named UniqueID holding JSON
//   {"f": focused visible index, "p": page index, "e": key of the row being edited, "n": true while adding a row,
//    "x": [keys of expanded detail rows], "g": true when groups are collapsed, "b": pending batch (see BATCH),
//    "c": [Visible, Caption of each column], "q": [the values of the data source's plain parameters the rows were selected with]}
// The grid's own callbacks and postbacks select with the "q" values, so they find the rows the user saw (DevExpress keeps them in
// its callback state) when code set those parameters in another control's callback.
// Commands, as __CALLBACKPARAM of a callback to UniqueID or as __EVENTARGUMENT of a postback to it:
//   CUSTOMCALLBACK|<p>  CustomCallback with e.Parameters = p
//   ADDNEWROW           InitNewRow, the new row's editors are shown
//   STARTEDIT|<key>     StartRowEditing, editors for the row (key: the KeyFieldName values joined with "|")
//   UPDATEEDIT          the editors' values (form fields <UniqueID>$E<n>, n = the column's position among the
//                       grid's data columns, bands included depth-first; posted with the form) go through
//                       RowValidating, then RowInserting/RowUpdating, the data source, RowInserted/RowUpdated
//   CANCELEDIT          DELETEROW|<key>: RowDeleting, the data source, RowDeleted
//   BATCH|<json>        {"insert": [{field: value}], "update": [{"key": key, "values": {field: value}}],
//                        "delete": [key]}: RowValidating for each inserted or updated row, then BatchUpdate; unless
//                        it sets Handled, each row goes through the single-row path. Validation errors answer
//                        {v: messages, p: JSProperties} and keep the client's edits. Server UpdateEdit() in batch
//                        mode applies the "b" of the posted state.
//   PAGE|<index>    TOOLBAR|<item name>: ToolbarItemClick
//   EXPAND|<key>  COLLAPSE|<key>: detail row, DetailRowExpandedChanged    EXPANDALL  COLLAPSEALL: group rows
//   anything else (the client's Refresh() sends REFRESH) only renders the grid anew
// A callback answers {h: the grid's new HTML} (its script carries JSProperties, copied onto the client object
// before EndCallback). Client: PerformCallback(p), AddNewRow(), StartEditRow(i), UpdateEdit(), CancelEdit(),
// DeleteRow(i), GetFocusedRowIndex(), SetFocusedRowIndex(i), GetRowKey(i), GotoPage(i), Refresh(); a toolbar
// click runs a callback unless the client ToolbarItemClick sets e.usePostBack = true (needed when the server
// handler writes a file or calls Response.Redirect) or e.processOnServer = false.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.Web.Data;

namespace DevExpress.Web
{
    public class ASPxGridView : ASPxWebControl, IPostBackDataHandler, IPostBackEventHandler, INamingContainer
    {
        readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        readonly ASPxSummaryItemCollection totalSummary = new ASPxSummaryItemCollection(), groupSummary = new ASPxSummaryItemCollection();
        readonly GridFormatConditionCollection formatConditions = new GridFormatConditionCollection();
        readonly GridViewToolbarCollection toolbars = new GridViewToolbarCollection();
        readonly GridViewTemplates templates = new GridViewTemplates();
        readonly GridViewDetailRows detailRows;

        int? focused;
        int pageIndex;
        string editKey, postedSession, batch, batchErrors;
        string[] selectedWith;
        bool isNew, groupsCollapsed, loaded, creating;
        List<string> expanded = new List<string>();
        List<object> rows;
        DataTable table;
        Dictionary<GridViewDataColumn, ASPxEditBase> editors;
        OrderedDictionary editBase;
        Dictionary<GridViewColumn, string> errors;
        readonly Dictionary<string, Control> containers = new Dictionary<string, Control>();

        public ASPxGridView() { detailRows = new GridViewDetailRows(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewColumnCollection Columns { get { return columns; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public ASPxSummaryItemCollection TotalSummary { get { return totalSummary; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public ASPxSummaryItemCollection GroupSummary { get { return groupSummary; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridFormatConditionCollection FormatConditions { get { return formatConditions; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewToolbarCollection Toolbars { get { return toolbars; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewTemplates Templates { get { return templates; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewSettings Settings { get; } = new GridViewSettings();
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewEditingSettings SettingsEditing { get; } = new GridViewEditingSettings();
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewPagerSettings SettingsPager { get; } = new GridViewPagerSettings();
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewBehaviorSettings SettingsBehavior { get; } = new GridViewBehaviorSettings();
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewDetailSettings SettingsDetail { get; } = new GridViewDetailSettings();
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewDataSecuritySettings SettingsDataSecurity { get; } = new GridViewDataSecuritySettings();

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string KeyFieldName { get; set; }
        public GridViewDetailRows DetailRows { get { return detailRows; } }

        public event EventHandler<ASPxGridViewCustomCallbackEventArgs> CustomCallback;
        public event EventHandler<ASPxGridViewEditorEventArgs> CellEditorInitialize;
        public event EventHandler<ASPxDataInitNewRowEventArgs> InitNewRow;
        public event EventHandler<ASPxDataInsertingEventArgs> RowInserting;
        public event EventHandler<ASPxDataInsertedEventArgs> RowInserted;
        public event EventHandler<ASPxDataUpdatingEventArgs> RowUpdating;
        public event EventHandler<ASPxDataUpdatedEventArgs> RowUpdated;
        public event EventHandler<ASPxDataDeletingEventArgs> RowDeleting;
        public event EventHandler<ASPxDataDeletedEventArgs> RowDeleted;
        public event EventHandler<ASPxDataValidationEventArgs> RowValidating;
        public event EventHandler<ASPxDataBatchUpdateEventArgs> BatchUpdate;
        public event EventHandler<ASPxGridViewColumnDisplayTextEventArgs> CustomColumnDisplayText;
        public event EventHandler<ASPxGridViewSummaryDisplayTextEventArgs> SummaryDisplayText;
        public event EventHandler<CustomSummaryEventArgs> CustomSummaryCalculate;
        public event EventHandler<ASPxGridViewToolbarItemClickEventArgs> ToolbarItemClick;
        public event EventHandler<ASPxGridViewTableRowEventArgs> HtmlRowCreated;
        public event EventHandler<ASPxGridViewDetailRowButtonEventArgs> DetailRowGetButtonVisibility;
        public event EventHandler<ASPxGridViewDetailRowEventArgs> DetailRowExpandedChanged;
        public event EventHandler<ASPxParseValueEventArgs> ParseValue;
        public event EventHandler<ASPxStartRowEditingEventArgs> StartRowEditing;
        /// <summary>
        /// CustomButtonInitialize is never raised in this stub. DevExpress raises it for each
        /// custom command button it renders.
        /// </summary>
        public event EventHandler<ASPxGridViewCustomButtonEventArgs> CustomButtonInitialize;
        /// <summary>
        /// FocusedRowChanged is never raised in this stub. DevExpress can raise it on the server
        /// when the focused row changes and the grid is set to process that on the server.
        /// </summary>
        public event EventHandler FocusedRowChanged;
        public event EventHandler BeforePerformDataSelect;

        // ---- data
        internal List<object> DataRows
        {
            get
            {
                if (rows != null) return rows;
                BeforePerformDataSelect?.Invoke(this, EventArgs.Empty);
                OnDataBinding(EventArgs.Empty);
                var data = SelectData(this, DataSource, DataSourceID);
                selectedWith = SelectParameters?.Cast<Parameter>().Select(p => p.GetType() == typeof(Parameter) ? p.DefaultValue : null).ToArray();
                table = (data as DataView)?.Table;
                if (columns.Count == 0 && table != null)
                    foreach (DataColumn c in table.Columns) columns.Add(new GridViewDataTextColumn { FieldName = c.ColumnName });
                IEnumerable<object> sorted = data.Cast<object>().ToList();
                var grouped = GroupColumns;
                if (grouped.Count > 0)
                {
                    var ordered = sorted.OrderBy(r => Field(r, grouped[0].FieldName));
                    foreach (var c in grouped.Skip(1)) ordered = ordered.ThenBy(r => Field(r, c.FieldName));
                    sorted = ordered;
                }
                return rows = sorted.ToList();
            }
        }

        public override void DataBind()
        {
            rows = null;
            Reset();
            var unused = DataRows;
        }

        void Reset()
        {
            if (!creating) ChildControlsCreated = false;
        }

        ParameterCollection SelectParameters
        {
            get { return DataSource == null && !string.IsNullOrEmpty(DataSourceID) ? (FindNear(this, DataSourceID) as SqlDataSource)?.SelectParameters : null; }
        }

        string[] KeyFields { get { return (KeyFieldName ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries); } }

        internal object KeyValue(object row)
        {
            var keys = KeyFields;
            return keys.Length == 1 ? Field(row, keys[0]) : keys.Length == 0 ? null : string.Join("|", keys.Select(k => Str(Field(row, k))));
        }

        internal string KeyString(object row) { return Str(KeyValue(row)); }

        object RowByKey(string key) { return DataRows.FirstOrDefault(r => KeyString(r) == key); }

        OrderedDictionary Keys(object row)
        {
            var d = new OrderedDictionary();
            foreach (var k in KeyFields) d[k] = Field(row, k);
            return d;
        }

        OrderedDictionary ColumnValues(object row)
        {
            var d = new OrderedDictionary();
            if (row != null) foreach (var c in DataColumns) d[c.FieldName] = Field(row, c.FieldName);
            return d;
        }

        IEnumerable<GridViewDataColumn> DataColumns
        {
            get { return GridViewColumnCollection.All(columns).OfType<GridViewDataColumn>().Where(c => !string.IsNullOrEmpty(c.FieldName)); }
        }

        List<GridViewDataColumn> GroupColumns { get { return DataColumns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList(); } }

        internal static IEnumerable<GridViewColumn> Leaves(IEnumerable<GridViewColumn> list)
        {
            foreach (var c in list.Where(c => c.Visible))
                if (c.Columns.Count == 0) yield return c;
                else foreach (var leaf in Leaves(c.Columns)) yield return leaf;
        }

        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            if (visibleIndex < 0 || visibleIndex >= DataRows.Count) return null;
            var values = fieldNames.Select(f => Field(DataRows[visibleIndex], f)).ToArray();
            return values.Length == 1 ? values[0] : values;
        }

        public int FindVisibleIndexByKeyValue(object keyValue) { return DataRows.FindIndex(r => KeyString(r) == Str(keyValue)); }
        public int VisibleRowCount { get { return DataRows.Count; } }
        public int FocusedRowIndex { get { return focused ?? (SettingsBehavior.AllowFocusedRow ? 0 : -1); } set { focused = value; } }
        public int PageIndex { get { return Math.Max(0, Math.Min(pageIndex, PageCount - 1)); } set { pageIndex = value; Reset(); } }
        public int PageCount
        {
            get { return SettingsPager.Mode == GridViewPagerMode.ShowAllRecords ? 1 : Math.Max(1, (DataRows.Count + SettingsPager.PageSize - 1) / SettingsPager.PageSize); }
        }
        internal bool Batch { get { return SettingsEditing.Mode == GridViewEditingMode.Batch; } }
        public bool IsEditing { get { return isNew || editKey != null; } }

        internal IEnumerable<int> PageRows
        {
            get
            {
                int size = SettingsPager.Mode == GridViewPagerMode.ShowAllRecords ? int.MaxValue : SettingsPager.PageSize;
                int start = (int)Math.Min((long)PageIndex * size, DataRows.Count);
                return Enumerable.Range(start, (int)Math.Min(size, DataRows.Count - start));
            }
        }

        /// <summary>
        /// Both bodies are empty, so any change made between the two calls takes effect at once.
        /// DevExpress instead holds back updating the grid until EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void ClearSort() { foreach (var c in DataColumns) c.GroupIndex = -1; rows = null; Reset(); }
        public int GroupBy(GridViewColumn column)
        {
            ((GridViewDataColumn)column).GroupIndex = GroupColumns.Count;
            rows = null;
            Reset();
            return GroupColumns.Count;
        }
        public void ExpandAll() { groupsCollapsed = false; }
        public void CollapseAll() { groupsCollapsed = true; }

        public object GetTotalSummaryValue(ASPxSummaryItem item) { return Summary(item, DataRows, false); }

        // ---- detail rows
        public object GetMasterRowKeyValue() { return GetDetailRowKeyValue(this); }

        public static object GetDetailRowKeyValue(Control control)
        {
            for (var c = control; c != null; c = c.Parent)
                if (c is GridViewDetailRowTemplateContainer) return ((GridViewDetailRowTemplateContainer)c).KeyValue;
            return null;
        }

        public Control FindDetailRowTemplateControl(int visibleIndex, string id)
        {
            EnsureChildControls();
            Control container;
            return containers.TryGetValue("D" + visibleIndex, out container) ? container.FindControl(id) : null;
        }

        internal void SetExpanded(string key, bool expand)
        {
            if (expanded.Contains(key) == expand) return;
            if (expand) expanded.Add(key); else expanded.Remove(key);
            Reset();
        }

        internal void CollapseDetails() { expanded.Clear(); Reset(); }

        // ---- editing
        public void CancelEdit()
        {
            rows = null;   // the rows are selected anew, with what the handler that ended the edit wrote
            isNew = false;
            editKey = null;
            editors = null;
            editBase = null;
            errors = null;
            Reset();
        }

        public void UpdateEdit()
        {
            if (Batch) { if (!string.IsNullOrEmpty(batch)) ApplyBatch(batch); }
            else CommitEdit();
        }

        OrderedDictionary InitValues()
        {
            var values = new OrderedDictionary();
            InitNewRow?.Invoke(this, new ASPxDataInitNewRowEventArgs(values));
            return values;
        }

        object Coerce(GridViewDataColumn column, object value)
        {
            var type = table != null && table.Columns.Contains(column.FieldName) ? table.Columns[column.FieldName].DataType : null;
            if (value != null && type != null)
            {
                if (value is bool && type != typeof(bool)) value = (bool)value ? 1 : 0;
                try { value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture); }
                catch (Exception) { }
            }
            // The args are created empty and the result is thrown away, so a handler can neither
            // see the value nor replace it. DevExpress passes the field name and value and uses
            // whatever Value the handler sets.
            ParseValue?.Invoke(this, new ASPxParseValueEventArgs());
            return value;
        }

        bool Validate(OrderedDictionary newValues, OrderedDictionary oldValues, bool newRow)
        {
            var args = new ASPxDataValidationEventArgs(newRow, newValues, oldValues);
            foreach (var c in DataColumns.OfType<GridViewDataTextColumn>())
                if (c.PropertiesTextEdit.ValidationSettings.RequiredField.IsRequired && Str(newValues[c.FieldName]) == "")
                    args.Errors[c] = c.PropertiesTextEdit.ValidationSettings.RequiredField.ErrorText;
            RowValidating?.Invoke(this, args);
            errors = args.Errors;
            return errors.Count == 0;
        }

        DataSourceView View()
        {
            var ds = DataSource as IDataSource ?? FindNear(this, DataSourceID) as IDataSource;
            if (ds == null) throw new NotSupportedException("The grid has no data source control to change.");
            rows = null;
            Reset();
            return ds.GetView("");
        }

        bool Insert(OrderedDictionary values)
        {
            var args = new ASPxDataInsertingEventArgs(values);
            RowInserting?.Invoke(this, args);
            if (args.Cancel) return false;
            // The Inserted, Updated and Deleted event args are built empty in this stub.
            // DevExpress fills them with the affected record count, any exception and the row's
            // values.
            View().Insert(args.NewValues, (n, ex) => { RowInserted?.Invoke(this, new ASPxDataInsertedEventArgs()); return false; });
            return true;
        }

        bool Update(OrderedDictionary keys, OrderedDictionary values, OrderedDictionary oldValues)
        {
            var args = new ASPxDataUpdatingEventArgs(keys, values, oldValues);
            OnRowUpdating(args);
            if (args.Cancel) return false;
            View().Update(keys, args.NewValues, oldValues, (n, ex) => { RowUpdated?.Invoke(this, new ASPxDataUpdatedEventArgs()); return false; });
            return true;
        }

        protected virtual void OnRowUpdating(ASPxDataUpdatingEventArgs e) { RowUpdating?.Invoke(this, e); }

        void Delete(OrderedDictionary keys, OrderedDictionary values)
        {
            var args = new ASPxDataDeletingEventArgs(keys, values);
            RowDeleting?.Invoke(this, args);
            if (!args.Cancel) View().Delete(keys, values, (n, ex) => { RowDeleted?.Invoke(this, new ASPxDataDeletedEventArgs()); return false; });
            else { rows = null; Reset(); }   // a handler that deleted the row itself: show the rows as they are now
        }

        void CommitEdit()
        {
            EnsureChildControls();
            if (editors == null) return;
            object row = isNew ? null : RowByKey(editKey);
            var keys = row == null ? new OrderedDictionary() : Keys(row);
            var oldValues = ColumnValues(row);
            var values = new OrderedDictionary();
            foreach (DictionaryEntry e in editBase) values[e.Key] = e.Value;
            foreach (var p in editors) values[p.Key.FieldName] = Coerce(p.Key, p.Value.Value);
            errors = null;
            if (!Validate(values, oldValues, isNew)) return;
            if (isNew ? Insert(values) : Update(keys, values, oldValues)) CancelEdit();
        }

        void ApplyBatch(string json)
        {
            var unused = DataRows;
            var d = FromJson(json) as Dictionary<string, object> ?? new Dictionary<string, object>();
            var args = new ASPxDataBatchUpdateEventArgs();
            var messages = new List<string>();
            Func<string, object[]> list = name => d.ContainsKey(name) ? d[name] as object[] ?? new object[0] : new object[0];
            Func<OrderedDictionary, Dictionary<string, object>, OrderedDictionary> apply = (values, posted) =>
            {
                foreach (var p in posted)
                {
                    var column = DataColumns.FirstOrDefault(c => c.FieldName == p.Key);
                    if (column != null) values[p.Key] = Coerce(column, column.CreateEditor(this).Parse(p.Value is bool ? ((bool)p.Value ? "1" : "0") : Str(p.Value)));
                }
                return values;
            };
            foreach (Dictionary<string, object> posted in list("insert"))
            {
                var values = InitValues();
                foreach (var c in DataColumns) if (!values.Contains(c.FieldName)) values[c.FieldName] = null;
                args.InsertValues.Add(new ASPxDataInsertValues(apply(values, posted)));
            }
            foreach (Dictionary<string, object> posted in list("update"))
            {
                var row = RowByKey(Str(posted["key"]));
                if (row == null) continue;
                var oldValues = ColumnValues(row);
                var values = new OrderedDictionary();
                foreach (DictionaryEntry e in oldValues) values[e.Key] = e.Value;
                args.UpdateValues.Add(new ASPxDataUpdateValues(Keys(row), apply(values, (Dictionary<string, object>)posted["values"]), oldValues));
            }
            foreach (var key in list("delete"))
            {
                var row = RowByKey(Str(key));
                if (row != null) args.DeleteValues.Add(new ASPxDataDeleteValues(Keys(row), ColumnValues(row)));
            }
            foreach (var v in args.InsertValues)
                if (!Validate(v.NewValues, new OrderedDictionary(), true)) messages.AddRange(errors.Values);
            foreach (var v in args.UpdateValues)
                if (!Validate(v.NewValues, v.OldValues, false)) messages.AddRange(errors.Values);
            errors = null;
            if (messages.Count > 0) { batchErrors = string.Join("\n", messages); return; }
            BatchUpdate?.Invoke(this, args);
            if (!args.Handled)
            {
                foreach (var v in args.DeleteValues) Delete(v.Keys, v.Values);
                foreach (var v in args.InsertValues) Insert(v.NewValues);
                foreach (var v in args.UpdateValues) Update(v.Keys, v.NewValues, v.OldValues);
            }
            batch = null;
            rows = null;
            Reset();
        }

        // ---- summaries
        object Summary(ASPxSummaryItem item, IList<object> list, bool group)
        {
            var values = list.Select(r => Field(r, item.FieldName)).Where(v => v != null).ToList();
            // Only Sum and Custom are computed here. Count, Min, Max, Average and any other type
            // return null, while DevExpress calculates each of them.
            switch (item.SummaryType)
            {
                case SummaryItemType.Sum: return values.Sum(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
                case SummaryItemType.Custom:
                    var args = new CustomSummaryEventArgs(group);
                    CustomSummaryCalculate?.Invoke(this, args);
                    args.SummaryProcess = CustomSummaryProcess.Calculate;
                    foreach (var r in list) { args.Row = r; CustomSummaryCalculate?.Invoke(this, args); }
                    args.Row = null;
                    args.SummaryProcess = CustomSummaryProcess.Finalize;
                    CustomSummaryCalculate?.Invoke(this, args);
                    return args.TotalValue;
            }
            return null;
        }

        string SummaryText(ASPxSummaryItem item, IList<object> list, bool group)
        {
            var value = Summary(item, list, group);
            string format = item.DisplayFormat ?? (item.SummaryType == SummaryItemType.Custom ? "{0}" : item.SummaryType + "={0}");
            var args = new ASPxGridViewSummaryDisplayTextEventArgs(value, string.Format(format, value), group);
            SummaryDisplayText?.Invoke(this, args);
            return args.Text;
        }

        internal string DisplayText(GridViewDataColumn column, object row, int visibleIndex)
        {
            var value = Field(row, column.FieldName);
            var args = new ASPxGridViewColumnDisplayTextEventArgs(column, value, column.Format(value, this));
            CustomColumnDisplayText?.Invoke(this, args);
            return args.DisplayText;
        }

        internal List<string> TotalTexts(GridViewColumn column)
        {
            var data = column as GridViewDataColumn;
            return totalSummary.Where(i => (i.ShowInColumn ?? i.FieldName) == (data?.FieldName ?? column.Name) || (i.ShowInColumn != null && i.ShowInColumn == column.Name))
                .Select(i => SummaryText(i, DataRows, false)).ToList();
        }

        // ---- state, commands
        bool IPostBackDataHandler.LoadPostData(string key, NameValueCollection form)
        {
            var state = FromJson(form[key]) as Dictionary<string, object>;
            if (state == null) return false;
            Func<string, object> get = name => state.ContainsKey(name) ? state[name] : null;
            focused = get("f") as int?;
            pageIndex = get("p") as int? ?? 0;
            editKey = get("e") as string;
            isNew = get("n") as bool? ?? false;
            groupsCollapsed = get("g") as bool? ?? false;
            expanded = ((object[])get("x") ?? new object[0]).Select(Str).ToList();
            var b = get("b");
            batch = b == null ? null : Json(b);
            postedSession = EditSession;
            LoadItems(GridViewColumnCollection.All(columns), get("c"), 2, (c, v) => { c.Visible = (bool)v[0]; c.Caption = (string)v[1]; });
            var q = get("q") as object[];
            var parameters = SelectParameters;
            if (q != null && parameters != null && (IsCallback || form["__EVENTTARGET"] == UniqueID))
                for (int i = 0; i < q.Length && i < parameters.Count; i++) if (q[i] != null) parameters[i].DefaultValue = (string)q[i];
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        string EditSession { get { return isNew ? "\n" : editKey; } }

        void IPostBackEventHandler.RaisePostBackEvent(string argument) { Process(argument); }

        protected override void OnCallback(string argument) { Process(argument); }

        void Process(string argument)
        {
            EnsureChildControls();
            int bar = argument.IndexOf('|');
            string command = bar < 0 ? argument : argument.Substring(0, bar), p = bar < 0 ? "" : argument.Substring(bar + 1);
            switch (command)
            {
                case "CUSTOMCALLBACK": CustomCallback?.Invoke(this, new ASPxGridViewCustomCallbackEventArgs(p)); break;
                case "ADDNEWROW": CancelEdit(); isNew = true; break;
                case "STARTEDIT":
                    // The args carry no key and their Cancel is never read, so a handler cannot
                    // stop the edit. DevExpress passes EditingKeyValue and keeps the row out of
                    // edit mode when Cancel is set.
                    StartRowEditing?.Invoke(this, new ASPxStartRowEditingEventArgs());
                    CancelEdit();
                    editKey = p;
                    break;
                case "UPDATEEDIT": UpdateEdit(); break;
                case "CANCELEDIT": CancelEdit(); break;
                case "DELETEROW":
                    var row = RowByKey(p);
                    if (row != null) Delete(Keys(row), ColumnValues(row));
                    break;
                case "BATCH": ApplyBatch(p); break;
                case "PAGE": PageIndex = int.Parse(p); break;
                case "TOOLBAR":
                    var item = toolbars.Select(t => t.Items.FindByName(p)).FirstOrDefault(i => i != null);
                    if (item != null) ToolbarItemClick?.Invoke(this, new ASPxGridViewToolbarItemClickEventArgs(item));
                    break;
                case "EXPAND":
                case "COLLAPSE":
                    SetExpanded(p, command == "EXPAND");
                    DetailRowExpandedChanged?.Invoke(this, new ASPxGridViewDetailRowEventArgs(FindVisibleIndexByKeyValue(p)));
                    break;
                case "EXPANDALL": ExpandAll(); break;
                case "COLLAPSEALL": CollapseAll(); break;
            }
        }

        protected override void AddCallbackResult(Dictionary<string, object> result)
        {
            if (batchErrors == null) base.AddCallbackResult(result);
            else result["v"] = batchErrors;
        }

        // ---- child controls: toolbar templates, data item templates and detail rows of the page, editors
        protected override void OnLoad(EventArgs e)
        {
            loaded = true;
            base.OnLoad(e);
        }

        protected override void EnsureChildControls()
        {
            if (loaded) base.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            creating = true;
            // the toolbar templates are made once, so their editors keep what was posted when the grid binds again
            foreach (var k in containers.Keys.Where(k => !k.StartsWith("TB")).ToList()) containers.Remove(k);
            foreach (var c in Controls.Cast<Control>().Except(containers.Values).ToList()) Controls.Remove(c);
            int n = 0;
            if (containers.Count == 0) foreach (var item in toolbars.SelectMany(t => AllItems(t.Items)).OfType<GridViewToolbarItem>().Where(i => i.Template != null))
                AddContainer("TB" + n++, new Control(), item.Template);
            var dataColumns = DataColumns.ToList();
            foreach (int vi in PageRows)
            {
                var row = DataRows[vi];
                // Here the event fires while child controls are built, only for data rows of the
                // current page, and its args carry just the key. DevExpress raises it for each
                // rendered table row (data, group, edit and others) with its visible index, row
                // type and the TableRow itself.
                HtmlRowCreated?.Invoke(this, new ASPxGridViewTableRowEventArgs(KeyValue(row)));
                foreach (var c in dataColumns.Where(c => c.DataItemTemplate != null))
                    AddContainer("T" + vi + "_" + dataColumns.IndexOf(c), new GridViewDataItemTemplateContainer(this, vi, row), c.DataItemTemplate);
                if (templates.DetailRow != null && expanded.Contains(KeyString(row)))
                    AddContainer("D" + vi, new GridViewDetailRowTemplateContainer(this, vi, row), templates.DetailRow);
            }
            // Editors exist only for inline editing, so CellEditorInitialize never fires in batch
            // mode. DevExpress also raises it for the editors it creates for batch editing.
            if (IsEditing && !Batch) CreateEditors(dataColumns);
            creating = false;
        }

        static IEnumerable<MenuItem> AllItems(MenuItemCollection items)
        {
            foreach (var item in items)
            {
                yield return item;
                foreach (var inner in AllItems(item.Items)) yield return inner;
            }
        }

        void AddContainer(string id, Control container, ITemplate template)
        {
            container.ID = id;
            template.InstantiateIn(container);
            Controls.Add(container);
            containers[id] = container;
            container.DataBind();
        }

        void CreateEditors(List<GridViewDataColumn> dataColumns)
        {
            object row = isNew ? null : RowByKey(editKey);
            if (row == null && !isNew) { editKey = null; return; }
            bool fresh = editors == null;
            if (fresh)
            {
                editors = new Dictionary<GridViewDataColumn, ASPxEditBase>();
                editBase = isNew ? InitValues() : ColumnValues(row);
                foreach (var c in Leaves(columns).OfType<GridViewDataColumn>().Where(c => !c.ReadOnly && !string.IsNullOrEmpty(c.FieldName)))
                {
                    var editor = c.CreateEditor(this);
                    editor.ID = "E" + dataColumns.IndexOf(c);
                    editor.Value = editBase[c.FieldName];
                    editors[c] = editor;
                }
            }
            foreach (var editor in editors.Values) Controls.Add(editor);
            if (!fresh) return;
            var form = Page.Request.Form;
            foreach (var p in editors)
            {
                if (postedSession == EditSession && form[p.Value.UniqueID] != null) p.Value.LoadPosted(form[p.Value.UniqueID], form);
                CellEditorInitialize?.Invoke(this, new ASPxGridViewEditorEventArgs(p.Key, p.Value));
            }
        }

        // ---- settings that code changes on the first request are kept in ViewState (the columns in the grid state)
        protected override object SaveViewState()
        {
            ViewState["items"] = SaveItems(toolbars.SelectMany(t => AllItems(t.Items)), i => new object[] { i.Visible, i.ClientVisible, i.Text });
            ViewState["sec"] = new object[] { SettingsDataSecurity.AllowInsert, SettingsDataSecurity.AllowEdit, SettingsDataSecurity.AllowDelete };
            return base.SaveViewState();
        }

        protected override void LoadViewState(object state)
        {
            base.LoadViewState(state);
            LoadItems(toolbars.SelectMany(t => AllItems(t.Items)), ViewState["items"], 3, (i, v) => { i.Visible = (bool)v[0]; i.ClientVisible = (bool)v[1]; i.Text = (string)v[2]; });
            LoadItems(new[] { SettingsDataSecurity }, ViewState["sec"], 3, (s, v) => { s.AllowInsert = (bool)v[0]; s.AllowEdit = (bool)v[1]; s.AllowDelete = (bool)v[2]; });
        }

        // ---- rendering
        protected override void AddClientProperties(Dictionary<string, object> props)
        {
            props["batch"] = Batch;
        }

        internal string StateJson()
        {
            return Json(new Dictionary<string, object> {
                { "f", FocusedRowIndex }, { "p", PageIndex }, { "e", editKey }, { "n", isNew }, { "x", expanded }, { "g", groupsCollapsed }, { "b", null },
                { "c", SaveItems(GridViewColumnCollection.All(columns), c => new object[] { c.Visible, c.Caption }) }, { "q", selectedWith } });
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            EnsureChildControls();
            RenderInput(w, UniqueID, StateJson());
            RenderToolbars(w);
            var leaves = Leaves(columns).ToList();
            bool detail = SettingsDetail.ShowDetailRow && templates.DetailRow != null;
            int span = leaves.Count + (detail ? 1 : 0);
            w.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            w.AddStyleAttribute("border-collapse", "collapse");
            w.RenderBeginTag(HtmlTextWriterTag.Table);
            RenderHeader(w, detail);
            if (errors != null && errors.Count > 0)
                w.Write("<tr><td colspan=\"" + span + "\" style=\"color:red\">" + System.Web.HttpUtility.HtmlEncode(string.Join(" | ", errors.Values)) + "</td></tr>");
            if (isNew && !Batch) RenderRow(w, -1, null, leaves, detail);
            if (Batch) RenderRow(w, -2, null, leaves, detail, null, InitValues());
            var highlights = Highlights();
            var grouped = GroupColumns;
            object[] last = null;
            foreach (int vi in PageRows)
            {
                var row = DataRows[vi];
                var groupValues = grouped.Select(c => Field(row, c.FieldName)).ToArray();
                for (int level = 0; level < grouped.Count; level++)
                {
                    if (last != null && groupValues.Take(level + 1).Select(Str).SequenceEqual(last.Take(level + 1).Select(Str))) continue;
                    var members = DataRows.Where(r => grouped.Take(level + 1).All(c => Str(Field(r, c.FieldName)) == Str(Field(row, c.FieldName)))).ToList();
                    string text = grouped[level].HeaderText + ": " + grouped[level].Format(groupValues[level], this) + " (" + members.Count + ")";
                    foreach (var item in groupSummary) text += " " + SummaryText(item, members, true);
                    w.Write("<tr data-group=\"1\"><td colspan=\"" + span + "\" style=\"padding-inline-start:" + (level + 1) + "em;font-weight:bold\">"
                        + (groupsCollapsed ? "+ " : "− ") + System.Web.HttpUtility.HtmlEncode(text) + "</td></tr>");
                }
                last = groupValues;
                if (groupsCollapsed && grouped.Count > 0) continue;
                RenderRow(w, vi, row, leaves, detail, highlights);
                Control container;
                if (containers.TryGetValue("D" + vi, out container))
                {
                    w.Write("<tr><td colspan=\"" + span + "\">");
                    container.RenderControl(w);
                    w.Write("</td></tr>");
                }
            }
            if (totalSummary.Count > 0 || Settings.ShowFooter)
            {
                w.Write("<tr data-footer=\"1\">" + (detail ? "<td></td>" : ""));
                foreach (var c in leaves) w.Write("<td>" + System.Web.HttpUtility.HtmlEncode(string.Join(" ", TotalTexts(c))) + "</td>");
                w.Write("</tr>");
            }
            w.RenderEndTag();
            if (Batch) w.Write("<div>" + CommandLink("update", "حفظ التغييرات") + CommandLink("cancel", "إلغاء التغييرات") + "</div>");   // the status bar
            if (PageCount > 1)
            {
                w.Write("<div>");
                for (int i = 0; i < PageCount; i++)
                    w.Write(i == PageIndex ? "<b>" + (i + 1) + "</b> " : "<a href=\"#\" data-page=\"" + i + "\">" + (i + 1) + "</a> ");
                w.Write("</div>");
            }
        }

        internal static void RenderInput(HtmlTextWriter w, string name, string value)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            w.AddAttribute(HtmlTextWriterAttribute.Name, name);
            w.AddAttribute(HtmlTextWriterAttribute.Value, value);
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }

        void RenderToolbars(HtmlTextWriter w)
        {
            int n = 0;
            foreach (var toolbar in toolbars)
            {
                w.Write("<div data-toolbar=\"1\">");
                foreach (var item in AllItems(toolbar.Items))
                {
                    var t = item as GridViewToolbarItem;
                    if (t != null && t.Template != null) { if (item.Visible) containers["TB" + n].RenderControl(w); n++; continue; }
                    if (!item.Visible) continue;
                    w.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                    w.AddAttribute("data-item", item.Name ?? "");
                    if (!item.ClientVisible) w.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                    w.RenderBeginTag(HtmlTextWriterTag.Button);
                    w.WriteEncodedText(item.Text ?? item.Name ?? "");
                    w.RenderEndTag();
                }
                w.Write("</div>");
            }
        }

        void RenderHeader(HtmlTextWriter w, bool detail)
        {
            int depth = Depth(columns);
            for (int level = 0; level < depth; level++)
            {
                w.RenderBeginTag(HtmlTextWriterTag.Tr);
                if (level == 0 && detail) w.Write("<th rowspan=\"" + depth + "\"></th>");
                RenderHeaderLevel(w, columns, 0, level, depth);
                w.RenderEndTag();
            }
        }

        static int Depth(IEnumerable<GridViewColumn> list)
        {
            return list.Where(c => c.Visible).Select(c => 1 + (c.Columns.Count > 0 ? Depth(c.Columns) : 0)).DefaultIfEmpty(1).Max();
        }

        void RenderHeaderLevel(HtmlTextWriter w, IEnumerable<GridViewColumn> list, int current, int level, int depth)
        {
            foreach (var c in list.Where(c => c.Visible))
            {
                if (current < level) { RenderHeaderLevel(w, c.Columns, current + 1, level, depth); continue; }
                int span = Leaves(new[] { c }).Count();
                if (span == 0) continue;
                w.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString());
                if (c.Columns.Count == 0) w.AddAttribute(HtmlTextWriterAttribute.Rowspan, (depth - level).ToString());
                w.RenderBeginTag(HtmlTextWriterTag.Th);
                var command = c as GridViewCommandColumn;
                if (command != null && command.ShowNewButtonInHeader && SettingsDataSecurity.AllowInsert) w.Write(CommandLink("new", "جديد"));
                else w.WriteEncodedText(c.HeaderText);
                w.RenderEndTag();
            }
        }

        static string CommandLink(string command, string text) { return "<a href=\"#\" data-cmd=\"" + command + "\">" + text + "</a> "; }

        // visibleIndex -1: the new row being added; -2: the hidden template of rows added in batch mode.
        void RenderRow(HtmlTextWriter w, int vi, object row, List<GridViewColumn> leaves, bool detail,
            Dictionary<GridFormatConditionBase, HashSet<object>> highlights = null, OrderedDictionary defaults = null)
        {
            string key = row == null ? null : KeyString(row);
            bool editing = vi == -1 || (!isNew && editKey != null && editKey == key);
            w.AddAttribute("data-i", vi.ToString());
            if (key != null) w.AddAttribute("data-k", key);
            if (vi == -2) w.AddAttribute("hidden", "hidden");
            if (vi >= 0 && vi == FocusedRowIndex && SettingsBehavior.AllowFocusedRow) w.AddStyleAttribute("background", "#dde6f5");
            foreach (var f in formatConditions.OfType<GridViewFormatConditionHighlight>().Where(f => f.ApplyToRow && highlights != null && highlights[f].Contains(row)))
                f.RowStyle.AddAttributesToRender(w);
            w.RenderBeginTag(HtmlTextWriterTag.Tr);
            if (detail)
            {
                var args = new ASPxGridViewDetailRowButtonEventArgs(row == null ? null : KeyValue(row));
                if (row != null) DetailRowGetButtonVisibility?.Invoke(this, args);
                w.Write("<td>" + (row == null || args.ButtonState == GridViewDetailRowButtonState.Hidden ? ""
                    : expanded.Contains(key) ? CommandLink("collapse", "−") : CommandLink("expand", "+")) + "</td>");
            }
            foreach (var c in leaves)
            {
                var data = c as GridViewDataColumn;
                if (data == null) { w.Write("<td>" + CommandCell((GridViewCommandColumn)c, editing, vi == -2) + "</td>"); continue; }
                object value = defaults != null ? defaults[data.FieldName] : Field(row, data.FieldName);
                foreach (var f in formatConditions.OfType<GridViewFormatConditionHighlight>().Where(f => !f.ApplyToRow && f.FieldName == data.FieldName && highlights != null && highlights[f].Contains(row)))
                    f.RowStyle.AddAttributesToRender(w);
                w.RenderBeginTag(HtmlTextWriterTag.Td);
                ASPxEditBase editor;
                Control container;
                if (editing && editors != null && editors.TryGetValue(data, out editor)) editor.RenderControl(w);
                else if (Batch && SettingsDataSecurity.AllowEdit && !data.ReadOnly) RenderBatchInput(w, data, value);
                else if (containers.TryGetValue("T" + vi + "_" + DataColumns.ToList().IndexOf(data), out container)) container.RenderControl(w);
                else if (row != null)
                {
                    foreach (var f in formatConditions.OfType<GridViewFormatConditionIconSet>().Where(f => f.FieldName == data.FieldName)) w.Write(Icon(f, value));
                    w.WriteEncodedText(DisplayText(data, row, vi) ?? "");
                }
                w.RenderEndTag();
            }
            w.RenderEndTag();
            if (editing && !leaves.Any(c => c is GridViewCommandColumn))   // the edit form's own Update / Cancel
                w.Write("<tr><td colspan=\"" + (leaves.Count + (detail ? 1 : 0)) + "\">" + CommandCell(null, true, false) + "</td></tr>");
        }

        string CommandCell(GridViewCommandColumn c, bool editing, bool template)
        {
            if (editing) return CommandLink("update", "حفظ") + CommandLink("cancel", "إلغاء");
            return (c.ShowEditButton && SettingsDataSecurity.AllowEdit && !template && !Batch ? CommandLink("edit", "تعديل") : "")
                + (c.ShowDeleteButton && SettingsDataSecurity.AllowDelete ? CommandLink("delete", "حذف") : "");
        }

        internal void RenderBatchInput(HtmlTextWriter w, GridViewDataColumn c, object value)
        {
            w.AddAttribute("data-f", c.FieldName);
            var combo = c as GridViewDataComboBoxColumn;
            if (combo != null)
            {
                w.RenderBeginTag(HtmlTextWriterTag.Select);
                w.Write("<option></option>");
                foreach (var item in combo.Items(this))
                    w.Write("<option value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(Str(item.Value)) + "\"" + (Str(item.Value) == Str(value) && value != null ? " selected" : "")
                        + ">" + System.Web.HttpUtility.HtmlEncode(item.Text) + "</option>");
                w.RenderEndTag();
                return;
            }
            string type = c is GridViewDataCheckColumn ? "checkbox" : c is GridViewDataDateColumn ? "date" : c is GridViewDataSpinEditColumn ? "number" : "text";
            if (type == "checkbox" && GridViewDataCheckColumn.IsChecked(value)) w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            if (type == "number") w.AddAttribute("step", "any");
            w.AddAttribute(HtmlTextWriterAttribute.Type, type);
            w.AddAttribute(HtmlTextWriterAttribute.Value, type == "date" ? new ASPxDateEdit().Format(value) : Str(value));
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }

        // Rows matched by each highlight condition (its Expression in DataColumn expression syntax).
        Dictionary<GridFormatConditionBase, HashSet<object>> Highlights()
        {
            var result = new Dictionary<GridFormatConditionBase, HashSet<object>>();
            foreach (var f in formatConditions.OfType<GridViewFormatConditionHighlight>())
            {
                // Matching goes through DataTable.Select rather than the DevExpress criteria
                // language, so only rows that come from a DataView can be highlighted. With any
                // other data source every set stays empty and no row is styled.
                var matched = table == null ? new HashSet<DataRow>() : new HashSet<DataRow>(table.Select(f.Expression ?? ""));
                result[f] = new HashSet<object>(DataRows.Where(r => r is DataRowView && matched.Contains(((DataRowView)r).Row)));
            }
            return result;
        }

        string Icon(GridViewFormatConditionIconSet f, object value)
        {
            var numbers = DataRows.Select(r => Field(r, f.FieldName)).Where(v => v != null).Select(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)).ToList();
            if (value == null || numbers.Count == 0) return "";
            // The icon set's own format is not read. Each value is placed in a third of the
            // column's range over all rows: with values 10 to 40, the range is 30, so 30 or more
            // gets the green up arrow, 20 or less the red down arrow, and anything between the
            // orange one. DevExpress picks the icons from the condition's format setting.
            decimal min = numbers.Min(), range = numbers.Max() - min, v = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            return v >= min + range * 2 / 3 ? "<span style=\"color:green\">▲</span> " : v <= min + range / 3 ? "<span style=\"color:red\">▼</span> " : "<span style=\"color:orange\">►</span> ";
        }
    }

    // The same data, state and commands as ASPxGridView, each record shown as a column. Markup:
    //   <dx:ASPxVerticalGrid ID="vg" runat="server" DataSourceID="ds" KeyFieldName="id" OnRecordUpdating=".."
    //       OnBeforePerformDataSelect=".."><Rows><dx:VerticalGridDataRow FieldName=".." Caption=".." /></Rows>
    //       <SettingsEditing Mode="Batch" /></dx:ASPxVerticalGrid>
    public class ASPxVerticalGrid : ASPxGridView
    {
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewColumnCollection Rows { get { return Columns; } }

        public event EventHandler<ASPxDataUpdatingEventArgs> RecordUpdating;

        protected override void OnRowUpdating(ASPxDataUpdatingEventArgs e) { RecordUpdating?.Invoke(this, e); }

        protected override void RenderContents(HtmlTextWriter w)
        {
            EnsureChildControls();
            RenderInput(w, UniqueID, StateJson());
            w.Write("<table border=\"1\" style=\"border-collapse:collapse\">");
            foreach (var c in Leaves(Columns).OfType<GridViewDataColumn>())
            {
                w.Write("<tr><th>" + System.Web.HttpUtility.HtmlEncode(c.HeaderText) + "</th>");
                foreach (int vi in PageRows)
                {
                    var row = DataRows[vi];
                    w.Write("<td data-i=\"" + vi + "\" data-k=\"" + System.Web.HttpUtility.HtmlAttributeEncode(KeyString(row)) + "\">");
                    if (Batch && SettingsDataSecurity.AllowEdit && !c.ReadOnly) RenderBatchInput(w, c, Field(row, c.FieldName));
                    else w.WriteEncodedText(DisplayText(c, row, vi) ?? "");
                    w.Write("</td>");
                }
                w.Write("</tr>");
            }
            w.Write("</table>");
        }
    }

    public class VerticalGridDataRow : GridViewDataColumn { }

    public class GridViewDetailRows
    {
        readonly ASPxGridView grid;
        internal GridViewDetailRows(ASPxGridView grid) { this.grid = grid; }
        public void ExpandRowByKey(object keyValue) { grid.SetExpanded(ASPxWebControl.Str(keyValue), true); }
        public void CollapseAllRows() { grid.CollapseDetails(); }
    }
}
