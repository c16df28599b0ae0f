// the application's users (table users): sign-in by name and password, kept as a salted bcrypt hash (pgcrypto)
public class CustomUserManager
{
    public bool Find(string name, string password)
    {
        // Each quoted {n} goes as a parameter; any returned row means the pair matches.
        return dortenor.ControlBase.define_db2().excute_query("select id from users where name='{0}' and password=crypt('{1}',password)",
            name, password) != null;
    }
}
