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
        public ASPxGridViewEditorEventArgs(GridViewDataColumn column, ASPxEditBase editor) { Column = column; Editor = editor; }
        public GridViewDataColumn Column { get; private set; }
        public ASPxEditBase Editor { get; private set; }
    }

    public class ASPxGridViewColumnDisplayTextEventArgs : EventArgs
    {
        public ASPxGridViewColumnDisplayTextEventArgs(GridViewDataColumn column, object value, string displayText)
        {
            Column = column; Value = value; DisplayText = displayText;
        }
        public GridViewDataColumn Column { get; private set; }
        public object Value { get; private set; }
        public string DisplayText { get; set; }
    }

    public class ASPxGridViewSummaryDisplayTextEventArgs : EventArgs
    {
        public ASPxGridViewSummaryDisplayTextEventArgs(object value, string text, bool isGroupSummary)
        {
            Value = value; Text = text; IsGroupSummary = isGroupSummary;
        }
        public object Value { get; private set; }
        public string Text { get; set; }
        public bool IsGroupSummary { get; private set; }
        public bool IsTotalSummary { get { return !IsGroupSummary; } }
    }

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        public ASPxGridViewTableRowEventArgs(object keyValue) { KeyValue = keyValue; }
        public object KeyValue { get; private set; }
    }

    /// <summary>
    /// Empty in this stub, unlike DevExpress, whose arguments carry the cell, its data column, the
    /// row's visible index and key value, and a GetValue for any field of the row.
    /// </summary>
    public class ASPxGridViewTableDataCellEventArgs : EventArgs { }

    public class ASPxGridViewDetailRowEventArgs : EventArgs
    {
        public ASPxGridViewDetailRowEventArgs(int visibleIndex) { VisibleIndex = visibleIndex; }
        public int VisibleIndex { get; private set; }
    }

    public class ASPxGridViewDetailRowButtonEventArgs : ASPxGridViewTableRowEventArgs
    {
        public ASPxGridViewDetailRowButtonEventArgs(object keyValue) : base(keyValue) { }
        public GridViewDetailRowButtonState ButtonState { get; set; }
    }

    /// <summary>
    /// Empty in this stub, unlike DevExpress, whose arguments name the clicked custom button
    /// (ButtonID) and its row (VisibleIndex).
    /// </summary>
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

    public class ASPxDataInsertedEventArgs : EventArgs { }

    public class ASPxDataUpdatedEventArgs : EventArgs { }

    public class ASPxDataDeletedEventArgs : EventArgs { }

    public class ASPxDataValidationEventArgs : EventArgs
    {
        public ASPxDataValidationEventArgs(bool isNewRow, OrderedDictionary newValues, OrderedDictionary oldValues)
        {
            IsNewRow = isNewRow; NewValues = newValues; OldValues = oldValues;
        }
        public bool IsNewRow { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public Dictionary<GridViewColumn, string> Errors { get; } = new Dictionary<GridViewColumn, string>();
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
        internal OrderedDictionary OldValues { get; private set; }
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

    public class ASPxParseValueEventArgs : EventArgs { }

    public class ASPxStartRowEditingEventArgs : EventArgs { }
}

namespace DevExpress.Data
{
    /// <summary>
    /// Only Sum and Custom exist in this stub; the DevExpress enum also has Min, Max, Count,
    /// Average and None.
    /// </summary>
    public enum SummaryItemType { Sum, Custom }

    public enum CustomSummaryProcess { Start, Calculate, Finalize }

    public class CustomSummaryEventArgs : EventArgs
    {
        internal object Row;

        internal CustomSummaryEventArgs(bool isGroupSummary) { IsGroupSummary = isGroupSummary; }
        public bool IsGroupSummary { get; private set; }
        public CustomSummaryProcess SummaryProcess { get; internal set; }
        public object TotalValue { get; set; }
        public object GetValue(string fieldName) { return DevExpress.Web.ASPxWebControl.Field(Row, fieldName); }
    }
}

namespace DevExpress.Export { public enum ExportType { } }
namespace DevExpress.Export.Xl { public enum XlCellFormatting { } }
namespace DevExpress.XtraPrinting { public enum TextExportMode { } }
namespace DevExpress.XtraGrid.Export { public enum ExportFormat { } }
namespace DevExpress.Web.Internal { public enum RenderMode { } }
