// Stand-in for the betting site: one HTTPS process on 127.0.0.1:443 answering the API host,
// the app updater host, the search host and the support page, as the app's callers in EvdaRen/src
// and /work/shared/API.md describe them. setup.sh makes the certificate it loads.
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

const string ApiHost = "new.site.example", AppHost = "app.new.site.example", SearchHost = "admin.search.example",
    SupportHost = "sportsbook.example", Cookie = "evdaren_session";
var inv = CultureInfo.InvariantCulture;

Catalog.Load();
if (Catalog.Data["demo_user"] is JsonNode demo)
    Store.Register((string)demo["phone"]!, (string)demo["password"]!, (string)demo["name"]!, "");
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var cert = X509Certificate2.CreateFromPemFile(Path.Combine(Catalog.Dir, ".cert/cert.pem"), Path.Combine(Catalog.Dir, ".cert/key.pem"));
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 443, o => o.UseHttps(cert)));
// Names go out exactly as written here ("ID", "Games", "error_message"): no naming policy.
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
});
var app = builder.Build();
app.Use(async (c, next) =>
{
    await next();
    Console.WriteLine($"{DateTime.UtcNow:HH:mm:ss} {c.Request.Method} {c.Request.Host}{c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}");
});

var data = Catalog.Data;
var notSignedIn = Env(null, "Not authenticated");
User? Me(HttpContext c) => Store.ByToken(c.Request.Cookies[Cookie]);
string[] getPost = ["GET", "POST"];

// ---- API host: user (U1-U7) ----
var api = app.MapGroup("").RequireHost(ApiHost);
api.MapMethods("/api/user/login/phone", getPost, async (HttpContext c) =>
{
    var b = await Body(c.Request);
    var token = Store.Login(Str(b, "phone") ?? "", Str(b, "password") ?? "");
    if (token == null) return Results.Json(Env(null, "Wrong phone or password"));
    c.Response.Cookies.Append(Cookie, token, new CookieOptions
    {
        Path = "/", MaxAge = TimeSpan.FromDays(3650), Expires = DateTimeOffset.UtcNow.AddDays(3650),
        Secure = true, HttpOnly = true, IsEssential = true, SameSite = SameSiteMode.Lax
    });
    return Results.Json(Env(null));
});
api.MapPost("/api/user/signup", async (HttpRequest r) =>
{
    var b = await Body(r);
    var error = Store.Register(Str(b, "phone") ?? "", Str(b, "password") ?? "", Str(b, "name") ?? "", Str(b, "currency") ?? "");
    return Results.Json(Env(null, error));
});
api.MapPost("/api/user/logout", (HttpContext c) => { Store.Logout(c.Request.Cookies[Cookie]); return Results.Json(Env(null)); });
api.MapGet("/api/user/profile", (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Json(notSignedIn);
    lock (Store.Gate)
        return Results.Json(Env(new
        {
            personal = new { id = u.Id, first_name = u.Name, middle_name = "", last_name = "", balance = u.Balance, currency = u.Currency },
            additional = new { id = u.Id, user = u.Id, address = u.Address, card = u.Card, number_document = u.Doc },
            auth = u.Phone
        }));
});
api.MapGet("/api/user/balance", (HttpContext c) =>
    Me(c) is User u ? Results.Json(Env(new { balance = u.Balance, currency = u.Currency })) : Results.Json(notSignedIn));
api.MapMethods("/api/user/password/change", ["PUT", "POST"], async (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Json(notSignedIn);
    var b = await Body(c.Request);
    string old = Str(b, "password") ?? "", now = Str(b, "new_password") ?? "";
    if (now.Length == 0) return Results.Json(Env(null, "The new password is empty"));
    return Results.Json(Store.ChangePassword(u, old, now) ? Env(null) : Env(null, "Wrong password", 4));
});
api.MapMethods("/api/user/profile/additional/update", ["PUT", "POST"], async (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Json(notSignedIn);
    var b = await Body(c.Request);
    // Fields the user left empty (null or "") keep their value.
    lock (Store.Gate)
    {
        if (Str(b, "number_document") is { Length: > 0 } doc) u.Doc = doc;
        if (Str(b, "address") is { Length: > 0 } address) u.Address = address;
        if (Str(b, "card") is { Length: > 0 } card) u.Card = card;
    }
    return Results.Json(Env(null));
});

// ---- site (S1-S2), payment (P1-P4) ----
api.MapGet("/api/site/settings", () =>
{
    var l = data["limits"]!;
    return Results.Json(Env(new
    {
        currencies = new[] { (string)data["currency"]! },
        limits = new { payment = new { withdrawal = l["withdrawal"], top_up = l["top_up"] }, bets = l["bets"] }
    }));
});
api.MapGet("/api/site/flatpages/rules/{lang}", (string lang) =>
{
    var rules = data["rules"]!.AsObject();
    var text = (string?)rules[lang] ?? (string?)rules["fr"] ?? (string)rules.First().Value!;
    return Results.Json(Env(new { name = "Rules", id_name = "rules", text }));
});
api.MapGet("/api/payment/cashier_list", (HttpContext c) => Results.Json(Me(c) == null ? notSignedIn : Env(data["cashiers"])));
api.MapPost("/api/payment/withdrawal", async (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Json(notSignedIn);
    var b = await Body(c.Request);
    if (!double.TryParse(Str(b, "value"), NumberStyles.Float, inv, out var amount) || amount <= 0)
        return Results.Json(Env(null, "Invalid amount"));
    var error = Store.Withdraw(u, Store.R(amount), Str(b, "requisites") ?? "");
    return Results.Json(Env(null, error));
});
api.MapGet("/api/payment/history/payment-with-withdrawal", (HttpContext c, string? begin, string? end) =>
{
    if (Me(c) is not User u) return Results.Json(notSignedIn);
    var from = DateOnly.TryParseExact(begin, "yyyy-MM-dd", inv, DateTimeStyles.None, out var d1) ? d1 : DateOnly.MinValue;
    var to = DateOnly.TryParseExact(end, "yyyy-MM-dd", inv, DateTimeStyles.None, out var d2) ? d2 : DateOnly.MaxValue;
    bool In(DateTime t) => DateOnly.FromDateTime(t) >= from && DateOnly.FromDateTime(t) <= to;
    string At(DateTime t) => t.ToString("yyyy-MM-ddTHH:mm:ss", inv);
    lock (Store.Gate)
        return Results.Json(Env(new
        {
            withdrawals = u.Withdrawals.Where(w => In(w.At)).Select(w => new
            {
                id = w.Id, status = w.Status, amount = w.Amount, created_at = At(w.At), is_closed = w.Closed, payment_mode = "Card", purse = w.Purse
            }).ToArray(),
            payments = u.Payments.Where(p => In(p.At)).Select(p => new
            {
                id = p.Id, type = 0, payment_mode = "Cash", value = p.Value, is_closed = true, created_at = At(p.At)
            }).ToArray()
        }));
});
api.MapPost("/api/payment/withdrawal/cancel", async (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Json(notSignedIn);
    var ok = int.TryParse(Str(await Body(c.Request), "withdrawal_id"), out var id) && Store.Cancel(u, id);
    return Results.Json(ok ? Env(null) : Env(null, "This withdrawal cannot be cancelled"));
});

// ---- line (L1-L7) and live (V1-V5): public, raw JSON ----
const string Line = "/api/remote/admin/api/line/{lang}", Live = "/api/remote/admin/api/live/{lang}";
api.MapGet(Line + "/sports", () =>
    Results.Json(data["sports"]!.AsArray().Select(s => new { ID = (int)s!["id"]!, text = (string)s["name"]! })));
api.MapGet(Line + "/countries/sport{sport:int}", (int sport) =>
    Results.Json(data["countries"]!.AsArray().Where(x => (int)x!["sport"]! == sport).Select(x => new { ID = (int)x!["id"]!, text = (string)x["name"]! })));
api.MapGet(Line + "/tournaments/sport{sport:int}/country{country:int}", (int sport, int country) =>
    Results.Json(data["tournaments"]!.AsArray()
        .Where(t => (int)t!["country"]! == country && data["countries"]!.AsArray().Any(x => (int)x!["id"]! == country && (int)x["sport"]! == sport))
        .Select(t => new { ID = (int)t!["id"]!, tourneyName = (string)t["name"]! })));
api.MapGet(Line + "/events/sport{sport:int}/country{country:int}/tourney{tourney:int}", (int sport, int country, int tourney) =>
    Results.Json(Catalog.Mains(false).Where(e => e.Sport == sport && e.Country == country && e.Tourney == tourney)
        .OrderBy(e => e.Start).Select(e => e.Json(false))));
foreach (var live in new[] { false, true })
{
    var root = live ? Live : Line;
    api.MapGet(root + "/event/{id:long}", (long id) => EventResult(id, live));
    if (live) api.MapGet(root + "/event/{id:long}/{stamp}", (long id) => EventResult(id, live));
    api.MapGet(root + "/extgames/sport{sport:int}/tourney{tourney:int}/{id:long}", (long id) =>
        Results.Json(Catalog.Ext(id, live).Select((e, i) => (e, i)).ToDictionary(x => (x.i + 1).ToString(), x => x.e.ExtRow(x.i + 1))));
    // The app sends this one unformatted: the language segment may be "{0}", so any segment goes.
    api.MapGet(root + "/count", () => Results.Json(new { dataCount = Catalog.Mains(live).Count() }));
}
api.MapGet(Live + "/full/{a}/{b}", () => Results.Json(new
{
    IsChanges = false, TimeStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
    LEvents = Catalog.Mains(true).Select(e => e.Json(false))
}));

// ---- bet slip (C1-C4), placing (C5), history (H1-H3) ----
api.MapMethods("/api/remote/panel/getBetslip", getPost, (HttpContext c) =>
{
    var u = Me(c);
    lock (Store.Gate)
    {
        var cart = u?.Cart.ToArray() ?? [];
        return Results.Json(new
        {
            betslipTypeID = cart.Length > 1 ? "2" : "1",
            bets = cart.Select((x, i) => new
            {
                ID = (i + 1).ToString(),
                betInfo = new { betAmount = (double?)null, minBet = Store.Limit("bets", "min"), maxBet = Store.Limit("bets", "max") },
                betNameLong = x.LongName, betNameShort = x.Short,
                betslipInfo = new
                {
                    betId = x.Id, a1 = (string?)null, a2 = (string?)null, big_bet_pointer = x.Pointer, eventId = x.Ev.Id.ToString(inv),
                    fs = (string?)null, isLive = x.Ev.Live, rate = x.Rate.ToString(inv)
                },
                eventDate = x.Ev.Start.ToString(inv), rate = x.Rate.ToString(inv), sportName = x.Ev.SportName,
                teams = x.Ev.Teams, tourneyName = x.Ev.TourneyName
            }).ToArray()
        });
    }
});
api.MapPost("/api/remote/panel/AddToBetslip", async (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Json(notSignedIn);
    var pointer = Str(await Body(c.Request), "bigBetPointer", "big_bet_pointer", "sGUID", "id");
    if (pointer == null || !Catalog.Pointers.TryGetValue(pointer, out var coef)) return Results.Json(Env(false, "Unknown outcome"));
    Store.AddToCart(u, coef);
    return Results.Json(Env(true));
});
api.MapPost("/api/remote/panel/RemoveFromBetslip", async (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Json(notSignedIn);
    if (Str(await Body(c.Request), "bigBetPointer", "big_bet_pointer", "sGUID", "id") is string pointer) Store.RemoveFromCart(u, pointer);
    return Results.Json(Env(true));
});
api.MapPost("/api/remote/panel/ClearBetslip", (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Text("false", "application/json");
    Store.ClearCart(u);
    return Results.Text("true", "application/json");
});
var betErrors = new Dictionary<int, string>
{
    [501] = "Insufficient funds", [602] = "The bet can't be placed", [603] = "The event has started",
    [604] = "Two selections of the same event", [999] = "Unknown or old outcome"
};
api.MapPost("/api/bet/place_taldeno", async (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Json(new { status = 602, error_message = "Not authenticated" });
    var d = (await Body(c.Request))?["data"];
    var list = d?["list_bets"] is JsonArray a ? a.Select(x => x is JsonValue v && v.GetValueKind() == JsonValueKind.String ? (string)v! : "").ToArray() : [];
    var (status, bet) = double.TryParse(Str(d, "betAmount"), NumberStyles.Float, inv, out var stake) ? Store.Place(u, list, stake) : (602, null);
    if (bet == null) return Results.Json(new { status, error_message = betErrors[status] });
    return Results.Json(new { status = 0, error_message = (string?)null, result = new { bet_id = bet.Id, BetCode = BetCode(bet) } });
});
api.MapPost("/api/remote/panel/GetUserBets", async (HttpContext c) =>
{
    var b = await Body(c.Request);
    long from = long.TryParse(Str(b, "begin"), out var x1) ? x1 : 0, to = long.TryParse(Str(b, "end"), out var x2) ? x2 + 86400 : long.MaxValue;
    int size = int.TryParse(Str(b, "count"), out var n) && n > 0 ? n : 10, page = int.TryParse(Str(b, "page"), out var p) ? Math.Max(p, 1) : 1;
    var u = Me(c);
    lock (Store.Gate)
    {
        var bets = (u?.Bets ?? []).Where(x => x.Date >= from && x.Date <= to).OrderByDescending(x => x.Id).ToArray();
        return Results.Json(new { count = bets.Length, d = bets.Skip((page - 1) * size).Take(size).Select(HistoryRow).ToArray() });
    }
});
// No archive of old bets exists here: the old-format history is always empty.
api.MapPost("/api/dordanex/remote/GetUserBets", () =>
    Results.Json(new { d = new { Count = 0, AmountSum = 0, AmountSumOut = 0, Bets = Array.Empty<object>() } }));
api.MapPost("/api/remote/panel/GetBetContent", async (HttpContext c) =>
{
    var id = Str(await Body(c.Request), "id");
    var u = Me(c);
    lock (Store.Gate)
        return Results.Json(u?.Bets.FirstOrDefault(x => x.Id.ToString(inv) == id) is Bet bet ? Events(bet) : []);
});

// ---- slots (G1-G4) ----
var slots = data["slots"]!.AsArray();
JsonNode? Slot(string? id) => slots.FirstOrDefault(s => (string)s!["id"]! == id);
api.MapGet("/api/outcome/games/list", () => Results.Json(Env(new
{
    Games = slots.Select(s => new { Id = (string)s!["id"]!, Name = (string)s["name"]!, Description = (string)s["description"]!, SectionId = (string)s["section"]! })
})));
api.MapGet("/images/_/_/app/src/shared/utills/img/{section}/{file}", (string section, string file) =>
    Slot(Path.GetFileNameWithoutExtension(file)) is JsonNode s && (string)s["section"]! == section && file.EndsWith(".jpg")
        ? Results.Bytes(Tile((string)s["id"]!), "image/png") : Results.NotFound());
api.MapPost("/api/outcome/session/create", async (HttpContext c) =>
{
    if (Me(c) is not User u) return Results.Json(notSignedIn);
    var game = Str(await Body(c.Request), "game_id");
    if (Slot(game) == null) return Results.Json(Env(null, "Unknown game"));
    var token = Store.NewSlotSession(u, game!);
    return Results.Json(Env(new { SessionId = token, SessionUrl = $"https://{ApiHost}/slots/play/{token}" }));
});
api.MapGet("/slots/play/{token}", (string token) =>
{
    if (Store.SlotSession(token) is not { } s) return Html("Unknown session", "<p>No slot session has this address.</p>", 404);
    var (user, game) = s;
    var name = (string)Slot(game)!["name"]!;
    return Html(name, $"<p>Stand-in for the slot provider's game page: game <b>{H(name)}</b> ({H(game)}), session {H(token)}, " +
        $"player {H(user.Phone)}.</p><p>The game itself is the provider's and is not part of this server.</p>");
});

// ---- app updater host (A1 and the package) ----
string Latest() => Environment.GetEnvironmentVariable("EVDAREN_LATEST_VERSION") is { Length: > 0 } v ? v : (string)data["app"]!["latest_version"]!;
var apkName = (string)data["app"]!["file"]!;
app.MapMethods("/app_updater/get_updates", getPost, () => Results.Json(new
{
    status = 0, current_domain = ApiHost, current_app_update_server_domain = AppHost,
    latest_version = Latest(), download_url = $"https://{AppHost}/download/{apkName}"
})).RequireHost(AppHost);
// The package is a placeholder: an empty zip archive whose comment names the version.
app.MapGet("/download/{file}", (string file) =>
{
    if (file != apkName) return Results.NotFound();
    var comment = Encoding.ASCII.GetBytes($"EvdaRen {Latest()} (stand-in package)");
    // The archive is only the 22-byte end-of-central-directory record plus the comment, with the
    // version text written at offset 22 and its length at offset 20, so it lists no entries. In
    // this stub it therefore cannot be installed, even though it is served with the Android
    // package media type, whereas an installable Android package has to hold files such as its
    // manifest.
    var zip = new byte[22 + comment.Length];
    BitConverter.GetBytes(0x06054b50).CopyTo(zip, 0);
    BitConverter.GetBytes((ushort)comment.Length).CopyTo(zip, 20);
    comment.CopyTo(zip, 22);
    return Results.Bytes(zip, "application/vnd.android.package-archive");
}).RequireHost(AppHost);

// ---- search host (Q1/Q2): the text is the rest of the path, a "?" in it starts the query ----
foreach (var live in new[] { false, true })
    app.MapGet($"/api/{(live ? "live" : "line")}/{{lang}}/search/{{**text}}", (string? text, HttpRequest r) =>
    {
        var q = Uri.UnescapeDataString((text ?? "") + r.QueryString.Value).Trim();
        return Results.Json(Catalog.Mains(live).Where(e => e.Matches(q)).OrderBy(e => e.Start).Select(e => e.SearchRow()));
    }).RequireHost(SearchHost);

// ---- support page (W1) ----
app.MapGet("/{page?}", (string? page) => Html("Support", $"<p>Stand-in for the site's support chat ({H(page ?? "/")}).</p>" +
    "<p>The live chat is a provider's service and is not part of this server.</p>")).RequireHost(SupportHost);

Console.WriteLine($"EvdaRen stand-in site on https://127.0.0.1:443 ({ApiHost}, {AppHost}, {SearchHost}, {SupportHost}), data {Catalog.Dir}/data.json");
app.Run();

// ---- helpers ----
static object Env(object? result, string? error = null, int status = -1) =>
    new { status = status >= 0 ? status : error == null ? 0 : 1, result, error_message = error };

static async Task<JsonNode?> Body(HttpRequest r)
{
    var text = await new StreamReader(r.Body).ReadToEndAsync();
    try { return JsonNode.Parse(text); } catch (JsonException) { return null; }
}

// The first of the keys present, as text (a number's text for numbers).
static string? Str(JsonNode? n, params string[] keys)
{
    foreach (var k in keys)
        if (n is JsonObject o && o[k] is JsonValue v)
            return v.GetValueKind() == JsonValueKind.String ? (string)v! : v.ToJsonString();
    return null;
}

static IResult EventResult(long id, bool live) => Catalog.Find(id, live) is Event e ? Results.Json(e.Json(true)) : Results.NotFound();

static string BetCode(Bet b) => (100000 + b.Id).ToString(CultureInfo.InvariantCulture);

static object[] Events(Bet b) => b.Picks.Select(p => (object)new
{
    name = p.C.Ev.Title, oc_name = p.C.LongName, tournamentName = p.C.Ev.TourneyName, score = p.Score,
    dateEvent = p.C.Ev.Start, coef = p.C.Rate, status = 0
}).ToArray();

static object HistoryRow(Bet b)
{
    var inv = CultureInfo.InvariantCulture;
    return new
    {
        id = b.Id.ToString(inv), date = b.Date.ToString(inv), status = "0", amountIn = b.Stake.ToString(inv),
        amountOut = Store.R(b.Stake * b.Coef).ToString(inv), coef = b.Coef.ToString(inv), type = b.Picks.Count > 1 ? 2 : 1,
        countEvents = b.Picks.Count, betCode = BetCode(b), isOld = false, events = Events(b)
    };
}

static string H(string s) => WebUtility.HtmlEncode(s);
static IResult Html(string title, string body, int status = 200) => Results.Content(
    $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{H(title)}</title></head><body><h1>{H(title)}</h1>{body}</body></html>",
    "text/html; charset=utf-8", Encoding.UTF8, status);

// A slot tile: an 8x8 PNG in one colour taken from the game's ID.
static byte[] Tile(string id)
{
    var rgb = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(id))[..3];
    var raw = new MemoryStream();
    for (int y = 0; y < 8; y++) { raw.WriteByte(0); for (int x = 0; x < 8; x++) raw.Write(rgb); }
    var z = new MemoryStream();
    using (var zl = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) zl.Write(raw.ToArray());
    var png = new MemoryStream();
    png.Write([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);
    void Chunk(string type, byte[] body)
    {
        var t = Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
        png.Write(BigEndian((uint)body.Length)); png.Write(t); png.Write(BigEndian(Crc(t)));
    }
    Chunk("IHDR", [.. BigEndian(8), .. BigEndian(8), 8, 2, 0, 0, 0]);
    Chunk("IDAT", z.ToArray());
    Chunk("IEND", []);
    return png.ToArray();
}
static byte[] BigEndian(uint v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];
static uint Crc(byte[] bytes)
{
    uint c = 0xFFFFFFFF;
    foreach (var b in bytes) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
    return ~c;
}
