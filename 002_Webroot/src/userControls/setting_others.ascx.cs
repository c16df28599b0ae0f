/*
 * Edits the application's general settings, stored as id and value_ rows in sys_conf. On first
 * load the thermal printer list is filled from the printers installed on the web server, then
 * fetch_date copies each known row into its control. The save button runs save_date, which writes
 * every control back to its row with one UPDATE each. Text values have their quotes doubled by
 * escape_sql, and checkboxes are stored as 1 or 0, the same form fetch_date reads back.
 */
#region Using Directives

using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web;

#endregion

public partial class userControls_setting_others : dortenor.ControlBase
{
    #region Global Declarations

  

    #endregion

    #region Page Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // Session refresh and the settings_edit permission check run on every request, postbacks
        // included, so the check also precedes saving.
        base.reset_sessions_info();

        base.VerifyPermission((int)GlobalValues.permissions_eum.settings_edit);


        if (!IsPostBack)
        {

            // Rebuilt only on first load; PrinterSettings.InstalledPrinters reports printers of
            // the machine running the site, not those of the browser's machine.
            thermal_printer_name.Items.Clear();

            foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                thermal_printer_name.Items.Add(printer);
            
                // Called after the list is filled so the saved printer name from row 9 lands in a
                // populated list.
                fetch_date();
        }


    }

    protected void Page_Init(object sender, EventArgs e)
    {


    }

	#endregion

    #region Function

    void fetch_date()
    {
        DB.fun db = define_db();

        // All sys_conf rows are read at once and dispatched by id; rows with ids not handled below
        // are ignored.
        DataTable dt = db.Get_Data("select * from sys_conf");

        // A null result or an empty table leaves every control at its default.
        if (dt != null)
        {

            if (dt.Rows.Count>0)
            {
                foreach (DataRow rd in dt.Rows)
                {

                    // The cast assumes the id column comes back as a 32-bit integer; any other
                    // numeric type would throw InvalidCastException.
                    if ((int)rd["id"] == 10)//print_type
                    {
                        // Radio-list settings take the stored text as the selected value.
                        printer_type.Value = rd["value_"].ToString();
                    }

                    else if ((int)rd["id"] == 11)//avg type
                    {
                        avg_type.Value = rd["value_"].ToString();
                    }

                    else if ((int)rd["id"] == 1)//cash type
                    {
                        cash_type_rl.Value = rd["value_"].ToString();
                    }

                    else if ((int)rd["id"] == 24)//bank type
                    {
                        bank_type_rl.Value = rd["value_"].ToString();
                    }

                    else if ((int)rd["id"] == 8)//remarks
                    {
                        // Text settings are copied as stored, with no conversion.
                        thermal_remarks.Text = rd["value_"].ToString();
                    }

                    else if ((int)rd["id"] == 9)//thermal printer name
                    {
                        thermal_printer_name.Text = rd["value_"].ToString();
                    }

                    else if ((int)rd["id"] == 12)//account_remarks
                    {
                        account_remarks.Text = rd["value_"].ToString();
                    }

                    else if ((int)rd["id"] == 7)// qty_nevgative
                    {
                        // Flag rows count as off only when value_ is exactly 0; 1, an empty string
                        // or any other text checks the box, and the flag rows below follow the
                        // same rule.
                        if (rd["value_"].ToString() == "0")
                            qty_nevgative.Checked = false;
                        else
                            qty_nevgative.Checked = true;
                    }

                    else if ((int)rd["id"] == 13)// cost_price
                    {
                        if (rd["value_"].ToString() == "0")
                            cost_price.Checked = false;
                        else
                            cost_price.Checked = true;
                    }

                    else if ((int)rd["id"] == 14)// doc_negative
                    {
                        if (rd["value_"].ToString() == "0")
                            doc_negative.Checked = false;
                        else
                            doc_negative.Checked = true;
                    }

                    else if ((int)rd["id"] == 15)// item_price_edit
                    {
                        if (rd["value_"].ToString() == "0")
                            item_price_edit.Checked = false;
                        else
                            item_price_edit.Checked = true;
                    }

                    else if ((int)rd["id"] == 16)// paid_amount
                    {
                        if (rd["value_"].ToString() == "0")
                            paid_amount.Checked = false;
                        else
                            paid_amount.Checked = true;
                    }

                     else if ((int)rd["id"] == 17)// bill_type
                    {
                        if (rd["value_"].ToString() == "0")
                            bill_type.Checked = false;
                        else
                            bill_type.Checked = true;
                    }

                    else if ((int)rd["id"] == 18)// qr_bill
                    {
                        if (rd["value_"].ToString() == "0")
                            qr_bill.Checked = false;
                        else
                            qr_bill.Checked = true;
                    }

                    else if ((int)rd["id"] == 19)// print_bill
                    {
                        if (rd["value_"].ToString() == "0")
                            print_bill.Checked = false;
                        else
                            print_bill.Checked = true;
                    }

                    else if ((int)rd["id"] == 21)// cost_center
                    {
                        if (rd["value_"].ToString() == "0")
                            cost_center.Checked = false;
                        else
                            cost_center.Checked = true;
                    }

                    else if ((int)rd["id"] == 25)// end_date
                    {
                        if (rd["value_"].ToString() == "0")
                            end_date.Checked = false;
                        else
                            end_date.Checked = true;
                    }



                }//end for
            }//end if row >0

        }//end if not null


    }


    /// <summary>
    /// Convert.ToString turns null into an empty string, and each single quote is doubled so the
    /// value can sit inside a quoted SQL literal, e.g. a'b becomes a''b.
    /// </summary>
    string escape_sql(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }


    /// <summary>
    /// Writes each setting to its sys_conf row with a separate UPDATE, in the order 10, 11, 1, 24,
    /// 8, 9, 12, then the flags; an UPDATE only changes existing rows, so an id missing from
    /// sys_conf is not created.
    /// </summary>
    void save_date()
    {
         DB.fun db =define_db();



        // One string is reused for every statement, each built and sent before the next is
        // assigned.
        string str = "";

        // Radio-list and text values go through escape_sql because they are free text placed
        // between quotes.
        str = "update sys_conf set value_='"+ escape_sql(printer_type.Value)  + "' where id=10";
        db.excute_query_update_del(str);


         str = "update sys_conf set value_='" + escape_sql(avg_type.Value) + "' where id=11";
        db.excute_query_update_del(str);


        str = "update sys_conf set value_='" + escape_sql(cash_type_rl.Value) + "' where id=1";
        db.excute_query_update_del(str);

        str = "update sys_conf set value_='" + escape_sql(bank_type_rl.Value) + "' where id=24";
        db.excute_query_update_del(str);

        str = "update sys_conf set value_='" + escape_sql(thermal_remarks.Text) + "' where id=8";
        db.excute_query_update_del(str);


        str = "update sys_conf set value_='" + escape_sql(thermal_printer_name.Text) + "' where id=9";
        db.excute_query_update_del(str);


        str = "update sys_conf set value_='" + escape_sql(account_remarks.Text) + "' where id=12";
        db.excute_query_update_del(str);


        // Flags are written as 1 or 0, which fetch_date reads back, and need no escaping since
        // only those two values are possible.
        str = "update sys_conf set value_='" + (qty_nevgative.Checked?1:0) + "' where id=7";
        db.excute_query_update_del(str);


        str = "update sys_conf set value_='" + (cost_price.Checked ? 1 : 0) + "' where id=13";
        db.excute_query_update_del(str);


        str = "update sys_conf set value_='" + (doc_negative.Checked ? 1 : 0) + "' where id=14";
        db.excute_query_update_del(str);


        str = "update sys_conf set value_='" + (item_price_edit.Checked ? 1 : 0) + "' where id=15";
        db.excute_query_update_del(str);


        str = "update sys_conf set value_='" + (paid_amount.Checked ? 1 : 0) + "' where id=16";
        db.excute_query_update_del(str);



        str = "update sys_conf set value_='" + (bill_type.Checked ? 1 : 0) + "' where id=17";
        db.excute_query_update_del(str);

        str = "update sys_conf set value_='" + (qr_bill.Checked ? 1 : 0) + "' where id=18";
        db.excute_query_update_del(str);

        str = "update sys_conf set value_='" + (print_bill.Checked ? 1 : 0) + "' where id=19";
        db.excute_query_update_del(str);

        str = "update sys_conf set value_='" + (cost_center.Checked ? 1 : 0) + "' where id=21";
        db.excute_query_update_del(str);

        str = "update sys_conf set value_='" + (end_date.Checked ? 1 : 0) + "' where id=25";
        db.excute_query_update_del(str);

    }

    #endregion

    #region GridView

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {

        // When the grid opens an editor, focus goes to the name field.
        if (e.Column.FieldName == "name")
            e.Editor.Focus();



    }
    /// <summary>
    /// New grid rows start with is_active set to 1.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        //  benhandel men hena 
        e.NewValues["is_active"] = 1;


    }

 #endregion


    #region Button

    /*  Save  */
    protected void ASPxFormLayout1_E2_Click(object sender, EventArgs e)
    {
        // The controls are not reloaded after saving, so they keep showing the values just posted.
        save_date();
    }


    #endregion
}
