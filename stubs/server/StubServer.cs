// Stand-in server for local runs and tests: serves the content, hub, admission, identity and activity endpoints from a JSON data file. Not the real service.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static BelveDex.Stubs.Store;

namespace BelveDex.Stubs;

public static class StubServer
{
    static readonly JsonSerializerOptions Opts = new() { PropertyNamingPolicy = null, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static async Task<WebApplication> StartAsync(string dataFile, int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();
        Map(app, Store.Load(dataFile));
        await app.StartAsync();
        return app;
    }

    public static string BaseUrl(WebApplication app) => app.Urls.First().TrimEnd('/');

    static IResult J(object? o, int code = 200) => Results.Json(o, Opts, statusCode: code);
    static IResult Err(int code, string msg) => J(new { error = new { message = msg } }, code);
    static IResult Fail(string msg) => J(new { ok = false, error = new { message = msg } });

    static async Task<JsonObject> Body(HttpRequest r)
    {
        try { return await JsonNode.ParseAsync(r.Body) as JsonObject ?? []; } catch (JsonException) { return []; }
    }

    static int Limit(HttpRequest r, int def = 40) => int.TryParse(r.Query["limit"], out var l) && l > 0 ? l : def;
    static string Origin(HttpRequest r) => $"{r.Scheme}://{r.Host}";
    static string Img(HttpRequest r, string kind, string name) => $"{Origin(r)}/img/{kind}/{Uri.EscapeDataString(name)}.png";
    static string Token(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

    static Dictionary<string, object?> Item(Ev e, HttpRequest r, bool detail)
    {
        var d = new Dictionary<string, object?>
        {
            ["id"] = e.Id, ["slug"] = e.Slug, ["title"] = e.Title, ["status"] = e.Status, ["sport_name"] = e.Sport, ["sport_slug"] = e.SportSlug,
            ["starts_at"] = e.StartsAt, ["home_score"] = e.HomeScore, ["away_score"] = e.AwayScore, ["has_stream"] = e.HasStream,
            ["stream_key"] = e.HasStream ? e.StreamKey : "", ["tournament_name"] = e.Tournament, ["competition_name"] = e.Competition,
            ["venue_name"] = e.Venue, ["venue_city"] = e.City, ["match_format"] = e.Format, ["season_label"] = e.Season, ["round"] = e.Round,
            ["request_count"] = e.Requests,
            ["teams"] = new[] { new { side = "home", name = e.Home, logo_path = Img(r, "logo", e.Home) }, new { side = "away", name = e.Away, logo_path = Img(r, "logo", e.Away) } },
        };
        if (detail) d["channels"] = e.HasStream ? new[] { new { name = e.Channel, stream_key = e.StreamKey, is_primary = true } } : [];
        return d;
    }

    static object? Ad(JsonNode? a, HttpRequest r) => a is JsonObject o && Str(o, "id") is { Length: > 0 } id
        ? new { id, image_path = Img(r, "ad", id), click_url = Str(o, "click_url") } : null;

    static object Stats(Store s, HttpRequest r)
    {
        s.Sweep();
        var left = s.Admitted;
        return new
        {
            ok = true,
            stats = new
            {
                can_watch = !s.Paused && s.CanWatch, global_paused = s.Paused, website_active = s.Presence.Count(p => p.Value.Role == "home"),
                stream_active = s.Admitted, global_max = s.GlobalMax, total_queued = s.Queued, queue_max = s.QueueMax,
                countries = s.Countries().Select(c => new { code = c.Code, name = c.Name, online = c.Online, flag = Img(r, "flag", c.Code) }).ToList(),
            },
            servers = s.Servers.Select(v => { var a = Math.Min(v.Max, left); left -= a; return new { code = v.Code, name = v.Name, health = "up", active = a, max = v.Max }; }).ToList(),
        };
    }

    static void Merge(JsonObject dst, JsonObject src)
    {
        foreach (var (k, v) in src.ToList())
            if (v is JsonObject so && dst[k] is JsonObject d) Merge(d, so);
            else dst[k] = v?.DeepClone();
    }

    static void Map(WebApplication app, Store s)
    {
        var images = new ConcurrentDictionary<string, byte[]>();

        // Content
        app.MapGet("/v1/content/{kind}", (string kind, HttpRequest r) =>
        {
            Func<Ev, bool>? pick = kind switch { "live" => e => e.Live, "upcoming" => e => e.Upcoming, "results" => e => e.Finished, _ => null };
            if (pick is null) return Err(404, "not found");
            lock (s.Gate)
            {
                var list = s.Events.Where(pick).OrderBy(e => e.StartsAt, StringComparer.Ordinal).ToList();
                if (kind == "results") list.Reverse();
                return J(new { data = list.Take(Limit(r)).Select(e => Item(e, r, false)).ToList() });
            }
        });
        app.MapGet("/v1/content/events/{slug}", (string slug, HttpRequest r) =>
        {
            lock (s.Gate) return s.Find(slug) is { } e ? J(new { data = Item(e, r, true) }) : Err(404, "event not found");
        });

        // Hub
        app.MapGet("/v1/public/events/{kind}", (string kind, HttpRequest r) =>
        {
            lock (s.Gate)
                return J(new
                {
                    data = s.Events.Where(e => e.HasStream && (kind == "live" ? e.Live : kind == "upcoming" && e.Upcoming)).Take(Limit(r))
                        .Select(e => new { id = e.Id, slug = e.Slug, channel_name = e.Channel }).ToList()
                });
        });
        app.MapGet("/api/match-requests", (HttpRequest r) =>
        {
            lock (s.Gate)
                return J(new
                {
                    data = s.Events.Where(e => e.Requests > 0).OrderByDescending(e => e.Requests).Take(Limit(r)).Select(e => new
                    {
                        event_id = e.Id, event_slug = e.Slug, event_title = e.Title, home_name = e.Home, away_name = e.Away, event_status = e.Status,
                        sport_name = e.Sport, sport_slug = e.SportSlug, starts_at = e.StartsAt, has_stream = e.HasStream, tournament_name = e.Tournament,
                        competition_name = e.Competition, venue_name = e.Venue, venue_city = e.City, home_logo_path = Img(r, "logo", e.Home),
                        away_logo_path = Img(r, "logo", e.Away), request_count = e.Requests,
                    }).ToList()
                });
        });
        app.MapPost("/api/match-requests", async (HttpRequest r) =>
        {
            var b = await Body(r);
            var dev = Str(b, "device_id").Trim();
            if (dev == "") dev = r.Headers["X-Device-Id"].ToString().Trim();
            if (dev == "") return Err(400, "device_id required");
            lock (s.Gate)
            {
                if ((s.Find(Str(b, "event_slug")) ?? s.Find(Str(b, "event_id"))) is not { } e) return Err(404, "event not found");
                if (!e.Upcoming || e.HasStream) return Err(409, "This match can't be requested.");
                if (e.Requesters.Add(dev)) s.Log("match_request", e, "request_count", e.Requests);
                return J(new { data = new { request_count = e.Requests } });
            }
        });

        // Ads and policy
        app.MapGet("/v1/public/ads/watch-break", (HttpRequest r) =>
        {
            lock (s.Gate)
            {
                var w = s.WatchBreak;
                return J(new
                {
                    data = new
                    {
                        enabled = Bool(w, "enabled", true), duration_sec = Int(w, "duration_sec", 12), skip_allowed = Bool(w, "skip_allowed"),
                        show_countdown = Bool(w, "show_countdown", true), require_click = Bool(w, "require_click", true), ad = Ad(w["ad"], r),
                    }
                });
            }
        });
        app.MapPost("/v1/public/ads/watch-break/click", async (HttpRequest r) =>
        {
            var id = Str(await Body(r), "ad_id");
            lock (s.Gate)
            {
                if (!s.AdColors.ContainsKey(id)) return Err(404, "ad not found");
                s.Clicks[id] = s.Clicks.GetValueOrDefault(id) + 1;
                return J(new { ok = true, clicks = s.Clicks[id] });
            }
        });
        app.MapGet("/v1/public/ads/app-banners", (HttpRequest r) =>
        {
            lock (s.Gate)
                return J(new
                {
                    data = new
                    {
                        enabled = Bool(s.Banners, "enabled", true), windows_enabled = Bool(s.Banners, "windows_enabled", true),
                        windows_a = Ad(s.Banners["windows_a"], r), windows_b = Ad(s.Banners["windows_b"], r),
                    }
                });
        });
        app.MapGet("/v1/public/ads", (HttpRequest r) =>
        {
            lock (s.Gate) return J(new { data = new { ad = Ad(s.Ads[r.Query["zone"].ToString()], r) } });
        });
        app.MapGet("/v1/public/app-policy", () => { lock (s.Gate) return J(new { data = s.Policy.DeepClone() }); });
        app.MapGet("/v1/public/activity", (HttpRequest r) =>
        {
            var since = long.TryParse(r.Query["since"], out var t) ? t : 0;
            lock (s.Gate) return J(new { data = s.Activity.Where(a => (long)a["ts"]! > since).Select(a => a.DeepClone()).ToList() });
        });

        // Identity
        app.MapPost("/v1/identity/guest", async (HttpRequest r) =>
        {
            var dev = Str(await Body(r), "device_id").Trim();
            if (dev == "") return Err(400, "device_id required");
            lock (s.Gate)
            {
                if (!s.Accounts.TryGetValue(dev, out var a))
                    s.Accounts[dev] = a = new Account { AccountId = "acc-" + Token(6), DeviceId = dev, SessionId = "ses-" + Token(6), Token = Token(24) };
                return J(new { data = Session(a) });
            }
        });
        app.MapPost("/v1/identity/upgrade", async (HttpRequest r) =>
        {
            var b = await Body(r);
            var auth = r.Headers.Authorization.ToString();
            var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : "";
            string name = Str(b, "display_name").Trim(), email = Str(b, "email").Trim(), phone = Str(b, "phone").Trim(), pw = Str(b, "password");
            lock (s.Gate)
            {
                var a = s.Accounts.Values.FirstOrDefault(x => token != "" && x.Token == token);
                if (a is null) return Err(401, "unauthorized");
                if (name.Length is 0 or > 80) return Err(400, "invalid name");
                if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[a-z]{2,}$", RegexOptions.IgnoreCase)) return Err(400, "invalid email");
                if (!Regex.IsMatch(phone, @"^\+?[0-9]{8,16}$")) return Err(400, "invalid phone");
                if (pw.Length > 0 && pw.Length is < 8 or > 72) return Err(400, "invalid password");
                if (s.Accounts.Values.Any(x => x != a && (x.Email.Equals(email, StringComparison.OrdinalIgnoreCase) || x.Phone == phone)))
                    return Err(409, "already_taken");
                (a.Type, a.Name, a.Email, a.Phone) = ("member", name, email, phone);
                a.HasPassword |= pw.Length > 0;
                const string abc = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
                var code = string.Join("-", Enumerable.Range(0, 3).Select(_ => new string(RandomNumberGenerator.GetItems<char>(abc, 4))));
                return J(new { data = new { session = Session(a), recovery_code = code } });
            }
        });

        // Admission
        app.MapPost("/api/admission/presence", async (HttpRequest r) =>
        {
            var b = await Body(r);
            lock (s.Gate)
            {
                if (Str(b, "device_id").Trim() is { Length: > 0 } dev) s.Presence[dev] = (Str(b, "role"), DateTime.UtcNow);
                return J(Stats(s, r));
            }
        });
        app.MapPost("/api/admission/presence/leave", async (HttpRequest r) =>
        {
            var dev = Str(await Body(r), "device_id").Trim();
            lock (s.Gate) s.Presence.Remove(dev);
            return J(new { ok = true });
        });
        app.MapGet("/api/admission/stats", (HttpRequest r) => { lock (s.Gate) return J(Stats(s, r)); });
        app.MapGet("/api/visitor-countries/live", (HttpRequest r) =>
        {
            lock (s.Gate)
            {
                s.Sweep();
                return J(new { items = s.Countries().Take(Limit(r, 12)).Select(c => new { code = c.Code, name = c.Name, online = c.Online, unique = c.Online, flag = Img(r, "flag", c.Code) }).ToList() });
            }
        });
        app.MapPost("/api/admission/watch", async (HttpRequest r) =>
        {
            var b = await Body(r);
            var dev = Str(b, "device_id").Trim();
            lock (s.Gate)
            {
                s.Sweep();
                if (s.Paused) return Fail("Watching is paused right now.");
                if (s.Find(Str(b, "event_slug")) is not { HasStream: true } e) return Fail("This match has no stream.");
                var t = dev == "" ? null : s.Tickets.FirstOrDefault(x => x.Device == dev && x.Slug == e.Slug);
                if (t is null)
                {
                    var status = s.Admitted < s.GlobalMax ? "admitted" : "queued";
                    if (status == "queued" && s.Queued >= s.QueueMax) return Fail("The queue is full.");
                    s.Tickets.Add(t = new Ticket { Id = "t-" + Token(8), Device = dev, Slug = e.Slug, Status = status });
                }
                t.Seen = DateTime.UtcNow;
                return J(new { ok = true, ticket = s.TicketOut(t) });
            }
        });
        app.MapGet("/api/admission/ticket/{id}", (string id) =>
        {
            lock (s.Gate)
            {
                s.Sweep();
                if (s.Tickets.FirstOrDefault(x => x.Id == id) is not { } t) return Fail("Your ticket expired.");
                if (t.Status == "queued") t.Seen = DateTime.UtcNow;
                return J(new { ok = true, ticket = s.TicketOut(t) });
            }
        });
        app.MapPost("/api/admission/ticket/{id}/heartbeat", (string id) =>
        {
            lock (s.Gate)
            {
                s.Sweep();
                if (s.Tickets.FirstOrDefault(x => x.Id == id) is not { } t) return Err(404, "ticket not found");
                t.Seen = DateTime.UtcNow;
                return J(new { ok = true });
            }
        });
        app.MapPost("/api/admission/ticket/{id}/leave", (string id) =>
        {
            lock (s.Gate) s.Tickets.RemoveAll(x => x.Id == id);
            return J(new { ok = true });
        });

        // Images
        app.MapGet("/img/{kind}/{file}", (string kind, string file) =>
        {
            if (!file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) return Results.NotFound();
            var key = file[..^4];
            string? color;
            lock (s.Gate) color = s.AdColors.GetValueOrDefault(key);
            var png = kind switch
            {
                "logo" => images.GetOrAdd("logo/" + key, _ => Png.Logo(key)),
                "flag" => images.GetOrAdd("flag/" + key, _ => Png.Flag(key)),
                "ad" when color is not null => images.GetOrAdd("ad/" + key, _ => Png.Ad(color)),
                _ => null,
            };
            return png is null ? Results.NotFound() : Results.Bytes(png, "image/png");
        });

        // Admin
        app.MapPost("/admin/events/{slug}", async (string slug, HttpRequest r) =>
        {
            var b = await Body(r);
            lock (s.Gate)
            {
                if (s.Find(slug) is not { } e) return Err(404, "event not found");
                if (Str(b, "status") is { Length: > 0 } st && st != e.Status) { e.Status = st; s.Log("status", e, "status", st); }
                if (b["has_stream"] is JsonValue hv && hv.TryGetValue<bool>(out var hs) && hs != e.HasStream)
                {
                    e.HasStream = hs;
                    if (hs && e.StreamKey == "") e.StreamKey = "k-" + e.Id;
                    if (hs && e.Channel == "") e.Channel = "Channel " + e.Id;
                    s.Log("has_stream", e, "has_stream", hs);
                }
                var d = Item(e, r, true);
                d["channel_name"] = e.Channel;
                return J(new { data = d });
            }
        });
        app.MapPost("/admin/admission", async (HttpRequest r) =>
        {
            var b = await Body(r);
            lock (s.Gate)
            {
                s.Paused = Bool(b, "paused", s.Paused); s.CanWatch = Bool(b, "can_watch", s.CanWatch); s.GlobalMax = Int(b, "global_max", s.GlobalMax);
                return J(new { data = new { paused = s.Paused, can_watch = s.CanWatch, global_max = s.GlobalMax, queue_max = s.QueueMax } });
            }
        });
        app.MapPost("/admin/policy", async (HttpRequest r) =>
        {
            var b = await Body(r);
            lock (s.Gate) { Merge(s.Policy, b); return J(new { data = s.Policy.DeepClone() }); }
        });
        app.MapGet("/admin/state", () =>
        {
            lock (s.Gate)
            {
                s.Sweep();
                return J(new
                {
                    requests = s.Events.ToDictionary(e => e.Slug, e => e.Requests),
                    clicks = new Dictionary<string, int>(s.Clicks),
                    tickets = s.Tickets.Select(t => new { ticket_id = t.Id, event_slug = t.Slug, device_id = t.Device, status = t.Status }).ToList(),
                });
            }
        });
    }

    static object Session(Account a) => new
    {
        account_id = a.AccountId, device_id = a.DeviceId, session_id = a.SessionId, session_token = a.Token, account_type = a.Type,
        display_name = a.Name, email = a.Email, phone = a.Phone, has_password = a.HasPassword,
    };
}
