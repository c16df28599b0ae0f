// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// Event arguments of the grid (DevExpress.Web, DevExpress.Web.Data, DevExpress.Data) and placeholders of the
// namespaces the code imports without using a type from them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.Web
{
    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters; }
        public string Parameters { get; private set; }
    }

    public class ASPxGridViewEditorEventArgs : EventArgs
    {
        public ASPxGridViewEditorEventArgs(GridViewDataColumn column, ASPxEditBase editor, int visibleIndex, object value)
        {
            Column = column; Editor = editor; VisibleIndex = visibleIndex; Value = value;
        }
        public GridViewDataColumn Column { get; private set; }
        public ASPxEditBase Editor { get; private set; }
        public int VisibleIndex { get; private set; }
        public object Value { get; private set; }
    }

    public class ASPxGridViewColumnDisplayTextEventArgs : EventArgs
    {
        public ASPxGridViewColumnDisplayTextEventArgs(GridViewDataColumn column, int visibleIndex, object value, string displayText)
        {
            Column = column; VisibleIndex = visibleIndex; Value = value; DisplayText = displayText;
        }
        public GridViewDataColumn Column { get; private set; }
        public int VisibleIndex { get; private set; }
        public object Value { get; private set; }
        public string DisplayText { get; set; }
    }

    public class ASPxGridViewSummaryDisplayTextEventArgs : EventArgs
    {
        public ASPxGridViewSummaryDisplayTextEventArgs(ASPxSummaryItem item, object value, string text, bool isGroupSummary)
        {
            Item = item; Value = value; Text = text; IsGroupSummary = isGroupSummary;
        }
        public ASPxSummaryItem Item { get; private set; }
        public object Value { get; private set; }
        public string Text { get; set; }
        public bool IsGroupSummary { get; private set; }
        public bool IsTotalSummary { get { return !IsGroupSummary; } }
    }

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        public ASPxGridViewTableRowEventArgs(int visibleIndex, object keyValue) { VisibleIndex = visibleIndex; KeyValue = keyValue; }
        public int VisibleIndex { get; private set; }
        public object KeyValue { get; private set; }
    }

    public class ASPxGridViewTableDataCellEventArgs : ASPxGridViewTableRowEventArgs
    {
        public ASPxGridViewTableDataCellEventArgs(int visibleIndex, object keyValue, GridViewDataColumn column, object cellValue) : base(visibleIndex, keyValue)
        {
            DataColumn = column; CellValue = cellValue;
        }
        public GridViewDataColumn DataColumn { get; private set; }
        public object CellValue { get; private set; }
    }

    public class ASPxGridViewDetailRowEventArgs : EventArgs
    {
        public ASPxGridViewDetailRowEventArgs(int visibleIndex, bool expanded) { VisibleIndex = visibleIndex; Expanded = expanded; }
        public int VisibleIndex { get; private set; }
        public bool Expanded { get; private set; }
    }

    public class ASPxGridViewDetailRowButtonEventArgs : ASPxGridViewTableRowEventArgs
    {
        public ASPxGridViewDetailRowButtonEventArgs(int visibleIndex, object keyValue) : base(visibleIndex, keyValue) { }
        public GridViewDetailRowButtonState ButtonState { get; set; }
    }

    public class ASPxGridViewCustomButtonEventArgs : EventArgs { }

    public class ASPxGridToolbarItemClickEventArgs : EventArgs
    {
        public ASPxGridToolbarItemClickEventArgs(MenuItem item) { Item = item; }
        public MenuItem Item { get; private set; }
    }
}

namespace DevExpress.Web.Data
{
    public class ASPxGridViewToolbarItemClickEventArgs : ASPxGridToolbarItemClickEventArgs
    {
        public ASPxGridViewToolbarItemClickEventArgs(MenuItem item) : base(item) { }
    }

    public class ASPxDataInitNewRowEventArgs : EventArgs
    {
        public ASPxDataInitNewRowEventArgs(OrderedDictionary newValues) { NewValues = newValues; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataInsertingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ASPxDataInsertingEventArgs(OrderedDictionary newValues) { NewValues = newValues; }
        public OrderedDictionary NewValues { get; set; }
    }

    public class ASPxDataUpdatingEventArgs : ASPxDataInsertingEventArgs
    {
        public ASPxDataUpdatingEventArgs(OrderedDictionary keys, OrderedDictionary newValues, OrderedDictionary oldValues) : base(newValues)
        {
            Keys = keys; OldValues = oldValues;
        }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
    }

    public class ASPxDataDeletingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ASPxDataDeletingEventArgs(OrderedDictionary keys, OrderedDictionary values) { Keys = keys; Values = values; }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary Values { get; private set; }
    }

    public class ASPxDataBaseUpdatedEventArgs : EventArgs
    {
        public ASPxDataBaseUpdatedEventArgs(int affectedRecords, Exception exception) { AffectedRecords = affectedRecords; Exception = exception; }
        public int AffectedRecords { get; private set; }
        public Exception Exception { get; private set; }
    }

    public class ASPxDataInsertedEventArgs : ASPxDataBaseUpdatedEventArgs
    {
        public ASPxDataInsertedEventArgs(int affectedRecords, Exception exception) : base(affectedRecords, exception) { }
    }

    public class ASPxDataUpdatedEventArgs : ASPxDataBaseUpdatedEventArgs
    {
        public ASPxDataUpdatedEventArgs(int affectedRecords, Exception exception) : base(affectedRecords, exception) { }
    }

    public class ASPxDataDeletedEventArgs : ASPxDataBaseUpdatedEventArgs
    {
        public ASPxDataDeletedEventArgs(int affectedRecords, Exception exception) : base(affectedRecords, exception) { }
    }

    public class ASPxDataValidationEventArgs : EventArgs
    {
        public ASPxDataValidationEventArgs(bool isNewRow, OrderedDictionary newValues, OrderedDictionary oldValues, OrderedDictionary keys)
        {
            IsNewRow = isNewRow; NewValues = newValues; OldValues = oldValues; Keys = keys;
        }
        public bool IsNewRow { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public OrderedDictionary Keys { get; private set; }
        public Dictionary<GridViewColumn, string> Errors { get; } = new Dictionary<GridViewColumn, string>();
        public string RowError { get; set; }
    }

    public class ASPxDataInsertValues
    {
        public ASPxDataInsertValues(OrderedDictionary newValues) { NewValues = newValues; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataUpdateValues : ASPxDataInsertValues
    {
        public ASPxDataUpdateValues(OrderedDictionary keys, OrderedDictionary newValues, OrderedDictionary oldValues) : base(newValues)
        {
            Keys = keys; OldValues = oldValues;
        }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
    }

    public class ASPxDataDeleteValues
    {
        public ASPxDataDeleteValues(OrderedDictionary keys, OrderedDictionary values) { Keys = keys; Values = values; }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary Values { get; private set; }
    }

    public class ASPxDataBatchUpdateEventArgs : EventArgs
    {
        public List<ASPxDataInsertValues> InsertValues { get; } = new List<ASPxDataInsertValues>();
        public List<ASPxDataUpdateValues> UpdateValues { get; } = new List<ASPxDataUpdateValues>();
        public List<ASPxDataDeleteValues> DeleteValues { get; } = new List<ASPxDataDeleteValues>();
        public bool Handled { get; set; }
    }

    public class ASPxParseValueEventArgs : EventArgs
    {
        public ASPxParseValueEventArgs(string fieldName, object value) { FieldName = fieldName; Value = value; }
        public string FieldName { get; private set; }
        public object Value { get; set; }
    }

    public class ASPxStartRowEditingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ASPxStartRowEditingEventArgs(object editingKeyValue) { EditingKeyValue = editingKeyValue; }
        public object EditingKeyValue { get; private set; }
    }
}

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Custom, Average, None }

    public enum CustomSummaryProcess { Start, Calculate, Finalize }

    public class CustomSummaryEventArgs : EventArgs
    {
        internal object Row;

        internal CustomSummaryEventArgs(object item, bool isGroupSummary) { Item = item; IsGroupSummary = isGroupSummary; }
        public object Item { get; private set; }
        public bool IsGroupSummary { get; private set; }
        public bool IsTotalSummary { get { return !IsGroupSummary; } }
        public CustomSummaryProcess SummaryProcess { get; internal set; }
        public object TotalValue { get; set; }
        public object GetValue(string fieldName) { return DevExpress.Web.ASPxWebControl.Field(Row, fieldName); }
    }
}

namespace DevExpress.Export { public enum ExportType { DataAware, WYSIWYG } }
namespace DevExpress.Export.Xl { public enum XlCellFormatting { Default } }
namespace DevExpress.XtraPrinting { public enum TextExportMode { Value, Text } }
namespace DevExpress.XtraGrid.Export { public enum ExportFormat { Pdf, Xls, Xlsx } }
namespace DevExpress.Web.Internal { public enum RenderMode { Default } }
