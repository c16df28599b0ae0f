// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// Grid columns, summaries, format conditions, toolbars, settings and template containers (markup: see GridView.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
        // By Name, FieldName or Caption, at any depth (columns inside bands too).
        public GridViewColumn this[string name]
        {
            get { return All(this).FirstOrDefault(c => c.Name == name || (c as GridViewDataColumn)?.FieldName == name || c.Caption == name); }
        }

        internal static IEnumerable<GridViewColumn> All(IEnumerable<GridViewColumn> columns)
        {
            foreach (var c in columns)
            {
                yield return c;
                foreach (var inner in All(c.Columns)) yield return inner;
            }
        }
    }

    public abstract class GridViewColumn
    {
        readonly GridViewColumnCollection columns = new GridViewColumnCollection();

        public string Caption { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns { get { return columns; } }

        internal virtual string HeaderText { get { return Caption ?? Name ?? ""; } }
    }

    public class GridViewBandColumn : GridViewColumn { }

    public class GridViewCommandColumn : GridViewColumn
    {
        public bool ShowNewButtonInHeader { get; set; }
        public bool ShowEditButton { get; set; }
        public bool ShowDeleteButton { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
        public bool ReadOnly { get; set; }
        public int GroupIndex { get; set; } = -1;

        [TemplateContainer(typeof(GridViewDataItemTemplateContainer)), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate DataItemTemplate { get; set; }

        internal override string HeaderText { get { return Caption ?? FieldName ?? ""; } }

        internal virtual ASPxEditBase CreateEditor(ASPxGridView grid) { return new ASPxTextBox(); }

        internal virtual string Format(object value, ASPxGridView grid) { return ASPxWebControl.Str(value); }
    }

    public class GridViewDataTextColumn : GridViewDataColumn
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TextEditProperties PropertiesTextEdit { get; } = new TextEditProperties();
    }

    // <PropertiesTextEdit><ValidationSettings><RequiredField IsRequired="true" ErrorText=".." /></ValidationSettings></PropertiesTextEdit>:
    // an empty value comes to RowValidating already in e.Errors
    public class TextEditProperties
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ValidationSettings ValidationSettings { get; } = new ValidationSettings();
    }

    public class ValidationSettings
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RequiredFieldValidationPattern RequiredField { get; } = new RequiredFieldValidationPattern();
    }

    public class RequiredFieldValidationPattern
    {
        public bool IsRequired { get; set; }
        public string ErrorText { get; set; }
    }

    public class DateEditProperties
    {
        public string DisplayFormatString { get; set; }
    }

    public class GridViewDataDateColumn : GridViewDataColumn
    {
        readonly DateEditProperties properties = new DateEditProperties();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public DateEditProperties PropertiesDateEdit { get { return properties; } }

        internal override ASPxEditBase CreateEditor(ASPxGridView grid) { return new ASPxDateEdit(); }

        internal override string Format(object value, ASPxGridView grid)
        {
            // Without a DisplayFormatString this stub writes yyyy-MM-dd, whereas DevExpress falls
            // back to the current culture's short date pattern.
            return value is DateTime ? ((DateTime)value).ToString(properties.DisplayFormatString ?? "yyyy-MM-dd") : base.Format(value, grid);
        }
    }

    public class GridViewDataSpinEditColumn : GridViewDataColumn
    {
        internal override ASPxEditBase CreateEditor(ASPxGridView grid) { return new ASPxSpinEdit(); }
    }

    public class GridViewDataCheckColumn : GridViewDataColumn
    {
        internal override ASPxEditBase CreateEditor(ASPxGridView grid) { return new ASPxCheckBox(); }

        /// <summary>
        /// Browse cells get a check mark or an empty string as plain text, whereas DevExpress shows
        /// a check box in each cell, checked or unchecked.
        /// </summary>
        internal override string Format(object value, ASPxGridView grid) { return IsChecked(value) ? "✔" : ""; }

        internal static bool IsChecked(object value) { return value is bool ? (bool)value : ASPxWebControl.Str(value) == "1" || ASPxWebControl.Str(value) == "True"; }
    }

    public class ComboBoxProperties
    {
        readonly ListEditItemCollection items = new ListEditItemCollection();

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }

        [System.ComponentModel.TypeConverter(typeof(TypeNameConverter))]
        public Type ValueType { get; set; } = typeof(string);

        public DropDownStyle DropDownStyle { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items { get { return items; } }
    }

    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        readonly ComboBoxProperties properties = new ComboBoxProperties();
        ListEditItemCollection bound;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ComboBoxProperties PropertiesComboBox { get { return properties; } }

        internal override ASPxEditBase CreateEditor(ASPxGridView grid)
        {
            var combo = new ASPxComboBox { ValueType = properties.ValueType, DropDownStyle = properties.DropDownStyle };
            foreach (var item in Items(grid)) combo.Items.Add(item.Text, item.Value);
            return combo;
        }

        internal ListEditItemCollection Items(ASPxGridView grid)
        {
            if (bound != null) return bound;
            bound = new ListEditItemCollection();
            foreach (var item in properties.Items) bound.Add(item);
            if (properties.DataSource != null || !string.IsNullOrEmpty(properties.DataSourceID))
                foreach (var row in ASPxWebControl.SelectData(grid, properties.DataSource, properties.DataSourceID))
                    bound.Add(ASPxWebControl.Str(ASPxWebControl.Field(row, properties.TextField ?? properties.ValueField)),
                        ASPxWebControl.Field(row, properties.ValueField ?? properties.TextField));
            return bound;
        }

        internal override string Format(object value, ASPxGridView grid)
        {
            var item = Items(grid).FindByValue(value);
            return item != null ? item.Text : base.Format(value, grid);
        }
    }

    public class ASPxSummaryItem
    {
        public ASPxSummaryItem() { }
        public ASPxSummaryItem(string fieldName, DevExpress.Data.SummaryItemType summaryType) { FieldName = fieldName; SummaryType = summaryType; }

        public string FieldName { get; set; }
        public DevExpress.Data.SummaryItemType SummaryType { get; set; }
        public string DisplayFormat { get; set; }
        public string ShowInColumn { get; set; }
        public string Tag { get; set; }
    }

    public class ASPxSummaryItemCollection : Collection<ASPxSummaryItem> { }

    /// <summary>
    /// Only Custom is defined here, whereas DevExpress's enum also offers preset highlight formats.
    /// </summary>
    public enum GridConditionHighlightFormat { Custom }
    public enum GridConditionIconSetFormat { GYR3Arrows }

    public abstract class GridFormatConditionBase
    {
        public string FieldName { get; set; }
    }

    public class GridViewFormatConditionHighlight : GridFormatConditionBase
    {
        readonly Style rowStyle = new Style();

        public string Expression { get; set; }
        public bool ApplyToRow { get; set; }
        public GridConditionHighlightFormat Format { get; set; }

        // The style of the row, or of the FieldName cell when ApplyToRow is false.
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Style RowStyle { get { return rowStyle; } }
    }

    public class GridViewFormatConditionIconSet : GridFormatConditionBase
    {
        public GridConditionIconSetFormat Format { get; set; }
    }

    public class GridFormatConditionCollection : Collection<GridFormatConditionBase> { }

    public class GridViewToolbarItem : MenuItem
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate Template { get; set; }
    }

    public class GridViewToolbar
    {
        readonly MenuItemCollection items = new MenuItemCollection();
        public string Name { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuItemCollection Items { get { return items; } }
    }

    public class GridViewToolbarCollection : Collection<GridViewToolbar>
    {
        public GridViewToolbar FindByName(string name) { return this.FirstOrDefault(t => t.Name == name); }
    }

    public class GridViewTemplates
    {
        [TemplateContainer(typeof(GridViewDetailRowTemplateContainer)), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate DetailRow { get; set; }
    }

    public class GridViewDataItemTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        internal GridViewDataItemTemplateContainer(ASPxGridView grid, int visibleIndex, object dataItem)
        {
            Grid = grid; VisibleIndex = visibleIndex; DataItem = dataItem;
        }
        public ASPxGridView Grid { get; private set; }
        public int VisibleIndex { get; private set; }
        public object DataItem { get; private set; }
        public object KeyValue { get { return Grid.KeyValue(DataItem); } }
        int IDataItemContainer.DataItemIndex { get { return VisibleIndex; } }
        int IDataItemContainer.DisplayIndex { get { return VisibleIndex; } }
    }

    public class GridViewDetailRowTemplateContainer : GridViewDataItemTemplateContainer
    {
        internal GridViewDetailRowTemplateContainer(ASPxGridView grid, int visibleIndex, object dataItem) : base(grid, visibleIndex, dataItem) { }
    }

    public enum GridViewEditingMode { EditForm, Batch }
    public enum GridViewPagerMode { ShowPager, ShowAllRecords }
    public enum GridViewDetailRowButtonState { Default, Hidden }

    public class GridViewEditingSettings { public GridViewEditingMode Mode { get; set; } }

    public class GridViewPagerSettings
    {
        public int PageSize { get; set; } = 10;
        public GridViewPagerMode Mode { get; set; }
    }

    public class GridViewBehaviorSettings
    {
        public bool AllowFocusedRow { get; set; }
    }

    public class GridViewDetailSettings { public bool ShowDetailRow { get; set; } }

    public class GridViewSettings { public bool ShowFooter { get; set; } }

    public class GridViewDataSecuritySettings
    {
        public bool AllowInsert { get; set; } = true;
        public bool AllowEdit { get; set; } = true;
        public bool AllowDelete { get; set; } = true;
    }
}
