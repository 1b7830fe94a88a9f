/*
 * Calls the identity API and turns its replies into GuestSession objects. The payload is taken
 * from a data wrapper when there is one and from the root otherwise.
 */
using System.Text.Json;
using BelveDex.Win.Models;

namespace BelveDex.Win.Services;

/// <summary>Guest sessions and the guest-to-member upgrade on the identity API.</summary>
public sealed class IdentityClient
{
    public async Task<GuestSession> GuestAsync(string apiBase, string deviceId)
    {
        var body = JsonSerializer.Serialize(new { device_id = deviceId });
        using var doc = await HttpJson.PostAsync(apiBase.TrimEnd('/') + "/v1/identity/guest", body).ConfigureAwait(false);
        var data = doc.RootElement.TryGetProperty("data", out var d) ? d : doc.RootElement;
        return data.Deserialize<GuestSession>(AppState.Json) ?? new();
    }

    /// <summary>Upgrades the guest behind the token; a refusal throws with the server's message.</summary>
    public async Task<(GuestSession, string)> UpgradeAsync(string apiBase, string guestToken, string name, string email, string phone, string password)
    {
        // Keys go out as written here (display_name, email, phone, password), and the guest token
        // is sent as a bearer header.
        var body = JsonSerializer.Serialize(new { display_name = name, email, phone, password });
        using var doc = await HttpJson.PostAsync(apiBase.TrimEnd('/') + "/v1/identity/upgrade", body, guestToken).ConfigureAwait(false);
        var data = doc.RootElement.TryGetProperty("data", out var d) ? d : doc.RootElement;
        // The session may sit under session or be the payload itself; a missing recovery_code
        // gives an empty string.
        var session = (data.TryGetProperty("session", out var s) ? s : data).Deserialize<GuestSession>(AppState.Json) ?? new();
        return (session, HttpJson.Str(data, "recovery_code"));
    }
}
