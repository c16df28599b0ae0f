using DevExpress.Web;
using System;

using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace ASP
{
    public class global_asax : System.Web.HttpApplication
    {
        void Application_Start(object sender, EventArgs e)
        {
            // Код, выполняемый при запуске приложения

            // Подписываемся на событие CallbackError ASPxWebControl.
            // Это событие срабатывает, если обработчики обратных вызовов 
            // вызывают исключения, не отловленные программистом. 
            // См. https://go.microsoft.com/fwlink/?LinkId=404379 
            ASPxWebControl.CallbackError += new EventHandler(Application_Error);
        }

        void Application_End(object sender, EventArgs e)
        {
            //  Код, выполняемый при выключении приложения
        }

        void Application_Error(object sender, EventArgs e)
        {
            // Код, выполняемый при возникновении неперехваченной ошибки

        }

        void Session_Start(object sender, EventArgs e)
        {
            // Код, выполняемый при запуске нового сеанса
            Session["session_id"] = Session.SessionID;
            // Session.Timeout is in minutes, so 24*60 = 1440 keeps an idle session alive for one
            // day.
            Session.Timeout = 24*60;
        }

        void Session_End(object sender, EventArgs e)
        {
            // Примечание: событие Session_End возникает, только если для параметра sessionstate режима 
            // в файле Web.config задано значение InProc. Если для режима сеансов задано значение StateServer 
            // или SQLServer, событие не возникает.

        }

        /// <summary>
        /// This runs before every handler, so setting "23" is re-read on each request.
        /// </summary>
        protected void Application_PreRequestHandlerExecute(Object sender, EventArgs e)
        {
            DB.fun fun = new DB.fun();
            fun.conn_string = System.Configuration.ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;

            // Stripping every "Dsn=" and then prefixing one means the string starts with exactly
            // one "Dsn=", whether or not the config value already had it.
            string connStr = System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString.Replace("Dsn=", "");
            fun.conn_string = "Dsn=" + connStr;


            string _theme = fun.get_sys_conf("23");
            // Only null falls back to "DevEx"; other values are used as given.
            if(_theme == null)
            {
                _theme = "DevEx";
            }

            ASPxWebControl.GlobalTheme = _theme;


        }
    }
}
