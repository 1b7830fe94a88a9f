/*
 * Talks to two JSON back ends: the caller-supplied content API for event lists and stream keys,
 * and the configured hub for channel names, match requests and ads. Each fetch goes through
 * HttpJson, unwraps an optional "data" envelope and maps objects into MatchEvent or small ad
 * models. Parse and ParseRequest share the channel-name and date helpers, and they finish each
 * event by calling TickClock. The event lists, the request board, request counts and posting a
 * request let exceptions reach the caller. The stream-key, channel-name and ad methods log
 * failures and return empty or default values instead.
 */
using System.Text;
using System.Text.Json;
using BelveDex.Win.Models;

namespace BelveDex.Win.Services;

public sealed class ContentClient
{
    /// <summary>
    /// Read from AppState config on every access, so a changed hub base takes effect on the next
    /// call. The trailing slash is trimmed because every path appended below starts with "/".
    /// </summary>
    private static string Hub => AppState.Current.Config.HubBase.TrimEnd('/');

    /// <summary>
    /// The three list methods differ only in the kind segment passed to PageAsync, and none of them
    /// catches request failures.
    /// </summary>
    public async Task<List<MatchEvent>> LiveAsync(string apiBase) => await PageAsync(apiBase, "live").ConfigureAwait(false);
    public async Task<List<MatchEvent>> UpcomingAsync(string apiBase) => await PageAsync(apiBase, "upcoming").ConfigureAwait(false);
    public async Task<List<MatchEvent>> ResultsAsync(string apiBase) => await PageAsync(apiBase, "results").ConfigureAwait(false);

    private static async Task<List<MatchEvent>> PageAsync(string apiBase, string kind)
    {
        // Only the first page of up to 40 items is requested; nothing here follows further pages.
        using var doc = await HttpJson.GetAsync(apiBase.TrimEnd('/') + "/v1/content/" + kind + "?page=1&limit=40").ConfigureAwait(false);
        var list = new List<MatchEvent>();
        // A missing or non-array "data" yields an empty list rather than an error.
        if (!doc.RootElement.TryGetProperty("data", out var data) || data.ValueKind != JsonValueKind.Array) return list;
        foreach (var o in data.EnumerateArray())
        {
            var ev = Parse(o);
            // Events without a slug or title are dropped, so every returned event has both.
            if (!string.IsNullOrWhiteSpace(ev.Slug) && !string.IsNullOrWhiteSpace(ev.Title)) list.Add(ev);
        }
        return list;
    }

    /// <summary>
    /// Fetch the freshest stream key for an event (the public event object
    /// nests the active channel under `channels[]`, so the list endpoint can
    /// return a stale key the user can't connect to).
    /// </summary>
    public async Task<string> EventStreamAsync(string apiBase, string slug)
    {
        // A null slug becomes empty, and a blank slug returns "" without sending any request.
        slug = (slug ?? "").Trim();
        if (slug.Length == 0) return "";
        try
        {
            // EscapeDataString keeps a slug containing "/" or spaces as a single path segment.
            using var doc = await HttpJson.GetAsync(apiBase.TrimEnd('/') + "/v1/content/events/" + Uri.EscapeDataString(slug)).ConfigureAwait(false);
            // Accepts both an enveloped object and a bare event object.
            var root = doc.RootElement.TryGetProperty("data", out var d) ? d : doc.RootElement;
            return StreamKeyOf(root);
        }
        catch (Exception ex) { AppLog.Error("event-stream", ex); return ""; }
    }

    /// <summary>
    /// The CHANNEL NAME to show in the card footer (NOT the stream_key — the
    /// stream_key is a long media-server token used only to connect).  The
    /// content API now exposes a friendly `channel_name`; older shapes carried
    /// it under `channels[0].name`.
    /// </summary>
    static string ChannelNameOf(JsonElement obj)
    {
        // Precedence is channel_name, then channel, then the channels array, and finally the
        // top-level stream_key. For example, {channel:"",
        // channels:[{name:"B"},{name:"C",is_primary:true}]} yields "C".
        foreach (var key in new[] { "channel_name", "channel" })
        {
            var v = HttpJson.Str(obj, key).Trim();
            if (v.Length > 0) return v;
        }
        if (obj.TryGetProperty("channels", out var ch) && ch.ValueKind == JsonValueKind.Array)
        {
            string first = "";
            foreach (var c in ch.EnumerateArray())
            {
                var n = HttpJson.Str(c, "name").Trim();
                // A channel with no name falls back to its own stream_key, so the footer can show
                // a key rather than nothing.
                if (n.Length == 0) n = HttpJson.Str(c, "stream_key").Trim();
                if (n.Length == 0) continue;
                // A primary channel wins immediately. Otherwise the first non-empty value is kept
                // and returned after the loop.
                if (HttpJson.Bool(c, "is_primary")) return n;
                if (first.Length == 0) first = n;
            }
            // If the array exists but every entry is blank, control falls through to the top-level
            // stream_key.
            if (first.Length > 0) return first;
        }
        return HttpJson.Str(obj, "stream_key").Trim();
    }

    /// <summary>
    /// Builds a case-insensitive lookup from event id or slug to channel name, using the hub's
    /// public live and upcoming lists.
    /// </summary>
    public async Task<Dictionary<string, string>> ChannelNamesAsync()
    {
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var kind in new[] { "live", "upcoming" })
        {
            // Each kind has its own try, so a failing live fetch still lets the upcoming entries
            // be added.
            try
            {
                using var doc = await HttpJson.GetAsync(
                    Hub + "/v1/public/events/" + kind + "?page=1&limit=40").ConfigureAwait(false);
                if (!doc.RootElement.TryGetProperty("data", out var data) || data.ValueKind != JsonValueKind.Array) continue;
                foreach (var o in data.EnumerateArray())
                {
                    var name = ChannelNameOf(o);
                    if (name.Length == 0) continue;
                    var id = HttpJson.Str(o, "id").Trim();
                    var slug = HttpJson.Str(o, "slug").Trim();
                    // Both id and slug map to the same name so callers can look up by either.
                    // Upcoming entries overwrite live ones that share a key.
                    if (id.Length > 0) map[id] = name;
                    if (slug.Length > 0) map[slug] = name;
                }
            }
            catch (Exception ex) { AppLog.Error("channel-names:" + kind, ex); }
        }
        return map;
    }

    /// <summary>
    /// A non-blank top-level stream_key wins and is trimmed. Otherwise the channels array is
    /// searched with the same primary-then-first rule as ChannelNameOf.
    /// </summary>
    static string StreamKeyOf(JsonElement obj)
    {
        var key = HttpJson.Str(obj, "stream_key");
        if (!string.IsNullOrWhiteSpace(key)) return key.Trim();
        if (obj.TryGetProperty("channels", out var ch) && ch.ValueKind == JsonValueKind.Array)
        {
            string first = "";
            foreach (var c in ch.EnumerateArray())
            {
                var k = HttpJson.Str(c, "stream_key").Trim();
                if (k.Length == 0) continue;
                if (HttpJson.Bool(c, "is_primary")) return k;
                if (first.Length == 0) first = k;
            }
            // Unlike ChannelNameOf, an existing channels array ends the search here. If no channel
            // has a key, the result is "" with no further fallback.
            return first;
        }
        return "";
    }

    static MatchEvent Parse(JsonElement obj)
    {
        // HasStreamSpecified records whether has_stream is present at all, so consumers can tell
        // an absent flag from false. WhenText is the formatted starts_at.
        var ev = new MatchEvent
        {
            Id = HttpJson.Str(obj, "id"), Slug = HttpJson.Str(obj, "slug"),
            Title = HttpJson.Str(obj, "title"), Status = HttpJson.Str(obj, "status"),
            Sport = HttpJson.Str(obj, "sport_name"), SportSlug = HttpJson.Str(obj, "sport_slug"),
            StartsAt = HttpJson.Str(obj, "starts_at"),
            HomeScore = HttpJson.Str(obj, "home_score"), AwayScore = HttpJson.Str(obj, "away_score"),
            HasStreamSpecified = obj.TryGetProperty("has_stream", out _),
            HasStream = HttpJson.Bool(obj, "has_stream"),
            StreamKey = StreamKeyOf(obj),
            ChannelName = ChannelNameOf(obj),
            Tournament = HttpJson.Str(obj, "tournament_name"),
            Competition = HttpJson.Str(obj, "competition_name"),
            Venue = HttpJson.Str(obj, "venue_name"), City = HttpJson.Str(obj, "venue_city"),
            Poster = HttpJson.Str(obj, "poster_path"), WhenText = FormatWhen(HttpJson.Str(obj, "starts_at")),
            RequestCount = HttpJson.Int(obj, "request_count")
        };
        // Team entries whose side is neither "home" nor "away" are ignored. A later entry for the
        // same side overwrites an earlier one.
        if (obj.TryGetProperty("teams", out var teams) && teams.ValueKind == JsonValueKind.Array)
        {
            foreach (var t in teams.EnumerateArray())
            {
                var side = HttpJson.Str(t, "side");
                var name = HttpJson.Str(t, "name");
                var logo = HttpJson.Str(t, "logo_path");
                if (side == "home") { ev.Home = name; ev.HomeLogo = logo; }
                else if (side == "away") { ev.Away = name; ev.AwayLogo = logo; }
            }
        }
        ev.Format = HttpJson.Str(obj, "match_format");
        ev.Season = HttpJson.Str(obj, "season_label");
        ev.Round = HttpJson.Str(obj, "round");
        // Session/innings label or status note enrich the
        // SPORT CHAIN line (Season · Round · Format · Sport).
        var session = HttpJson.Str(obj, "session_label");
        // session_label takes priority; status_note is used only when the session label is blank.
        if (string.IsNullOrWhiteSpace(session)) session = HttpJson.Str(obj, "status_note");
        if (!string.IsNullOrWhiteSpace(session))
        {
            // The session is appended unless Round already contains it, ignoring case. For
            // example, Round "Final" with session "Day 2" becomes "Final • Day 2", while Round
            // "Day 2 of 5" with session "day 2" stays as it is.
            if (string.IsNullOrWhiteSpace(ev.Round)) ev.Round = session;
            else if (!ev.Round.Contains(session, StringComparison.OrdinalIgnoreCase))
                ev.Round = string.IsNullOrWhiteSpace(ev.Round) ? session : ev.Round + " • " + session;
        }
        var chain = new List<string>();
        if (!string.IsNullOrWhiteSpace(ev.Season)) chain.Add(ev.Season);
        if (!string.IsNullOrWhiteSpace(ev.Round)) chain.Add(ev.Round);
        if (!string.IsNullOrWhiteSpace(ev.Format)) chain.Add(ev.Format);
        if (!string.IsNullOrWhiteSpace(ev.Sport)) chain.Add(ev.Sport);
        // Blank parts are skipped, and case-insensitive Distinct keeps the first of any repeats.
        // For example, Season "2nd", Round "Final", Format "T20", Sport "t20" gives "2nd · Final ·
        // T20".
        ev.ChainText = string.Join(" · ", chain.Distinct(StringComparer.OrdinalIgnoreCase));
        // Called last, once every field above has been filled in.
        ev.TickClock(true);
        return ev;
    }

    /// <summary>
    /// Read-only match requests board from `/api/match-requests`.
    /// Rows without a real event link are skipped — they can't be opened.
    /// </summary>
    public async Task<List<MatchEvent>> RequestsAsync()
    {
        // Uses the hub rather than an apiBase, and any request or parse failure propagates.
        using var doc = await HttpJson.GetAsync(Hub + "/api/match-requests?limit=40").ConfigureAwait(false);
        var list = new List<MatchEvent>();
        if (!doc.RootElement.TryGetProperty("data", out var data) || data.ValueKind != JsonValueKind.Array) return list;
        foreach (var o in data.EnumerateArray())
        {
            var req = ParseRequest(o);
            // Rows are kept only when they have an event slug and a title (given or built from
            // team names); rows without a real event link can't be opened.
            if (!string.IsNullOrWhiteSpace(req.Slug) && !string.IsNullOrWhiteSpace(req.Title)) list.Add(req);
        }
        return list;
    }

    /// <summary>
    /// Per-match request counts keyed by event id and slug, taken from
    /// /api/match-requests. Read-only.
    /// </summary>
    public async Task<Dictionary<string, int>> RequestCountsAsync()
    {
        // Built on RequestsAsync, so the same row filtering applies and its exceptions propagate.
        // Rows with a count of zero or less are left out, and each count is keyed by both id and
        // slug.
        var map = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        foreach (var e in await RequestsAsync().ConfigureAwait(false))
        {
            if (e.RequestCount <= 0) continue;
            if (!string.IsNullOrWhiteSpace(e.Id)) map[e.Id] = e.RequestCount;
            if (!string.IsNullOrWhiteSpace(e.Slug)) map[e.Slug] = e.RequestCount;
        }
        return map;
    }

    /// <summary>
    /// Public match request via `POST /api/match-requests`, tagged with the
    /// device id.  Returns the match's current request total.
    /// </summary>
    public async Task<int> RequestMatchAsync(string eventId, string eventSlug, string deviceId)
    {
        // The anonymous object's property names are serialized as written, giving snake_case JSON
        // keys.
        var payload = JsonSerializer.Serialize(new { event_id = eventId, event_slug = eventSlug, device_id = deviceId });
        using var req = new HttpRequestMessage(HttpMethod.Post, Hub + "/api/match-requests");
        req.Content = new StringContent(payload, Encoding.UTF8, "application/json");
        // The device id is also sent as a header, but only when it is non-blank.
        // TryAddWithoutValidation skips header format checks.
        if (!string.IsNullOrWhiteSpace(deviceId)) req.Headers.TryAddWithoutValidation("X-Device-Id", deviceId);
        // Sends through the shared HttpJson.Client directly so the custom header can be attached.
        using var res = await HttpJson.Client.SendAsync(req).ConfigureAwait(false);
        var text = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
        // Any non-success status throws, carrying the numeric code and the response body.
        if (!res.IsSuccessStatusCode) throw new HttpRequestException($"HTTP {(int)res.StatusCode} {text}");
        // An empty success body is parsed as "{}", so the count falls back to its default.
        using var doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(text) ? "{}" : text);
        var root = doc.RootElement.TryGetProperty("data", out var d) ? d : doc.RootElement;
        // A missing count defaults to 1, and any value is raised to at least 1; for example, 0 or
        // -3 becomes 1.
        return Math.Max(1, HttpJson.Int(root, "request_count", 1));
    }

    static MatchEvent ParseRequest(JsonElement o)
    {
        // Request rows carry flat, prefixed keys (home_name, event_id and so on) instead of the
        // nested teams array that Parse reads.
        var home = HttpJson.Str(o, "home_name");
        var away = HttpJson.Str(o, "away_name");
        var title = HttpJson.Str(o, "event_title");
        if (string.IsNullOrWhiteSpace(title))
            title = string.Join(" vs ", new[] { home, away }.Where(s => !string.IsNullOrWhiteSpace(s)));
        var status = HttpJson.Str(o, "event_status");
        if (string.IsNullOrWhiteSpace(status)) status = HttpJson.Str(o, "status");
        // Pending and approved requests display as upcoming. A blank status also becomes
        // "upcoming" below.
        if (status == "pending" || status == "approved") status = "upcoming";
        // StreamKey is left unset here, unlike in Parse, and the team logos come from flat keys.
        var ev = new MatchEvent
        {
            Id = HttpJson.Str(o, "event_id"),
            Slug = HttpJson.Str(o, "event_slug"),
            Title = title, Status = string.IsNullOrWhiteSpace(status) ? "upcoming" : status,
            Sport = HttpJson.Str(o, "sport_name"), SportSlug = HttpJson.Str(o, "sport_slug"),
            StartsAt = HttpJson.Str(o, "starts_at"),
            HasStreamSpecified = o.TryGetProperty("has_stream", out _),
            HasStream = HttpJson.Bool(o, "has_stream"),
            ChannelName = ChannelNameOf(o),
            Tournament = HttpJson.Str(o, "tournament_name"),
            Competition = HttpJson.Str(o, "competition_name"),
            Venue = HttpJson.Str(o, "venue_name"), City = HttpJson.Str(o, "venue_city"),
            Home = home, Away = away,
            HomeLogo = HttpJson.Str(o, "home_logo_path"), AwayLogo = HttpJson.Str(o, "away_logo_path"),
            WhenText = FormatWhen(HttpJson.Str(o, "starts_at")),
            RequestCount = HttpJson.Int(o, "request_count")
        };
        ev.TickClock(true);
        return ev;
    }

    static string FormatWhen(string raw)
    {
        // Blank input gives "", and text that doesn't parse as a date is returned unchanged.
        if (string.IsNullOrWhiteSpace(raw)) return "";
        if (!DateTimeOffset.TryParse(raw, out var dt)) return raw;
        try
        {
            // Converts to the "Bangladesh Standard Time" system zone. If lookup or conversion
            // throws, the parsed value keeps its own offset.
            var tz = TimeZoneInfo.FindSystemTimeZoneById("Bangladesh Standard Time");
            dt = TimeZoneInfo.ConvertTime(dt, tz);
        }
        catch { /* keep local */ }
        // Produces the weekday, day, abbreviated month and 24-hour time, using the current culture
        // for names.
        return dt.ToString("ddd d MMM, HH:mm");
    }

    /// <summary>Pre-roll ad break on /watch — an empty image means no creative.</summary>
    public sealed class WatchBreak
    {
        /// <summary>
        /// These defaults are what WatchBreakAsync returns when the fetch fails: enabled, 12
        /// seconds, countdown shown, click required and no skipping.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public int DurationSec { get; set; } = 12;
        public bool SkipAllowed { get; set; }
        public bool ShowCountdown { get; set; } = true;
        public bool RequireClick { get; set; } = true;
        public string Image { get; set; } = "";
        public string ClickUrl { get; set; } = "";
        public string Html { get; set; } = "";
        public string AdId { get; set; } = "";
    }

    public enum AppBannerSource { None, Url, Html }

    public sealed class AppBannerCreative
    {
        /// <summary>
        /// An image takes priority over HTML; with neither, the source is None.
        /// </summary>
        public AppBannerSource Source => Image.Length > 0 ? AppBannerSource.Url : Html.Length > 0 ? AppBannerSource.Html : AppBannerSource.None;
        public string ImageURL => Image;
        public string HtmlContent => Html;
        public string LinkURL => ClickUrl;
        public string Image { get; set; } = "";
        public string ClickUrl { get; set; } = "";
        public string Html { get; set; } = "";
        /// <summary>
        /// True when the image or click URL starts with "http", or when the HTML is non-blank, so a
        /// click URL alone counts as content.
        /// </summary>
        public bool HasContent => Image.StartsWith("http", StringComparison.OrdinalIgnoreCase)
            || !string.IsNullOrWhiteSpace(Html)
            || ClickUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase);
    }

    public sealed class AppBanners
    {
        /// <summary>
        /// Defaults are enabled with two empty creatives, which is what a failed AppBannersAsync
        /// returns.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public bool WindowsEnabled { get; set; } = true;
        public AppBannerCreative WindowsA { get; set; } = new();
        public AppBannerCreative WindowsB { get; set; } = new();
    }

    public async Task<WatchBreak> WatchBreakAsync()
    {
        // Fields are filled one by one, so an exception partway through leaves the earlier values
        // in place.
        var br = new WatchBreak();
        try
        {
            using var doc = await HttpJson.GetAsync(
                Hub + "/v1/public/ads/watch-break?device=desktop&page=/watch").ConfigureAwait(false);
            var data = doc.RootElement.TryGetProperty("data", out var d) ? d : doc.RootElement;
            br.Enabled = HttpJson.Bool(data, "enabled", true);
            br.DurationSec = HttpJson.Int(data, "duration_sec", 12);
            // Duration is clamped to 3–60 seconds; for example, 1 becomes 3 and 90 becomes 60.
            if (br.DurationSec < 3) br.DurationSec = 3;
            if (br.DurationSec > 60) br.DurationSec = 60;
            br.SkipAllowed = HttpJson.Bool(data, "skip_allowed");
            br.ShowCountdown = HttpJson.Bool(data, "show_countdown", true);
            br.RequireClick = HttpJson.Bool(data, "require_click", true);
            // The creative is read from a nested "ad" object when present, otherwise from data
            // itself.
            var ad = data.TryGetProperty("ad", out var a) ? a : data;
            // The first key whose value starts with "http" wins, so relative image paths are
            // skipped.
            foreach (var key in new[] { "image_path", "image", "image_url", "creative_url", "src", "url" })
            {
                var img = HttpJson.Str(ad, key);
                if (img.StartsWith("http", StringComparison.OrdinalIgnoreCase)) { br.Image = img; break; }
            }
            // click_url is normalized through HttpUrl, and "click" is tried only when that result
            // is empty.
            br.ClickUrl = HttpUrl(HttpJson.Str(ad, "click_url"));
            if (string.IsNullOrWhiteSpace(br.ClickUrl)) br.ClickUrl = HttpUrl(HttpJson.Str(ad, "click"));
            br.Html = HttpJson.Str(ad, "creative_html");
            br.AdId = HttpJson.Str(ad, "id");
        }
        catch (Exception ex) { AppLog.Error("watch-break", ex); }
        return br;
    }

    /// <summary>Only accept safe HTTP(S) landing URLs (admin may store bare host or //host).</summary>
    public static string HttpUrl(string raw)
    {
        var s = (raw ?? "").Trim();
        if (s.Length == 0) return "";
        if (s.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
            s.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) return s;
        if (s.StartsWith("//")) return "https:" + s;
        if (s.Contains('.') && !s.Contains(' ') && !s.Contains('\\'))
            return "https://" + s.TrimStart('/');
        return "";
    }

    public async Task RecordWatchBreakClickAsync(string adId)
    {
        try
        {
            // Quotes are stripped from the id before it is spliced into hand-built JSON. The
            // response is disposed unread, and failures are only logged.
            var payload = "{\"ad_id\":\"" + adId.Replace("\"", "") + "\"}";
            using var doc = await HttpJson.PostAsync(
                Hub + "/v1/public/ads/watch-break/click", payload).ConfigureAwait(false);
        }
        catch (Exception ex) { AppLog.Error("watch-break-click", ex); }
    }

    public async Task<AppBanners> AppBannersAsync()
    {
        var banners = new AppBanners();
        try
        {
            using var doc = await HttpJson.GetAsync(
                Hub + "/v1/public/ads/app-banners?device=windows").ConfigureAwait(false);
            var data = doc.RootElement.TryGetProperty("data", out var d) ? d : doc.RootElement;
            banners.Enabled = HttpJson.Bool(data, "enabled", true);
            banners.WindowsEnabled = HttpJson.Bool(data, "windows_enabled", true);
            // The two creatives are parsed independently, so one slot can be empty while the other
            // is filled.
            banners.WindowsA = ParseAppCreative(data, "windows_a");
            banners.WindowsB = ParseAppCreative(data, "windows_b");
        }
        catch (Exception ex) { AppLog.Error("app-banners", ex); }
        return banners;
    }

    static AppBannerCreative ParseAppCreative(JsonElement data, string key)
    {
        var c = new AppBannerCreative();
        // A missing or null slot gives an empty creative, whose Source is None and HasContent is
        // false.
        if (!data.TryGetProperty(key, out var a) || a.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null) return c;
        foreach (var imgKey in new[] { "image_path", "image", "image_url", "creative_url", "src", "url" })
        {
            var img = HttpJson.Str(a, imgKey);
            if (img.StartsWith("http", StringComparison.OrdinalIgnoreCase)) { c.Image = img; break; }
        }
        // The click URL is stored as read, without passing through HttpUrl.
        c.ClickUrl = HttpJson.Str(a, "click_url");
        if (string.IsNullOrWhiteSpace(c.ClickUrl)) c.ClickUrl = HttpJson.Str(a, "click");
        c.Html = HttpJson.Str(a, "creative_html");
        return c;
    }

    /// <summary>
    /// Returns null when no image URL is found or the request fails.
    /// </summary>
    public async Task<string?> AdImageAsync(string zone)
    {
        try
        {
            using var doc = await HttpJson.GetAsync(
                Hub + "/v1/public/ads?zone=" + Uri.EscapeDataString(zone)).ConfigureAwait(false);
            var data = doc.RootElement.TryGetProperty("data", out var d) ? d : doc.RootElement;
            var ad = data.TryGetProperty("ad", out var a) ? a : data;
            // For each key, the nested ad is checked before data, so key order outranks location;
            // for example, data.image_path beats ad.image.
            foreach (var key in new[] { "image_path", "image", "image_url", "creative_url", "src", "url" })
            {
                var img = HttpJson.Str(ad, key);
                if (img.StartsWith("http", StringComparison.OrdinalIgnoreCase)) return img;
                img = HttpJson.Str(data, key);
                if (img.StartsWith("http", StringComparison.OrdinalIgnoreCase)) return img;
            }
        }
        catch (Exception ex) { AppLog.Error("ad", ex); }
        return null;
    }
}
