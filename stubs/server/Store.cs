// In-memory state of the stand-in server (events, ads, admission, accounts, activity), loaded from the JSON data file. Not the real service.
using System.Text.Json.Nodes;

namespace BelveDex.Stubs;

sealed class Ev
{
    public string Id = "", Slug = "", Title = "", Status = "", Sport = "", SportSlug = "", StartsAt = "", Tournament = "", Competition = "",
        Venue = "", City = "", Season = "", Round = "", Format = "", Home = "", Away = "", HomeScore = "", AwayScore = "", StreamKey = "", Channel = "";
    public bool HasStream;
    public int BaseRequests;
    public readonly HashSet<string> Requesters = [];
    public int Requests => BaseRequests + Requesters.Count;
    public bool Is(params string[] s) => s.Contains(Status, StringComparer.OrdinalIgnoreCase);
    public bool Live => Is("live");
    public bool Upcoming => Is("upcoming", "scheduled");
    public bool Finished => Is("completed", "result", "cancelled");
}

sealed class Ticket { public string Id = "", Device = "", Slug = "", Status = "queued"; public DateTime Seen; }

sealed class Account
{
    public string AccountId = "", DeviceId = "", SessionId = "", Token = "", Type = "guest", Name = "Guest", Email = "", Phone = "";
    public bool HasPassword;
}

sealed record Visitor(string Code, string Name, int Online);

sealed record Server(string Code, string Name, int Max);

sealed class Store
{
    public static readonly TimeSpan Quiet = TimeSpan.FromSeconds(30);
    public readonly object Gate = new();
    public readonly List<Ev> Events = [];
    public JsonObject WatchBreak = [], Banners = [], Ads = [], Policy = [];
    public readonly Dictionary<string, string> AdColors = [];
    public readonly Dictionary<string, int> Clicks = [];
    public bool Paused, CanWatch = true;
    public int GlobalMax = 2, QueueMax = 20;
    public string LocalCountry = "BD";
    public readonly List<Server> Servers = [];
    public readonly List<Visitor> Visitors = [];
    public readonly Dictionary<string, (string Role, DateTime Seen)> Presence = [];
    public readonly List<Ticket> Tickets = [];
    public readonly Dictionary<string, Account> Accounts = [];
    public readonly List<JsonObject> Activity = [];
    long lastTs;

    public static Store Load(string path)
    {
        var root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? [];
        var s = new Store();
        var now = DateTime.UtcNow;
        foreach (var n in root["events"] as JsonArray ?? [])
        {
            var e = new Ev
            {
                Id = Str(n, "id"), Slug = Str(n, "slug"), Title = Str(n, "title"), Status = Str(n, "status"), Sport = Str(n, "sport_name"),
                SportSlug = Str(n, "sport_slug"), Tournament = Str(n, "tournament_name"), Competition = Str(n, "competition_name"),
                Venue = Str(n, "venue_name"), City = Str(n, "venue_city"), Season = Str(n, "season_label"), Round = Str(n, "round"),
                Format = Str(n, "match_format"), Home = Str(n, "home"), Away = Str(n, "away"), HomeScore = Str(n, "home_score"),
                AwayScore = Str(n, "away_score"), HasStream = Bool(n, "has_stream"), StreamKey = Str(n, "stream_key"),
                Channel = Str(n, "channel_name"), BaseRequests = Int(n, "request_count"),
                StartsAt = now.AddMinutes(Int(n, "starts_in_min")).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
            };
            if (e.Title == "") e.Title = $"{e.Home} vs {e.Away}";
            s.Events.Add(e);
        }
        s.WatchBreak = root["watch_break"] as JsonObject ?? [];
        s.Banners = root["app_banners"] as JsonObject ?? [];
        s.Ads = root["ads"] as JsonObject ?? [];
        s.Policy = root["policy"] as JsonObject ?? [];
        foreach (var ad in new[] { s.WatchBreak["ad"], s.Banners["windows_a"], s.Banners["windows_b"] }.Concat(s.Ads.Select(kv => kv.Value)))
            if (Str(ad, "id") is { Length: > 0 } id) s.AdColors[id] = Str(ad, "color");
        var adm = root["admission"];
        s.Paused = Bool(adm, "paused"); s.CanWatch = Bool(adm, "can_watch", true);
        s.GlobalMax = Int(adm, "global_max", 2); s.QueueMax = Int(adm, "queue_max", 20);
        s.LocalCountry = Str(adm, "local_country") is { Length: 2 } lc ? lc.ToUpperInvariant() : "BD";
        foreach (var n in adm?["servers"] as JsonArray ?? [])
            s.Servers.Add(new(Str(n, "code"), Str(n, "name") is { Length: > 0 } nm ? nm : Str(n, "code"), Int(n, "max")));
        foreach (var n in root["visitors"] as JsonArray ?? [])
            s.Visitors.Add(new(Str(n, "code").ToUpperInvariant(), Str(n, "name"), Int(n, "online")));
        return s;
    }

    public Ev? Find(string? slugOrId) => string.IsNullOrWhiteSpace(slugOrId) ? null
        : Events.FirstOrDefault(e => e.Slug.Equals(slugOrId, StringComparison.OrdinalIgnoreCase)) ?? Events.FirstOrDefault(e => e.Id == slugOrId);

    public void Log(string type, Ev e, string key, JsonNode? value)
    {
        lastTs = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), lastTs + 1);
        Activity.Add(new JsonObject { ["ts"] = lastTs, ["type"] = type, ["event_id"] = e.Id, ["event_slug"] = e.Slug, [key] = value });
    }

    // Drops quiet presence and tickets, then promotes queued tickets into free seats.
    public void Sweep()
    {
        var cut = DateTime.UtcNow - Quiet;
        foreach (var k in Presence.Where(p => p.Value.Seen < cut).Select(p => p.Key).ToList()) Presence.Remove(k);
        Tickets.RemoveAll(t => t.Seen < cut);
        foreach (var t in Tickets.Where(t => t.Status == "queued").ToList())
        {
            if (Admitted >= GlobalMax) break;
            t.Status = "admitted";
        }
    }

    public int Admitted => Tickets.Count(t => t.Status == "admitted");
    public int Queued => Tickets.Count(t => t.Status == "queued");

    public object TicketOut(Ticket t)
    {
        var queued = Tickets.Where(x => x.Status == "queued").ToList();
        return new { ticket_id = t.Id, status = t.Status, position = t.Status == "queued" ? queued.IndexOf(t) + 1 : 0, queue_size = queued.Count };
    }

    public List<Visitor> Countries()
    {
        var list = Visitors.ToList();
        if (Presence.Count > 0)
        {
            var i = list.FindIndex(v => v.Code == LocalCountry);
            if (i >= 0) list[i] = list[i] with { Online = list[i].Online + Presence.Count };
            else list.Add(new(LocalCountry, LocalCountry, Presence.Count));
        }
        return [.. list.OrderByDescending(v => v.Online)];
    }

    public static string Str(JsonNode? n, string k) => (n as JsonObject)?[k] is JsonValue v
        ? v.TryGetValue<string>(out var s) ? s : v.ToJsonString() : "";
    public static bool Bool(JsonNode? n, string k, bool def = false) => (n as JsonObject)?[k] is JsonValue v && v.TryGetValue<bool>(out var b) ? b : def;
    public static int Int(JsonNode? n, string k, int def = 0) => (n as JsonObject)?[k] is JsonValue v && v.TryGetValue<int>(out var i) ? i : def;
}
