using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Npgsql;
using UglyToad.PdfPig;
using Xunit;

// The started program, shared by the tests: app.sh start on an empty database, then a first
// visit of /Default.aspx, which applies the schema. TEST_PORT_BASE moves its ports.
public sealed class App : IDisposable
{
    /// <summary>
    /// From the test build folder, four levels up reach the folder holding app.sh.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    public readonly int Port, PgPort;
    public readonly string Run;   // the run folder: cluster, DSN, receipt printer's PDFs
    readonly Dictionary<string, string> env = new();

    public App()
    {
        // The base port serves the web, base+1 PostgreSQL and base+2 FastCGI; the default gives
        // 18100, 18101 and 18102, and another base lets two runs share a machine.
        int b = int.Parse(Environment.GetEnvironmentVariable("TEST_PORT_BASE") ?? "18100");
        Port = b; PgPort = b + 1;
        string run = Run = Path.Combine(Root, ".run", "test" + b);
        env["RUN_DIR"] = run; env["PORT"] = "" + Port; env["PGPORT"] = "" + PgPort; env["FCGI_PORT"] = "" + (b + 2);
        // A program left running by an earlier run is stopped before its folder is deleted, so
        // each run starts on an empty database.
        Sh("stop");
        if (Directory.Exists(run)) Directory.Delete(run, true);
        Start();
    }

    // starts the program and waits until a first visit of /Default.aspx has applied the schema
    public void Start()
    {
        Sh("start");
        var web = new Web(this);
        // A 502 means the web server is up but the program behind it is not yet; any other status
        // means it answers.
        WaitFor(() => { web.Get("/Default.aspx"); return web.Status != HttpStatusCode.BadGateway; });
        // Until the schema exists this query throws, and WaitFor swallows that until its deadline.
        WaitFor(() => Scalar("select count(*) from app_ver") is long n && n > 0);
    }

    public void Sh(string cmd)
    {
        var p = new ProcessStartInfo(Path.Combine(Root, "app.sh"), cmd) { RedirectStandardOutput = true };
        foreach (var kv in env) p.Environment[kv.Key] = kv.Value;
        using var pr = Process.Start(p);
        // The output is read to the end before waiting, so a full pipe cannot block the script.
        pr.StandardOutput.ReadToEnd();
        pr.WaitForExit();
    }

    public static void WaitFor(Func<bool> done, int seconds = 120)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (true)
        {
            // Exceptions are swallowed only before the deadline; after it the exception
            // propagates, and a false result throws TimeoutException.
            try { if (done()) return; } catch (Exception) when (DateTime.Now < end) { }
            if (DateTime.Now > end) throw new TimeoutException();
            Thread.Sleep(500);
        }
    }

    public object Scalar(string sql)
    {
        using var c = new NpgsqlConnection($"Host=127.0.0.1;Port={PgPort};Username=postgres;Database=acc");
        c.Open();
        // ExecuteScalar gives the first column of the first row: null with no row, DBNull for a
        // SQL null.
        return new NpgsqlCommand(sql, c).ExecuteScalar();
    }

    // prints on the receipt printer until a new PDF lands in this run's folder, and gives that PDF; the CUPS
    // queue is the machine's, so another program's start may have sent its files elsewhere: point it here each time
    public string PrintThermal(Action print)
    {
        string dir = Path.Combine(Run, "thermal");
        int before = Directory.GetFiles(dir, "*.pdf").Length;
        WaitFor(() =>
        {
            File.WriteAllText("/etc/cups/cups-pdf-thermal.conf", "Out " + dir + "\n");
            print();
            // Each attempt waits 20 seconds for a new file. A retry prints again, so the newest
            // PDF is returned.
            return SpinWait.SpinUntil(() => Directory.GetFiles(dir, "*.pdf").Length > before, 20000);
        }, 90);
        return Directory.GetFiles(dir, "*.pdf").OrderBy(File.GetLastWriteTime).Last();
    }

    // the text of a PDF, Arabic presentation forms folded back to letters
    public static string PdfText(byte[] pdf, string between = " ")
    {
        using var d = PdfDocument.Open(pdf);
        return string.Join(between, d.GetPages().Select(p => p.Text)).Normalize(NormalizationForm.FormKC);
    }

    // the PDF's text holds each of the words; Arabic runs come in visual order, right to left
    public static void PdfHas(byte[] pdf, params string[] words)
    {
        string text = PdfText(pdf);
        Assert.True(words.All(w => text.Contains(w) || text.Contains(new string(w.Reverse().ToArray()))), text);
    }

    public void Dispose() => Sh("stop");
}

/// <summary>
/// The tests of the "app" collection share one App and run one after another.
/// </summary>
[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<App> { }

// a browser: cookies, the fields of the last page, postbacks and script callbacks
public class Web
{
    readonly App app;
    readonly HttpClient http;
    public string Html, Url;
    public byte[] Bytes;   // the body of the last page as sent (a PDF)
    public HttpStatusCode Status;
    public string CacheControl;   // of the last page
    Dictionary<string, string> renewed = new();   // fields of controls rendered anew by callbacks

    public Web(App app)
    {
        this.app = app;
        // Each Web has its own cookies, so each is a separate session.
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri($"http://127.0.0.1:{app.Port}") };
    }

    string Read(HttpResponseMessage r)
    {
        Status = r.StatusCode;
        Url = r.RequestMessage.RequestUri.PathAndQuery;
        CacheControl = "" + r.Headers.CacheControl;
        // A full page replaces all fields, so the fields of earlier callbacks are dropped.
        renewed = new();
        Bytes = r.Content.ReadAsByteArrayAsync().Result;
        return Html = r.Content.ReadAsStringAsync().Result;
    }

    public string Get(string path) => Read(http.GetAsync(path).Result);

    // the form fields of the current page (inputs, selected options, text areas)
    public Dictionary<string, string> Fields() => Fields(Html, new Dictionary<string, string>(renewed));

    static Dictionary<string, string> Fields(string html, Dictionary<string, string> f)
    {
        foreach (Match m in Regex.Matches(html, "<input[^>]*>"))
        {
            string name = Attr(m.Value, "name"), type = Attr(m.Value, "type");
            if (name == null || type is "submit" or "button" or "file" || (type is "checkbox" or "radio" && !m.Value.Contains("checked"))) continue;
            // TryAdd keeps the first value; renewed fields are put in first, so values rendered by
            // a callback win over the page's.
            f.TryAdd(name, WebUtility.HtmlDecode(Attr(m.Value, "value") ?? ""));
        }
        return f;
    }

    static string Attr(string tag, string name)
    {
        var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    // a postback of the current page with some fields changed
    public string Post(params (string, string)[] changes)
    {
        var f = Fields();
        foreach (var (k, v) in changes) f[k] = v;
        return Read(http.PostAsync(Url, new FormUrlEncodedContent(f)).Result);
    }

    // a script callback of a control of the current page, as the browser sends it
    public string Callback(string id, string param, params (string, string)[] changes)
    {
        var f = Fields();
        foreach (var (k, v) in changes) f[k] = v;
        f["__CALLBACKID"] = id; f["__CALLBACKPARAM"] = param;
        var r = http.PostAsync(Url, new FormUrlEncodedContent(f)).Result;
        // A callback leaves Html and Url as they were, so later callbacks and posts still go to
        // the same page.
        Status = r.StatusCode;
        string body = r.Content.ReadAsStringAsync().Result;
        // Only a body of the form 0|{...} with an "h" property carries rendered HTML; other bodies
        // leave the renewed fields untouched.
        if (body.StartsWith("0|{") && JsonDocument.Parse(body[2..]).RootElement.TryGetProperty("h", out var h))
            foreach (var kv in Fields(h.GetString(), new())) renewed[kv.Key] = kv.Value;
        return body;
    }

    // a file sent by an upload control, as its client Upload() sends it with the form's fields
    public string Upload(string id, string fileName, byte[] content)
    {
        var form = new MultipartFormDataContent();
        foreach (var kv in Fields()) form.Add(new StringContent(kv.Value), kv.Key);
        form.Add(new StringContent(id), "__CALLBACKID");
        form.Add(new StringContent("U"), "__CALLBACKPARAM");
        form.Add(new ByteArrayContent(content), id, fileName);
        var r = http.PostAsync(Url, form).Result;
        Status = r.StatusCode;
        return r.Content.ReadAsStringAsync().Result;
    }

    // a page method called from script: the arguments as JSON, the answer as JSON
    public string PostJson(string path, string json) => Read(http.PostAsync(path, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result);

    // a file a page streams (a PDF print)
    public byte[] GetBytes(string path)
    {
        var r = http.GetAsync(path).Result;
        Status = r.StatusCode;
        return r.Content.ReadAsByteArrayAsync().Result;
    }

    // follows the link of the current page that shows this text
    public string Follow(string text) =>
        Get(new Uri(new Uri(http.BaseAddress, Url), WebUtility.HtmlDecode(Regex.Match(Html, "<a [^>]*href=\"([^\"]*)\"[^>]*>" + text + "</a>").Groups[1].Value)).PathAndQuery);

    public void SignIn(string user = "admin", string password = "admin", string url = "/Default.aspx")
    {
        // The login page returns to url after the post, so Url then shows where the sign-in
        // landed.
        Get("/Account/Login.aspx?url=" + Uri.EscapeDataString(url));
        Post(("user_name", user), ("password", password), ("btn_login", "دخول"));
    }
}
