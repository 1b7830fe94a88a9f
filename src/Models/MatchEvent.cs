/*
 * Represents one match as a bindable view model. Feed data fills plain properties, and most other
 * properties are computed from Status, StartsAt, HasStream, the team names and the sport. Computed
 * properties have no storage, so each mutator raises PropertyChanged for every derived name that
 * depends on what it changed. The mutators are HasStream, Patch, TickClock, SetChannelName, and
 * the request and bitmap setters. Patch merges a fresher copy of the same match into this
 * instance. TickClock recomputes the countdown from the current time on every call and detects
 * when the starting-soon state flips.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace BelveDex.Win.Models;

public sealed class MatchEvent : INotifyPropertyChanged
{
    public string Id { get; set; } = "";
    public string Slug { get; set; } = "";
    public string Title { get; set; } = "";
    public string Status { get; set; } = "";
    public string Sport { get; set; } = "";                       // sport name (cricket, football, …) — drives accent colours
    public string SportSlug { get; set; } = "";
    public string Round { get; set; } = "";
    public string Format { get; set; } = "";
    public string Season { get; set; } = "";
    public string StartsAt { get; set; } = "";
    public string Home { get; set; } = "";
    public string Away { get; set; } = "";
    public string HomeScore { get; set; } = "";
    public string AwayScore { get; set; } = "";
    public string Tournament { get; set; } = "";
    public string Competition { get; set; } = "";   // the league/tournament name
    public string Venue { get; set; } = "";
    public string City { get; set; } = "";
    public string StreamKey { get; set; } = "";
    /// <summary>
    /// Patch copies src.HasStream only when the source has this flag set, so a source that carries
    /// no stream data cannot clear an existing stream.
    /// </summary>
    public bool HasStreamSpecified { get; set; }
    private bool _hasStream;
    public bool HasStream
    {
        get => _hasStream;
        set
        {
            // Assigning the same value raises nothing. Otherwise every name that depends on
            // CanWatch, CanRequest or HasChannel is announced, because bindings cannot detect that
            // those computed values changed.
            if (_hasStream == value) return;
            _hasStream = value;
            Changed("HasStream"); Changed("IsFinished"); Changed("CanWatch"); Changed("WatchChipVisible"); Changed("WatchText"); Changed("WatchGlyph");
            Changed("WatchGlyphColor"); Changed("WatchChipBackground"); Changed("WatchChipForeground"); Changed("WatchChipBorder");
            Changed("CardBackground"); Changed("CardBorder"); Changed("CardAccent"); Changed("CanRequest"); Changed("RequestVisible"); Changed("HasChannel");
        }
    }
    public string ChannelName { get; set; } = "";
    public string Poster { get; set; } = "";
    public string HomeLogo { get; set; } = "";
    public string AwayLogo { get; set; } = "";
    public string WhenText { get; set; } = "";
    public string ChainText { get; set; } = "";

    /// <summary>The league a match belongs to: tournament, else competition, else sport.</summary>
    public string Series => string.IsNullOrWhiteSpace(Tournament)
        ? (string.IsNullOrWhiteSpace(Competition) ? Sport : Competition)
        : Tournament;

    /// <summary>A short title for the match: "Home vs Away" when both teams are known, otherwise the title.</summary>
    public string Matchup => (!string.IsNullOrWhiteSpace(Home) && !string.IsNullOrWhiteSpace(Away))
        ? (Home + "  vs  " + Away)
        : Title;

    public bool IsLive => string.Equals(Status, "live", StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Three statuses count as finished, compared after lowercasing, so "Completed" also matches.
    /// Any other value, including an empty one, is not finished.
    /// </summary>
    public bool IsFinished => Status.ToLowerInvariant() is "completed" or "result" or "cancelled";
    public bool CanWatch => HasStream && !IsFinished;
    public bool WatchChipVisible => !IsFinished;
    public bool CanRequest
    {
        get
        {
            // A match that already has a stream cannot be requested. Otherwise any status that is
            // neither live nor finished qualifies, including empty or unknown statuses.
            if (HasStream) return false;
            var st = Status.ToLowerInvariant();
            return st != "live" && st != "completed" && st != "result" && st != "cancelled";
        }
    }

    /// <summary>Live, but its start time is still ahead.</summary>
    public bool IsStartingSoon
    {
        get
        {
            // True only for a live match whose StartsAt is still in the future, for example one
            // marked live at 18:25 for an 18:30 start. An empty or unparseable StartsAt gives
            // false; parsing uses the current culture.
            if (!IsLive) return false;
            if (!DateTimeOffset.TryParse(StartsAt, out var start)) return false;
            return DateTimeOffset.Now < start;
        }
    }
    public bool LiveBadgeVisible => IsLive && !IsStartingSoon;

    public bool RequestVisible => CanRequest;
    private int _requestCount;
    public int RequestCount
    {
        get => _requestCount;
        set
        {
            // There is no change guard, so every assignment raises all four notifications, even
            // when the value is the same.
            _requestCount = value;
            Changed(nameof(RequestCount));
            Changed(nameof(RequestText));
            Changed(nameof(RequestLabel));
            Changed(nameof(RequestCountVisible));
        }
    }
    private bool _requested;
    public bool Requested
    {
        get => _requested;
        set
        {
            _requested = value;
            Changed(nameof(Requested));
            Changed(nameof(RequestText));
            Changed(nameof(RequestLabel));
        }
    }
    public string RequestLabel => Requested ? "Requested" : "Request";
    public bool RequestCountVisible => RequestCount > 0;
    /// <summary>
    /// Worked cases: Requested with a count of 4 gives "Requested 4", and not requested with 4
    /// gives "Request 4". A count of 0 or below gives "Request", even when Requested is true.
    /// </summary>
    public string RequestText => Requested && RequestCount > 0
        ? $"Requested {RequestCount}"
        : RequestCount <= 0 ? "Request" : $"Request {RequestCount}";

    // ── Human status strings ─────────────────────────────────────────────
    public string Badge => IsStartingSoon ? "START SOON" : IsLive ? "LIVE" : StatusLabel;

    public string BadgeText => IsStartingSoon ? "START SOON" : IsLive ? "LIVE" : StatusLabel;

    // ── Status chips ──
    public string BadgeGlyph => IsStartingSoon ? "clock" : IsLive ? "live"
        : Status.ToLowerInvariant() is "completed" or "result" or "cancelled" ? "check" : "calendar";
    /// <summary>
    /// The glyph tint follows the pill's ink brush, so the icon and the text always share a colour.
    /// </summary>
    public Windows.UI.Color BadgeGlyphColor => BadgeForeground.Color;

    /// <summary>
    /// These fields are static, so one set of brush objects is created once and shared by every
    /// instance. Several of the fields below are aliases that point at these same brush objects.
    /// </summary>
    private static readonly SolidColorBrush SoonBack = Brush(255, 247, 237), SoonInk = Brush(180, 83, 9), SoonLine = Brush(254, 215, 170);
    /// <summary>Cricket palette: pale green fill, dark cricket-green ink, soft green line.</summary>
    private static readonly SolidColorBrush CricketBack = Brush(237, 248, 240), CricketInk = Brush(20, 83, 45), CricketLine = Brush(201, 235, 211);
    // Live badges use the cricket tints. Non-live badges keep their own palettes below.
    private static readonly SolidColorBrush LiveBack = CricketBack, LiveInk = CricketInk, LiveLine = CricketLine;
    private static readonly SolidColorBrush UpBack = Brush(232, 246, 251), UpInk = Brush(31, 111, 138), UpLine = Brush(182, 224, 239);
    private static readonly SolidColorBrush FtBack = Brush(238, 246, 240), FtInk = Brush(49, 85, 61), FtLine = Brush(215, 235, 221);
    private static readonly SolidColorBrush ClockBack = CricketBack, ClockInk = CricketInk, ClockLine = CricketLine;

    // Tiny pill (e.g. UPCOMING / RESULT / LIVE / START SOON).
    public SolidColorBrush BadgeBackground => IsStartingSoon ? SoonBack : IsLive ? LiveBack : (Status.ToLowerInvariant() is "completed" or "result" or "cancelled") ? FtBack : UpBack;
    /// <summary>
    /// Uses the same precedence as BadgeBackground: starting soon, then live, then finished, else
    /// upcoming. Keep the fill, ink and line properties in step so the three always agree.
    /// </summary>
    public SolidColorBrush BadgeForeground => IsStartingSoon ? SoonInk : IsLive ? LiveInk : (Status.ToLowerInvariant() is "completed" or "result" or "cancelled") ? FtInk : UpInk;
    public SolidColorBrush BadgeBorder => IsStartingSoon ? SoonLine : IsLive ? LiveLine : (Status.ToLowerInvariant() is "completed" or "result" or "cancelled") ? FtLine : UpLine;

    // Countdown clock pill.
    public SolidColorBrush ClockBackground => ClockBack;
    public SolidColorBrush ClockForeground => ClockInk;
    public SolidColorBrush ClockBorder => ClockLine;
    public Windows.UI.Color ClockGlyphColor => ClockForeground.Color;

    // Sport chip tints (cricket / football / default).
    public SolidColorBrush SportChipBackground => SportKey.Contains("cricket") ? Brush(237, 248, 240) : SportKey.Contains("football") || SportKey.Contains("soccer") ? Brush(238, 246, 255) : Brush(232, 248, 238);
    /// <summary>
    /// The sport is matched by substring on SportKey, so a slug such as "t20-cricket" still gets
    /// the cricket tint. Football and soccer share one palette, and anything else uses the default.
    /// </summary>
    public SolidColorBrush SportChipForeground => SportKey.Contains("cricket") ? Brush(20, 83, 45) : SportKey.Contains("football") || SportKey.Contains("soccer") ? Brush(29, 78, 216) : Brush(24, 113, 58);
    public SolidColorBrush SportChipBorder => SportKey.Contains("cricket") ? Brush(201, 235, 211) : SportKey.Contains("football") || SportKey.Contains("soccer") ? Brush(219, 234, 254) : Brush(185, 223, 196);
    public Windows.UI.Color SportGlyphColor => SportChipForeground.Color;
    /// <summary>
    /// Prefers SportSlug and falls back to Sport when the slug is blank. The result is trimmed and
    /// lowercased, so the Contains checks above ignore case.
    /// </summary>
    private string SportKey => (string.IsNullOrWhiteSpace(SportSlug) ? Sport : SportSlug).Trim().ToLowerInvariant();

    /// <summary>The sport name as the chip label.</summary>
    public string SportChip => string.IsNullOrWhiteSpace(Sport) ? "" : Sport.Trim().ToUpperInvariant();

    /// <summary>Two-letter sport badge — "CR" for cricket, "FB" for football, otherwise the first two letters.</summary>
    public string SportLogo
    {
        get
        {
            var slug = (string.IsNullOrWhiteSpace(SportSlug) ? Sport : SportSlug).Trim().ToLowerInvariant();
            if (slug.Contains("cricket")) return "CR";
            if (slug.Contains("football") || slug.Contains("soccer")) return "FB";
            // Worked cases: "Basketball" gives "BA", "x" gives "X", and a blank slug with a blank
            // sport gives "SP". The length check guards the [..2] slice.
            return slug.Length >= 2 ? slug[..2].ToUpperInvariant() : (slug.Length > 0 ? slug.ToUpperInvariant() : "SP");
        }
    }

    public bool HasSport => !string.IsNullOrWhiteSpace(Sport);

    /// <summary>“Score - Score” while live, otherwise “VS”.</summary>
    public string ScoreOrVs => IsLive && (!string.IsNullOrWhiteSpace(HomeScore) || !string.IsNullOrWhiteSpace(AwayScore))
        ? (string.IsNullOrWhiteSpace(HomeScore) ? "–" : HomeScore) + " - " + (string.IsNullOrWhiteSpace(AwayScore) ? "–" : AwayScore)
        : "VS";

    /// <summary>Date/time with the venue appended after a dot, e.g. "Fri, 16 May · 18:30  ·  📍 PL Stadium".</summary>
    public string PlaceText
    {
        get
        {
            // Builds "Venue, City", or just the one that is present when the other is blank. With
            // no place at all, the bare WhenText is returned, which may itself be empty.
            var place = Venue;
            if (!string.IsNullOrWhiteSpace(City)) place = string.IsNullOrWhiteSpace(place) ? City : place + ", " + City;
            if (string.IsNullOrWhiteSpace(place)) return WhenText;
            return string.IsNullOrWhiteSpace(WhenText) ? "📍 " + place : WhenText + "  ·  📍 " + place;
        }
    }

    /// <summary>
    /// Needs a watchable stream as well as a name, so the value can change when HasStream or Status
    /// changes; both of those paths announce it.
    /// </summary>
    public bool HasChannel => CanWatch && !string.IsNullOrWhiteSpace(ChannelName);
    public Windows.UI.Color ChannelGlyphColor => CricketInk.Color;
    /// <summary>Update the stream/channel name. Notifies ChannelName AND HasChannel.</summary>
    public void SetChannelName(string? name)
    {
        // Null and surrounding spaces collapse to a trimmed string. A value that is ordinal-equal
        // to the current name returns early without notifications.
        name = (name ?? "").Trim();
        if (string.Equals(ChannelName, name, StringComparison.Ordinal)) return;
        ChannelName = name;
        Changed(nameof(ChannelName));
        Changed(nameof(HasChannel));
    }
    /// <summary>
    /// Any unrecognised or empty status maps to UPCOMING.
    /// </summary>
    public string StatusLabel => Status.ToLowerInvariant() switch
    {
        "live" => "LIVE", "completed" or "result" => "RESULT", "cancelled" => "CANCELLED", _ => "UPCOMING",
    };
    public string WatchText => CanWatch ? "Watch" : "Not stream";
    public string WatchGlyph => CanWatch ? "play" : "play-slash";
    public Windows.UI.Color WatchGlyphColor => WatchChipForeground.Color;
    /// <summary>
    /// The card and watch-chip brushes switch on CanWatch alone, which is why HasStream and Status
    /// changes both announce them.
    /// </summary>
    public SolidColorBrush CardBackground => CanWatch ? Brush(231, 241, 255) : Brush(255, 255, 255);
    public SolidColorBrush CardBorder => CanWatch ? Brush(126, 182, 246) : Brush(215, 235, 221);
    public SolidColorBrush CardAccent => CanWatch ? Brush(59, 130, 246) : Brush(225, 29, 72);
    public SolidColorBrush WatchChipBackground => CanWatch ? Brush(24, 113, 58) : Brush(243, 244, 246);
    public SolidColorBrush WatchChipForeground => CanWatch ? Brush(255, 255, 255) : Brush(107, 114, 128);
    public SolidColorBrush WatchChipBorder => CanWatch ? Brush(24, 113, 58) : Brush(209, 213, 219);

    public string HomeLabel => !string.IsNullOrWhiteSpace(Home) ? Home : "Home";
    public string AwayLabel => !string.IsNullOrWhiteSpace(Away) ? Away : "Away";
    public string HomeInitials => Initials(HomeLabel);
    public string AwayInitials => Initials(AwayLabel);

    private static string Initials(string name)
    {
        var parts = name.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Two or more words take the first letters of the first and last words, so "Real Madrid
        // CF" gives "RC". A single word takes its first two letters, so "Arsenal" gives "AR"; a
        // one-character name is returned uppercased.
        if (parts.Length >= 2) return (parts[0][0].ToString() + parts[^1][0]).ToUpperInvariant();
        return name.Length >= 2 ? name[..2].ToUpperInvariant() : name.ToUpperInvariant();
    }

    // Logo bitmaps (set by the UI when async image load completes).
    private BitmapImage? _homeBmp, _awayBmp;
    /// <summary>
    /// Each setter also announces the matching HasHomeLogo or HasAwayLogo, which only tests the
    /// bitmap for null.
    /// </summary>
    public BitmapImage? HomeBitmap { get => _homeBmp; set { _homeBmp = value; Changed(nameof(HomeBitmap)); Changed(nameof(HasHomeLogo)); } }
    public BitmapImage? AwayBitmap { get => _awayBmp; set { _awayBmp = value; Changed(nameof(AwayBitmap)); Changed(nameof(HasAwayLogo)); } }
    public bool HasHomeLogo => _homeBmp is not null;
    public bool HasAwayLogo => _awayBmp is not null;

    private string _clock = "";
    public string ClockText
    {
        get => _clock;
        // The setter is private, so only TickClock writes the label. Unchanged text is skipped, so
        // a tick that produces the same string raises nothing.
        private set { if (_clock == value) return; _clock = value; Changed(nameof(ClockText)); Changed(nameof(ClockVisible)); Changed(nameof(ClockBackground)); Changed(nameof(ClockForeground)); Changed(nameof(ClockBorder)); }
    }
    public bool ClockVisible => !string.IsNullOrWhiteSpace(ClockText);

    /// <summary>
    /// The slug when it is present, otherwise Id.
    /// </summary>
    public string Key => string.IsNullOrWhiteSpace(Slug) ? Id : Slug;

    public void Patch(MatchEvent src)
    {
        // Merge rules differ per field. Stream state is copied only when the source specifies it,
        // and the channel and logos only when they are non-blank. The request count only moves
        // upward. Scores, status and start time are copied even when the source holds blanks.
        if (src.HasStreamSpecified && HasStream != src.HasStream) HasStream = src.HasStream;
        if (!string.IsNullOrWhiteSpace(src.ChannelName)) SetChannelName(src.ChannelName);
        // The request count only ever increases.
        if (src.RequestCount > RequestCount) RequestCount = src.RequestCount;
        // Scores are plain auto-properties, so the change is announced here, together with
        // ScoreOrVs, which formats them.
        if (HomeScore != src.HomeScore) { HomeScore = src.HomeScore; Changed(nameof(HomeScore)); Changed(nameof(ScoreOrVs)); }
        if (AwayScore != src.AwayScore) { AwayScore = src.AwayScore; Changed(nameof(AwayScore)); Changed(nameof(ScoreOrVs)); }
        // A status change affects almost every computed property, so the whole dependent set is
        // announced here in one place.
        if (Status != src.Status)
        {
            Status = src.Status;
            Changed(nameof(Status)); Changed(nameof(IsLive)); Changed(nameof(IsFinished)); Changed(nameof(IsStartingSoon));
            Changed(nameof(Badge)); Changed(nameof(BadgeText)); Changed(nameof(BadgeGlyph)); Changed(nameof(BadgeGlyphColor));
            Changed(nameof(BadgeBackground)); Changed(nameof(BadgeForeground)); Changed(nameof(BadgeBorder)); Changed(nameof(LiveBadgeVisible));
            Changed(nameof(ClockBackground)); Changed(nameof(ClockForeground)); Changed(nameof(ClockBorder)); Changed(nameof(ClockGlyphColor));
            Changed(nameof(CanWatch)); Changed(nameof(WatchChipVisible)); Changed(nameof(WatchText)); Changed(nameof(WatchGlyph));
            Changed(nameof(WatchChipBackground)); Changed(nameof(WatchChipForeground)); Changed(nameof(WatchChipBorder)); Changed(nameof(CardBackground)); Changed(nameof(CardBorder)); Changed(nameof(CardAccent));
            Changed(nameof(CanRequest)); Changed(nameof(RequestVisible));
            Changed(nameof(HasChannel)); Changed(nameof(WatchGlyphColor)); Changed(nameof(StatusLabel)); Changed(nameof(ScoreOrVs));
        }
        // Changes to StartsAt raise no notification here; TickClock reads the new time on its next
        // call.
        if (StartsAt != src.StartsAt) StartsAt = src.StartsAt;
        if (!string.IsNullOrWhiteSpace(src.HomeLogo)) HomeLogo = src.HomeLogo;
        if (!string.IsNullOrWhiteSpace(src.AwayLogo)) AwayLogo = src.AwayLogo;
    }

    /// <summary>Recompute the countdown label.</summary>
    public void TickClock(bool showCountdown = true)
    {
        // A hidden countdown, a blank or unparseable start time, or a finished match all clear the
        // label rather than keep old text.
        if (!showCountdown || string.IsNullOrWhiteSpace(StartsAt)) { ClockText = ""; return; }
        // H:MM:SS elapsed (live) / remaining (upcoming).
        var st = Status.ToLowerInvariant();
        if (st is "completed" or "result" or "cancelled") { ClockText = ""; return; }
        if (!DateTimeOffset.TryParse(StartsAt, out var start)) { ClockText = ""; return; }
        var now = DateTimeOffset.Now;
        // An upcoming match counts down to its start. A live match counts up from its start, but
        // counts down instead while its start is still ahead. Negative spans clamp to zero, so an
        // upcoming match past its start shows 0:00:00.
        var span = st == "live" ? (now < start ? start - now : now - start) : (start - now);
        if (span < TimeSpan.Zero) span = TimeSpan.Zero;
        // Worked case: 3725 seconds gives h 1, m 2 and sec 5, printed as "1:02:05". Hours are not
        // wrapped at 24, so 27 hours prints "27:00:00".
        long s = (long)span.TotalSeconds, h = s / 3600, m = (s % 3600) / 60, sec = s % 60;
        ClockText = $"{h}:{m:00}:{sec:00}";
        // IsStartingSoon depends on the current time rather than on a stored field. The last
        // observed value is therefore kept in _soon, and the badge and clock names are announced
        // only when it flips.
        var soon = IsStartingSoon;
        if (soon != _soon)
        {
            _soon = soon;
            Changed(nameof(IsStartingSoon)); Changed(nameof(Badge)); Changed(nameof(BadgeText)); Changed(nameof(BadgeGlyph)); Changed(nameof(BadgeGlyphColor));
            Changed(nameof(BadgeBackground)); Changed(nameof(BadgeForeground)); Changed(nameof(BadgeBorder)); Changed(nameof(LiveBadgeVisible));
            Changed(nameof(ClockBackground)); Changed(nameof(ClockForeground)); Changed(nameof(ClockBorder)); Changed(nameof(ClockGlyphColor));
        }
    }
    private bool _soon;

    public event PropertyChangedEventHandler? PropertyChanged;
    private void Changed(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    /// <summary>
    /// Creates a fully opaque colour from RGB. Each call allocates a new brush, so the computed
    /// colour properties that call it return a fresh brush on every read.
    /// </summary>
    private static SolidColorBrush Brush(byte r, byte g, byte b) => new(Windows.UI.Color.FromArgb(255, r, g, b));
}
