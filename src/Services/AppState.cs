using System.Text.Json;
using BelveDex.Win.Models;

namespace BelveDex.Win.Services;

/// <summary>Server addresses and social links, read from settings.json in the app's data folder.</summary>
public sealed class AppConfig
{
    /// <summary>Content and identity API; blank keeps each caller's own fallback.</summary>
    public string ApiBase { get; set; } = "";
    public string HubBase { get; set; } = "https://streamhub.example";
    public string AdmissionBase { get; set; } = "https://belvedex.com";
    public string FlagBase { get; set; } = "https://flagcdn.com/w40/";
    public string MediaBase { get; set; } = "https://streamhub.example/live/";
    public SocialLinkSet SocialLinks { get; set; } = new();
}

/// <summary>App-wide state kept in LocalApplicationData/BelveDex: settings, device ids, profile,
/// guest session and the admin policy, which is synced from the server every few seconds.</summary>
public sealed class AppState
{
    internal static readonly string Folder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BelveDex");
    internal static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };
    // Declared after the statics above, which its constructor reads.
    public static AppState Current { get; } = new();

    public AppConfig Config { get; } = Load<AppConfig>("settings.json") ?? new();
    public DeviceIds Ids { get; }
    public WindowsPolicy Policy { get; private set; } = new();
    public PublicPages Pages => Policy.PublicPages;
    public UserProfile Profile { get; private set; } = Load<UserProfile>("profile.json") ?? new();
    private GuestSession? _session = Load<GuestSession>("session.json");
    public GuestSession? Session { get => _session; set { _session = value; Save("session.json", value); } }

    /// <summary>Raised, possibly off the UI thread, after a sync that changed the policy.</summary>
    public event Action? PolicySynced;

    private AppState()
    {
        Ids = Load<DeviceIds>("ids.json") ?? new();
        if (Ids.DeviceId.Length == 0)
        {
            Ids.AppInstanceId = Guid.NewGuid().ToString("N");
            Ids.InstallationId = Guid.NewGuid().ToString("N");
            Ids.DeviceId = "win-" + Guid.NewGuid().ToString("N");
            Save("ids.json", Ids);
        }
    }

    /// <summary>The content API, or its own address when the settings leave it blank.</summary>
    public string ContentBase => string.IsNullOrWhiteSpace(Config.ApiBase) ? "https://content.example" : Config.ApiBase;
    /// <summary>The identity API, or its own address when the settings leave it blank.</summary>
    public string IdentityBase => string.IsNullOrWhiteSpace(Config.ApiBase) ? "https://api.example" : Config.ApiBase;

    /// <summary>First policy sync and guest session (each waited on for at most 3 s), then a policy
    /// sync every 5 s for the life of the app.</summary>
    public async Task StartAsync()
    {
        await Task.WhenAny(Task.WhenAll(SyncPolicyAsync(), EnsureSessionAsync()), Task.Delay(3000));
        _ = Task.Run(async () =>
        {
            using var timer = new PeriodicTimer(TimeSpan.FromSeconds(5));
            while (await timer.WaitForNextTickAsync()) await SyncPolicyAsync();
        });
    }

    public async Task SyncPolicyAsync()
    {
        try
        {
            using var doc = await HttpJson.GetAsync(Config.HubBase.TrimEnd('/') + "/v1/public/app-policy?platform=windows").ConfigureAwait(false);
            var data = doc.RootElement.TryGetProperty("data", out var d) ? d : doc.RootElement;
            var fresh = data.Deserialize<WindowsPolicy>(Json) ?? new();
            fresh.PublicPages ??= new();
            if (JsonSerializer.Serialize(fresh, Json) == JsonSerializer.Serialize(Policy, Json)) return;
            Policy = fresh;
            PolicySynced?.Invoke();
        }
        catch (Exception ex) { AppLog.Error("policy-sync", ex); }
    }

    /// <summary>Gets a guest session for this device when none is saved.</summary>
    public async Task EnsureSessionAsync()
    {
        if (!string.IsNullOrWhiteSpace(Session?.SessionToken)) return;
        try { Session = await new IdentityClient().GuestAsync(IdentityBase, Ids.DeviceId).ConfigureAwait(false); }
        catch (Exception ex) { AppLog.Error("guest-session", ex); }
    }

    public void EnsureGuestProfile()
    {
        if (string.IsNullOrWhiteSpace(Profile.AccountType)) Profile.AccountType = "guest";
        if (string.IsNullOrWhiteSpace(Profile.DisplayName)) Profile.DisplayName = "Guest";
        if (!File.Exists(Path.Combine(Folder, "profile.json"))) SaveProfile();
    }

    public void SaveProfile() => Save("profile.json", Profile);

    public void MergeProfileFromSession(GuestSession s)
    {
        if (!string.IsNullOrWhiteSpace(s.AccountType)) Profile.AccountType = s.AccountType;
        if (!string.IsNullOrWhiteSpace(s.DisplayName)) Profile.DisplayName = s.DisplayName;
        if (!string.IsNullOrWhiteSpace(s.Email)) Profile.Email = s.Email;
        if (!string.IsNullOrWhiteSpace(s.Phone)) Profile.Phone = s.Phone;
        Profile.HasPassword |= s.HasPassword;
        SaveProfile();
    }

    internal static T? Load<T>(string name) where T : class
    {
        try
        {
            var path = Path.Combine(Folder, name);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Json) : null;
        }
        catch (Exception ex) { AppLog.Error("load:" + name, ex); return null; }
    }

    internal static void Save(string name, object? value)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, name), JsonSerializer.Serialize(value, Json));
        }
        catch (Exception ex) { AppLog.Error("save:" + name, ex); }
    }
}

/// <summary>Small string preferences kept across runs (prefs.json).</summary>
public static class LocalPrefs
{
    private static readonly Dictionary<string, string> Values = AppState.Load<Dictionary<string, string>>("prefs.json") ?? new();

    public static string GetString(string key, string def)
    {
        lock (Values) return Values.TryGetValue(key, out var v) ? v : def;
    }

    public static void Set(string key, string value)
    {
        lock (Values) { Values[key] = value; AppState.Save("prefs.json", Values); }
    }
}
