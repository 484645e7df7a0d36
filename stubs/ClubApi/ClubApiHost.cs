// Stand-in for the club's backend: host setup, shared helpers, backend status and the web pages the mails link to.
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace ClubApi;

// One request: its body (JSON), query, caller and the stand-in's own address.
public sealed class Req(HttpContext c, JsonNode body, Store st)
{
    public readonly HttpContext C = c;
    public readonly JsonNode R = body;
    public Member Me => (Member)C.Items["me"];
    public Family Fam => st.Fam(Me);
    public string B => $"{C.Request.Scheme}://{C.Request.Host}/";
    // Media and files go out on the https address, as phones download them over https only.
    public string M => st.MediaBase;
    public JsonNode Seed => st.Seed(B);
    public string Q(string k) => C.Request.Query.TryGetValue(k, out var v) ? v.ToString() : null;
    public int QI(string k) => int.TryParse(Q(k), out var i) ? i : 0;
    public string S(string k) => ClubApiHost.S(R, k);
    public int I(string k) => ClubApiHost.I(R, k);
}

public static partial class ClubApiHost
{
    public const string DefaultUrl = "http://127.0.0.1:5080", DefaultHttpsUrl = "https://127.0.0.1:5443";
    // Self-signed for 127.0.0.1 and localhost; the host stand-in trusts it as a phone trusts the club's.
    public static X509Certificate2 Certificate() =>
        X509CertificateLoader.LoadPkcs12(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "clubapi.pfx")), null);
    static readonly JsonSerializerOptions Opts = new(JsonSerializerDefaults.Web) { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, IncludeFields = true };
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
    // Paths (ends) the real service answers without a login token.
    static readonly string[] Anon = { "members/login", "members/register", "members/isactivated", "members/forgotpassword", "members/registrationchangeemail", "v1/epicontent", "members/unregisterdevice" };

    public static async Task<WebApplication> StartAsync(string url, string httpsUrl)
    {
        var app = Build(new[] { "--urls", url, "--HttpsUrl", httpsUrl });
        await app.StartAsync();
        return app;
    }

    public static WebApplication Build(string[] args)
    {
        // No watching of settings files: every test starts a stand-in, and file watchers are limited per user.
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = [.. args, "--hostBuilder:reloadConfigOnChange=false"], ContentRootPath = AppContext.BaseDirectory });
        var cfg = builder.Configuration;
        builder.WebHost.UseUrls(cfg["urls"] is { Length: > 0 } urls ? urls : DefaultUrl, cfg["HttpsUrl"] ?? DefaultHttpsUrl);
        builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = Certificate()));
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        using var seed = new StreamReader(typeof(ClubApiHost).Assembly.GetManifestResourceStream("seed.json")!);
        // The operator's switches, set at start (--ServiceModeType=1 ...).
        var st = new Store(seed.ReadToEnd())
        {
            ServiceModeType = cfg.GetValue("ServiceModeType", 0), ServiceMessage = cfg["ServiceMessage"] ?? "", ServiceMessageId = cfg.GetValue("ServiceMessageId", 0),
            MinAppVersion = cfg["MinAppVersion"] ?? "1.0.0", Reconsent = cfg.GetValue("Reconsent", false),
            ModulesAndFunctions = cfg.GetValue("ModulesAndFunctions", 127), LatestAppVersion = cfg["LatestAppVersion"] ?? "4.1.0"
        };
        builder.Services.AddSingleton(st);
        var app = builder.Build();
        app.Lifetime.ApplicationStarted.Register(() => st.MediaBase = app.Urls.First(u => u.StartsWith("https")).TrimEnd('/') + "/");

        // One request at a time: the state is plain collections.
        app.Use(async (c, next) =>
        {
            await st.Gate.WaitAsync();
            try { await next(); } finally { st.Gate.Release(); }
        });

        app.MapGet("/api/backendstatus", (HttpContext c) => J(new
        {
            seviceModeOn = st.ServiceModeType > 0, seviceModeType = st.ServiceModeType, modulesAndFunctions = st.ModulesAndFunctions, photobookPrice = 2000, headerTitle = st.ServiceModeType > 0 ? "Service" : "", seviceMessage = st.ServiceMessage, oneTimeMessageId = st.ServiceMessageId, backendVersion = 2,
            apiUrl = new Req(c, null, st).B, siteUrl = new Req(c, null, st).B + "site/", apim = "stand-in", marketKey = c.Request.Query["country"].ToString(),
            minAppVersion = st.MinAppVersion, latestAppVersion = st.LatestAppVersion
        }));

        var api = app.MapGroup("/ClubApp.ful/api").AddEndpointFilter(async (ctx, next) =>
        {
            var c = ctx.HttpContext;
            var path = c.Request.Path.Value!.ToLowerInvariant();
            var h = c.Request.Headers.Authorization.ToString();
            if (h.StartsWith("Bearer ") && st.Tokens.TryGetValue(h[7..], out var t) && t.Exp > DateTime.Now && st.Members.TryGetValue(t.User, out var m))
                c.Items["me"] = m;
            else if (!Anon.Any(a => path.EndsWith(a) || path.Contains(a + "/")))
                return Err(401, "You are not logged in, or your login has expired.");
            return await next(ctx);
        });
        Action<string, Func<Req, IResult>> Verb(string verb) => (path, h) =>
            api.MapMethods(path, new[] { verb }, (Func<HttpContext, Task<IResult>>)(async c => h(new Req(c, verb == "GET" ? null : await Body(c), st))));
        var (get, post, patch, del) = (Verb("GET"), Verb("POST"), Verb("PATCH"), Verb("DELETE"));
        MapMembers(st, get, post, patch, del);
        MapContent(st, get, post, Verb("PUT"), del);
        MapStory(st, get, post, patch, del);
        MapPages(app, st);
        return app;
    }

    static void MapPages(WebApplication app, Store st)
    {
        app.MapGet("/media/{name}", (string name) => Results.File(st.Media.TryGetValue(name, out var d) ? d : Png, name.EndsWith(".png") ? "image/png" : "image/jpeg"));
        app.MapGet("/reconsent/{token}", (string token) =>
        {
            if (!st.MailTokens.Remove(token, out var t) || !st.Members.TryGetValue(t.User, out var m)) return Page("This link is no longer valid.", 404);
            m.Reconsent = false;
            return Page($"Thank you, {m.First}! You have accepted the new membership terms. Go back to the app.");
        });
        app.MapGet("/confirm/{token}", (string token) =>
        {
            if (!st.MailTokens.Remove(token, out var t) || !st.Members.TryGetValue(t.User, out var m)) return Page("This link is no longer valid.", 404);
            if (t.What == "confirm") m.Status = Math.Max(m.Status, 1);
            else m.Email = t.What;
            return Page($"Thank you, {m.First}! Your e-mail {m.Email} is confirmed. Go back to the app.");
        });
        app.MapGet("/reset/{token}", (string token) => st.MailTokens.ContainsKey(token)
            ? Page("<form method='post'>New password: <input name='password' type='password'/> <button>Save</button></form>") : Page("This link is no longer valid.", 404));
        app.MapPost("/reset/{token}", async (string token, HttpContext c) =>
        {
            string pw = (await c.Request.ReadFormAsync())["password"];
            if (!st.MailTokens.TryGetValue(token, out var t) || !st.Members.TryGetValue(t.User, out var m)) return Page("This link is no longer valid.", 404);
            if (pw is not { Length: >= 6 }) return Page("The password needs at least 6 characters.", 400);
            st.MailTokens.Remove(token);
            m.Password = pw;
            return Page("Your password is changed. Log in with it in the app.");
        });
        app.MapGet("/invite/{id:int}", (int id) => st.Invites.FirstOrDefault(i => i.Id == id) is { } i && st.Members.TryGetValue(i.From, out var m)
            ? Page($"{st.Name(m)} invites you to {st.Fam(m).Name}. Get the app, join or log in with {i.To}, and accept the invite.") : Page("This invite is no longer valid.", 404));
        app.MapGet("/join", (string from) => Page($"{from} invites you to the club. Get the app and join!"));
        app.MapGet("/sso/{page}", (string page, string t, string link) => st.Tokens.TryGetValue(t ?? "", out var x) && st.Members.TryGetValue(x.User, out var m)
            ? Page($"Signed in to the {page} page as {m.Email}. {link}") : Page("Your sign-in link has expired.", 401));
        app.MapGet("/site/{**rest}", (string rest) => Page($"The club's web site: /{rest}"));
    }

    static IResult Page(string body, int status = 200) => Results.Content($"<html><body><p>{body}</p></body></html>", "text/html", null, status);
    internal static IResult J(object o) => Results.Json(o, Opts);
    internal static IResult Err(int status, string message) => Results.Json(new { message, status = status.ToString() }, Opts, null, status);
    static IResult Gone(string what) => Err(404, $"Unknown {what}.");
    static IResult NotYours => Err(403, "That is not your family.");
    internal static IResult Bool() => J(new { apiResponse = true });
    internal static IResult Done(string message = "OK") => J(new { message });
    static async Task<JsonNode> Body(HttpContext c)
    {
        try { return JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync(), new JsonNodeOptions { PropertyNameCaseInsensitive = true }); }
        catch (JsonException) { return null; }
    }
    internal static string S(JsonNode n, string k) => n?[k] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;
    internal static int I(JsonNode n, string k) => n?[k] is JsonValue v ? (v.TryGetValue<int>(out var i) ? i : v.TryGetValue<double>(out var d) ? (int)d : int.TryParse(v.ToString(), out i) ? i : 0) : 0;
    internal static double Dbl(JsonNode n, string k) => n?[k] is JsonValue v && v.TryGetValue<double>(out var d) ? d : 0;
    internal static bool Bo(JsonNode n, string k) => n?[k] is JsonValue v && v.TryGetValue<bool>(out var b) && b;
    internal static DateTime Dt(JsonNode n, string k) => DateTime.TryParse(S(n, k), null, System.Globalization.DateTimeStyles.RoundtripKind, out var d) ? d : DateTime.MinValue;
    internal static object History(string title, int points, int type, int codes = 0) =>
        new { reference = $"R{DateTime.Now.Ticks % 1000000}", title, description = title, transactionType = type, points, date = DateTime.Now, camapaignCodes = codes };
}
