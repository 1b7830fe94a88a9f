/*
 * Every request goes through SendAsync on one shared client with a 20 s timeout. A non-success
 * status throws HttpRequestException carrying the code and the body. The readers below pull one
 * property from a parsed object and accept numbers, strings or booleans where the wire type
 * varies. They return the default when the property is missing or null, or when the element isn't
 * an object.
 */
using System.Text;
using System.Text.Json;

namespace BelveDex.Win.Services;

/// <summary>Shared HTTP client and lenient JSON readers for the service payloads.</summary>
public static class HttpJson
{
    public static readonly HttpClient Client = new() { Timeout = TimeSpan.FromSeconds(20) };

    public static Task<JsonDocument> GetAsync(string url) => SendAsync(new HttpRequestMessage(HttpMethod.Get, url));

    public static Task<JsonDocument> PostAsync(string url, string json, string? bearer = null)
    {
        var req = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
        if (!string.IsNullOrWhiteSpace(bearer)) req.Headers.TryAddWithoutValidation("Authorization", "Bearer " + bearer);
        return SendAsync(req);
    }

    private static async Task<JsonDocument> SendAsync(HttpRequestMessage req)
    {
        using (req)
        {
            using var res = await Client.SendAsync(req).ConfigureAwait(false);
            var text = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!res.IsSuccessStatusCode) throw new HttpRequestException($"HTTP {(int)res.StatusCode} {text}");
            // Parsing an empty body as an empty object lets callers that look for data fall back
            // to the root.
            return JsonDocument.Parse(string.IsNullOrWhiteSpace(text) ? "{}" : text);
        }
    }

    private static JsonElement? Prop(JsonElement o, string key) =>
        o.ValueKind == JsonValueKind.Object && o.TryGetProperty(key, out var v) &&
        v.ValueKind is not (JsonValueKind.Null or JsonValueKind.Undefined) ? v : null;

    /// <summary>
    /// Numbers and booleans come back as their JSON text, so 5 gives "5" and true gives "true".
    /// </summary>
    public static string Str(JsonElement o, string key, string def = "") => Prop(o, key) switch
    {
        { ValueKind: JsonValueKind.String } v => v.GetString() ?? def,
        { ValueKind: JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False } v => v.GetRawText(),
        _ => def,
    };

    /// <summary>
    /// Fractions are truncated: the number 12.7 fails TryGetInt64 and becomes 12, and the string
    /// "12.7" fails long.TryParse and becomes 12 the same way.
    /// </summary>
    public static long Long(JsonElement o, string key, long def = 0) => Prop(o, key) switch
    {
        { ValueKind: JsonValueKind.Number } v => v.TryGetInt64(out var n) ? n : (long)v.GetDouble(),
        { ValueKind: JsonValueKind.String } v => long.TryParse(v.GetString(), out var n) ? n
            : double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? (long)d : def,
        _ => def,
    };

    public static int Int(JsonElement o, string key, int def = 0) => (int)Long(o, key, def);

    /// <summary>
    /// Strings are trimmed and lowercased, so " Yes " is true and "maybe" gives the default; any
    /// nonzero number is true.
    /// </summary>
    public static bool Bool(JsonElement o, string key, bool def = false) => Prop(o, key) switch
    {
        { ValueKind: JsonValueKind.True } => true,
        { ValueKind: JsonValueKind.False } => false,
        { ValueKind: JsonValueKind.Number } v => v.GetDouble() != 0,
        { ValueKind: JsonValueKind.String } v => v.GetString()?.Trim().ToLowerInvariant() switch
        {
            "true" or "1" or "yes" => true, "false" or "0" or "no" => false, _ => def,
        },
        _ => def,
    };
}
