/*
 * Plain mutable data holders for the Windows client: update and waiting-room policy, social links,
 * the guest session, the displayed user profile and the device identifiers. String properties
 * start as non-null values, mostly empty, and the only computed member is the profile's Initials,
 * which is derived from DisplayName on every read.
 */
namespace BelveDex.Win.Models;

public sealed class WindowsPolicy
{
    /// <summary>
    /// A freshly constructed policy is enabled, has the waiting room on and has RefreshSec set to
    /// 1, while its other flags and numbers start at false or zero.
    /// </summary>
    public bool Enabled { get; set; } = true;
    public bool ForceUpdate { get; set; }
    public bool Maintenance { get; set; }
    public string MinAppVersion { get; set; } = "";
    public string LatestVersion { get; set; } = "";
    public int LatestVersionCode { get; set; }
    public string DownloadUrl { get; set; } = "";
    public string SetupSha256 { get; set; } = "";
    public string UpdateNotes { get; set; } = "";
    public List<string> BlockedVersions { get; set; } = [];
    public string Announcement { get; set; } = "";
    public bool WaitingEnabled { get; set; } = true;
    public int SeatCapacity { get; set; }
    public int RefreshSec { get; set; } = 1;
    public long ConfigEpoch { get; set; }
    public PublicPages PublicPages { get; set; } = new();
}

public sealed class SocialLinkSet
{
    public string Telegram { get; set; } = "";
    public string Facebook { get; set; } = "";
    public string WhatsApp { get; set; } = "";
}

public sealed class GuestSession
{
    public string AccountId { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string SessionId { get; set; } = "";
    public string SessionToken { get; set; } = "";
    public string AccountType { get; set; } = "guest";
    public string DisplayName { get; set; } = "";
    public string Email { get; set; } = "";
    public string Phone { get; set; } = "";
    public bool HasPassword { get; set; }
}

public sealed class UserProfile
{
    public string DisplayName { get; set; } = "Guest";
    public string Email { get; set; } = "";
    public string Phone { get; set; } = "";
    public string AccountType { get; set; } = "guest";
    public bool HasPassword { get; set; }
    public string Initials
    {
        get
        {
            // Takes the first letters of the first two words, else the first two characters of a
            // single word, else its one character, and uses "G" for a blank name; e.g. "ada
            // lovelace" gives "AL", "Bob" gives "BO", "x" gives "X" and "  " gives "G".
            var parts = DisplayName.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return parts.Length >= 2 ? (parts[0][0].ToString() + parts[1][0]).ToUpperInvariant()
                : DisplayName.Trim().Length is >= 2 ? DisplayName.Trim()[..2].ToUpperInvariant()
                : DisplayName.Trim().Length == 1 ? DisplayName.Trim().ToUpperInvariant()
                : "G";
        }
    }
}

public sealed class DeviceIds
{
    public string AppInstanceId { get; set; } = "";
    public string InstallationId { get; set; } = "";
    public string DeviceId { get; set; } = "";
}
