/*
 * Data access over ODBC. Each call opens its own connection from conn_string, and command turns
 * {n} placeholders into positional '?' parameters. Failures are written to standard error and
 * reported as null or -1 instead of being thrown, so callers must check results.
 * ExecuteTransaction runs several statements on one connection as a unit, and the helpers below
 * build on excute_query and excute_query_update_del.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;

namespace DB
{
    public partial class fun
    {
        /// <summary>
        /// These static fields are shared by every request in the application domain, not by one
        /// instance.
        /// </summary>
        public static string app_ver = "1.0";
        public static string imei;
        public static bool block_done = false;
        public static bool update_done = false;

        /// <summary>
        /// Must be set before any call, because every method opens a new connection with it.
        /// </summary>
        public string conn_string;

        // the statement with each {n} of sql, quoted or not, sent as a parameter holding args[n]; numbers are written in as they are
        static OdbcCommand command(string sql, object[] args, OdbcConnection conn, OdbcTransaction tr = null)
        {
            // The command exists before its text so the replace callback can add parameters in
            // match order. ODBC '?' marks are positional, so "name='{0}' and id={1}" with ("x", 7)
            // becomes "name=? and id=7" with one parameter "x", and a repeated {1} adds two
            // parameters.
            OdbcCommand cmd = new OdbcCommand(null, conn, tr);
            // The pattern takes optional surrounding quotes with the placeholder so the '?' never
            // lands inside a string literal. With no args the text is sent unchanged.
            cmd.CommandText = args.Length == 0 ? sql : Regex.Replace(sql, @"'?\{(\d+)\}'?", m =>
            {
                // A placeholder number beyond args throws here; the calling method catches it and
                // returns its failure value.
                object v = args[int.Parse(m.Groups[1].Value)];
                if (v is int || v is long || v is double || v is decimal)
                    return Convert.ToString(v, CultureInfo.InvariantCulture);
                // A null argument is sent as "", and a System.Data.SqlTypes null is sent as
                // DBNull.
                cmd.Parameters.AddWithValue("", v is INullable && ((INullable)v).IsNull ? DBNull.Value : v ?? "");
                return "?";
            });
            return cmd;
        }

        // first value of the first row; null when there is no row or the statement fails, "" for a NULL value
        public string excute_query(string sql, params object[] args)
        {
            try
            {
                using (OdbcConnection conn = new OdbcConnection(conn_string))
                {
                    conn.Open();
                    object o = command(sql, args, conn).ExecuteScalar();
                    return o == null ? null : Convert.ToString(o);
                }
            }
            catch (Exception ex)
            {
                // The logged text is the SQL as passed in, before placeholders are replaced.
                Console.Error.WriteLine(ex.Message + " : " + sql);
                return null;
            }
        }

        /// <summary>
        /// Returns the affected row count, or -1 when opening the connection or running the
        /// statement fails.
        /// </summary>
        public int excute_query_update_del(string sql, params object[] args)
        {
            try
            {
                using (OdbcConnection conn = new OdbcConnection(conn_string))
                {
                    conn.Open();
                    return excute_query_update_del_b(sql, conn, args);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message + " : " + sql);
                return -1;
            }
        }

        /// <summary>
        /// Uses the caller's open connection without a transaction and leaves it open.
        /// </summary>
        public int excute_query_update_del_b(string sql, OdbcConnection conn, params object[] args)
        {
            try
            {
                return command(sql, args, conn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message + " : " + sql);
                return -1;
            }
        }

        public DataTable Get_Data(string sql, params object[] args)
        {
            try
            {
                DataTable dt = new DataTable();
                // The data adapter opens and closes the unopened connection itself. A failure
                // returns null, so callers must test for it before reading rows.
                new OdbcDataAdapter(command(sql, args, new OdbcConnection(conn_string))).Fill(dt);
                return dt;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message + " : " + sql);
                return null;
            }
        }

        public int ExecuteTransaction(string[] sqls, params object[] args)
        {
            try
            {
                using (OdbcConnection conn = new OdbcConnection(conn_string))
                {
                    conn.Open();
                    // Returns -1 here when the connection cannot be opened, before any statement
                    // runs.
                    return ExecuteTransaction(sqls, conn, args);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return -1;
            }
        }

        // all statements (each with the same args) or none; 1 when committed
        public int ExecuteTransaction(string[] sqls, OdbcConnection conn, params object[] args)
        {
            // Every statement gets the same args, and null or empty entries are skipped. The first
            // failure rolls back all statements before it; in create_table, for example, a failed
            // delete also undoes the create.
            OdbcTransaction tr = conn.BeginTransaction();
            try
            {
                foreach (string sql in sqls)
                    if (!string.IsNullOrEmpty(sql))
                        command(sql, args, conn, tr).ExecuteNonQuery();
                tr.Commit();
                return 1;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                tr.Rollback();
                return -1;
            }
        }

        public string get_sys_conf(string id)
        {
            // The id is written into the text rather than sent as a parameter; an unknown id gives
            // null.
            return excute_query("select value_ from sys_conf where id=" + id);
        }

        public void insert_log(string msg)
        {
            // Quotes are doubled for the literal, and a null message is stored as an empty name.
            excute_query_update_del("insert into logs(name) values('" + (msg ?? "").Replace("'", "''") + "')");
        }

        // runs each <q> statement of a schema file in order
        public void read_xml_file(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // Only element nodes run, so comments and whitespace are skipped. A failing statement
            // is logged by excute_query_update_del and the next one still runs.
            foreach (XmlNode q in doc.DocumentElement.ChildNodes)
                if (q.NodeType == XmlNodeType.Element)
                    excute_query_update_del(q.InnerText);
        }

        // the grid of the exporter as a PDF download
        public void export_pdf(System.Web.UI.Control owner, DevExpress.Web.ASPxGridViewExporter exporter, string title)
        {
            // The title is passed to WritePdfToResponse as the name of the downloaded file.
            exporter.WritePdfToResponse(title);
        }
    }
}
