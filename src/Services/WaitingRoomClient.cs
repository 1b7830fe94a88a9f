/*
 * Wraps the admission HTTP API: presence reporting, global stats, live visitor countries and the
 * waiting-room ticket cycle of watch, ticket polling, heartbeat and leave. The base address and
 * device id are read from AppState.Current on each call, so configuration changes apply to the
 * next request. PresenceAsync, LeaveHomeAsync and LeaveAsync catch and log every exception, while
 * the stats, countries, watch, ticket and heartbeat calls let failures reach the caller.
 * ParseStats keeps a static country list shared by all instances, so a stats reply without a
 * countries array reuses the last list that was parsed.
 */
using System.Text.Json;
using BelveDex.Win.Models;

namespace BelveDex.Win.Services;
public sealed class WaitingRoomClient
{
    /// <summary>
    /// Trailing slashes are trimmed from the configured base so appending "/api/admission" yields a
    /// single slash.
    /// </summary>
    private string AdmissionApi => AppState.Current.Config.AdmissionBase.TrimEnd('/') + "/api/admission";

    /// <summary>
    /// Returns null instead of throwing when the request or parsing fails, so callers must handle a
    /// missing result.
    /// </summary>
    public async Task<AdmissionStats?> PresenceAsync(string role)
    {
        try
        {
            var body = JsonSerializer.Serialize(new { device_id = AppState.Current.Ids.DeviceId, role, platform = "win" });
            using var doc = await HttpJson.PostAsync($"{AdmissionApi}/presence", body).ConfigureAwait(false);
            return ParseStats(doc.RootElement);
        }
        catch (Exception ex) { AppLog.Error("presence", ex); return null; }
    }

    public async Task LeaveHomeAsync()
    {
        try
        {
            var body = JsonSerializer.Serialize(new { device_id = AppState.Current.Ids.DeviceId });
            using var doc = await HttpJson.PostAsync($"{AdmissionApi}/presence/leave", body).ConfigureAwait(false);
        }
        catch (Exception ex) { AppLog.Error("presence-leave", ex); }
    }

    public async Task<AdmissionStats> StatsAsync(bool refreshCountries = false)
    {
        using var doc = await HttpJson.GetAsync($"{AdmissionApi}/stats").ConfigureAwait(false);
        return ParseStats(doc.RootElement);
    }

    private static AdmissionStats ParseStats(JsonElement root)
    {
        // Stats may arrive nested under "stats" or flat at the root, but servers are read only
        // from the root.
        var s = root.TryGetProperty("stats", out var st) ? st : root;
        var stats = new AdmissionStats
        {
            CanWatch = HttpJson.Bool(s, "can_watch", true),
            Paused = HttpJson.Bool(s, "global_paused", false),
            HomeActive = HttpJson.Long(s, "website_active", HttpJson.Long(s, "home_in_use")),
            StreamActive = HttpJson.Long(s, "stream_active"),
            StreamMax = HttpJson.Long(s, "global_max"),
            Queue = HttpJson.Long(s, "total_queued"),
            QueueMax = HttpJson.Long(s, "queue_max"),
        };
        if (s.TryGetProperty("countries", out var countries) && countries.ValueKind == JsonValueKind.Array)
        {
            foreach (var c in countries.EnumerateArray())
            {
                var code = HttpJson.Str(c, "code").ToUpperInvariant();
                // Codes are uppercased first and anything not exactly two characters is skipped,
                // e.g. "us" is kept as "US" and "USA" is dropped.
                if (code.Length != 2) continue;
                var flag = HttpJson.Str(c, "flag");
                // A missing flag becomes FlagBase plus the lowercase code plus ".png", e.g. "DE"
                // gives FlagBase + "de.png"; code "XX" is left with whatever flag text came back.
                if (string.IsNullOrWhiteSpace(flag) && code != "XX") flag = $"{AppState.Current.Config.FlagBase}{code.ToLowerInvariant()}.png";
                stats.Countries.Add(new VisitorCountry { Code = code, Flag = flag, Online = HttpJson.Long(c, "online") });
            }
            // The cache takes the same list object, even an empty one, and later replies without
            // countries hand that object out again, so all those stats share it.
            _countries = stats.Countries;
        }
        else stats.Countries = _countries;
        if (root.TryGetProperty("servers", out var servers) && servers.ValueKind == JsonValueKind.Array)
        {
            foreach (var server in servers.EnumerateArray())
            {
                var code = HttpJson.Str(server, "code");
                if (string.IsNullOrWhiteSpace(code)) code = HttpJson.Str(server, "name");
                // Servers fall back from code to name, entries with neither are skipped, and
                // health defaults to "up".
                if (string.IsNullOrWhiteSpace(code)) continue;
                stats.Servers.Add(new AdmissionServer { Code = code, Health = HttpJson.Str(server, "health", "up"), Active = HttpJson.Long(server, "active"), Max = HttpJson.Long(server, "max") });
            }
        }
        return stats;
    }
    private static List<VisitorCountry> _countries = [];
    public async Task<List<VisitorCountry>> CountriesAsync()
    {
        // Reads up to the limit given in the query and neither reads nor updates the static cache
        // used by ParseStats.
        using var doc = await HttpJson.GetAsync(AppState.Current.Config.AdmissionBase.TrimEnd('/') + "/api/visitor-countries/live?limit=12").ConfigureAwait(false);
        var root = doc.RootElement;
        var list = new List<VisitorCountry>();
        // A reply without an items array gives an empty list rather than an error.
        if (!root.TryGetProperty("items", out var arr) || arr.ValueKind != JsonValueKind.Array) return list;
        foreach (var item in arr.EnumerateArray())
        {
            var code = HttpJson.Str(item, "code").ToUpperInvariant();
            if (code.Length != 2) continue;
            var online = HttpJson.Long(item, "online", HttpJson.Long(item, "unique"));
            var flag = HttpJson.Str(item, "flag");
            // Unlike ParseStats, this also builds a flag path for "XX", and the name defaults to
            // the code.
            if (string.IsNullOrWhiteSpace(flag)) flag = AppState.Current.Config.FlagBase + code.ToLowerInvariant() + ".png";
            list.Add(new VisitorCountry { Code = code, Name = HttpJson.Str(item, "name", code), Flag = flag, Online = online });
        }
        return list;
    }

    public async Task<WaitingTicket> WatchAsync(string eventSlug, string deviceId)
    {
        // The session id is the device id prefixed with "win:", e.g. device "abc" sends "win:abc".
        var body = JsonSerializer.Serialize(new { event_slug = eventSlug, device_id = deviceId, session_id = "win:" + deviceId });
        using var doc = await HttpJson.PostAsync($"{AdmissionApi}/watch", body).ConfigureAwait(false);
        return Parse(doc.RootElement);
    }

    public async Task<WaitingTicket> TicketAsync(string ticketId)
    {
        // The ticket id is escaped so characters such as "/" or "?" stay inside the path segment.
        using var doc = await HttpJson.GetAsync($"{AdmissionApi}/ticket/{Uri.EscapeDataString(ticketId)}").ConfigureAwait(false);
        return Parse(doc.RootElement);
    }

    public async Task HeartbeatAsync(string ticketId, string deviceId)
    {
        var body = JsonSerializer.Serialize(new { device_id = deviceId });
        using var doc = await HttpJson.PostAsync($"{AdmissionApi}/ticket/{Uri.EscapeDataString(ticketId)}/heartbeat", body).ConfigureAwait(false);
    }

    public async Task LeaveAsync(string ticketId, string deviceId)
    {
        try
        {
            var body = JsonSerializer.Serialize(new { device_id = deviceId });
            using var doc = await HttpJson.PostAsync($"{AdmissionApi}/ticket/{Uri.EscapeDataString(ticketId)}/leave", body).ConfigureAwait(false);
        }
        catch (Exception ex) { AppLog.Error("wait-leave", ex); }
    }

    private static WaitingTicket Parse(JsonElement root)
    {
        // Throws only when "ok" is false and no ticket is present; a missing "ok" counts as true,
        // and a false "ok" alongside a ticket is still parsed.
        if (!HttpJson.Bool(root, "ok", true) && !root.TryGetProperty("ticket", out _))
        {
            var message = root.TryGetProperty("error", out var err) ? HttpJson.Str(err, "message", "waiting room unavailable") : "waiting room unavailable";
            throw new InvalidOperationException(message);
        }
        var ticket = root.TryGetProperty("ticket", out var t) ? t : root;
        // When "meta" is absent the default element has an Undefined kind, which the Object checks
        // below use to skip it.
        var meta = root.TryGetProperty("meta", out var m) ? m : default;
        return new WaitingTicket
        {
            TicketId = HttpJson.Str(ticket, "ticket_id"),
            Status = HttpJson.Str(ticket, "status", HttpJson.Str(root, "status", "queued")),
            Position = HttpJson.Long(ticket, "position", meta.ValueKind == JsonValueKind.Object ? HttpJson.Long(meta, "position") : 0),
            QueueSize = HttpJson.Long(ticket, "queue_size", meta.ValueKind == JsonValueKind.Object ? HttpJson.Long(meta, "queue_size") : 0),
        };
    }
}
