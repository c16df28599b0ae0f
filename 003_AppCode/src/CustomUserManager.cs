// the application's users (table users): sign-in by name and password
public class CustomUserManager
{
    public bool Find(string name, string password)
    {
        return dortenor.ControlBase.define_db2().excute_query(string.Format("select id from users where name='{0}' and password='{1}'",
            name.Replace("'", "''"), password.Replace("'", "''"))) != null;
    }
}
