/*
 * Turns one JSON activity object into an immutable event record, reading each field through
 * HttpJson helpers with empty or zero defaults, and returns null when the object has no usable
 * type.
 */
using System.Text.Json;

namespace BelveDex.Win.Services;

public sealed class ActivityEvent
{
    public string Type { get; init; } = "";
    public string EventId { get; init; } = "";
    public string EventSlug { get; init; } = "";
    public int RequestCount { get; init; }
    public string Status { get; init; } = "";
    public bool HasStream { get; init; }
    public bool HasStreamSpecified { get; init; }
    public long Ts { get; init; }

    public static ActivityEvent? Parse(JsonElement o)
    {
        var type = HttpJson.Str(o, "type", "");
        if (string.IsNullOrWhiteSpace(type)) return null;
        // An absent has_stream key is kept apart from an explicit false, so callers can tell
        // unknown from no stream; the ValueKind check keeps TryGetProperty away from non-object
        // elements, where it would throw.
        var hasStreamSpecified = o.ValueKind == JsonValueKind.Object && o.TryGetProperty("has_stream", out _);
        return new ActivityEvent
        {
            Type = type,
            EventId = HttpJson.Str(o, "event_id", ""),
            EventSlug = HttpJson.Str(o, "event_slug", ""),
            RequestCount = HttpJson.Int(o, "request_count", 0),
            Status = HttpJson.Str(o, "status", ""),
            HasStreamSpecified = hasStreamSpecified,
            HasStream = hasStreamSpecified && HttpJson.Bool(o, "has_stream", false),
            Ts = HttpJson.Long(o, "ts", 0),
        };
    }
}
