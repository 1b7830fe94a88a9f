using System;
using Windows.System;

namespace BelveDex.Win.Services;

/// <summary>
/// Opens one of the three social links (Telegram / Facebook / WhatsApp) from the app settings,
/// or the URL passed in directly.
/// </summary>
public static class SocialLinks
{
    /// <summary>
    /// Async void lets callers fire and forget; every launch failure is caught inside, so nothing
    /// reaches the caller.
    /// </summary>
    public static async void Open(string idOrUrl)
    {
        var key = (idOrUrl ?? "").Trim();
        var set = AppState.Current.Config.SocialLinks;
        var url = key.ToLowerInvariant() switch
        {
            "telegram" => set.Telegram,
            "facebook" => set.Facebook,
            "whatsapp" => set.WhatsApp,
            _ => key
        };
        // Empty settings or "#" placeholders open nothing.
        if (string.IsNullOrWhiteSpace(url) || url == "#") return;
        if (!url.Contains("://", StringComparison.Ordinal)) url = "https://" + url;
        try { await Launcher.LaunchUriAsync(new Uri(url)); } catch { }
    }
}
