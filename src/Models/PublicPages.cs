/*
 * Carries display text and on/off switches for the home page, with a default for every field.
 * VisibleHomeTabs turns the switches into an ordered tab list, and StartTab picks the opening tab
 * from that list.
 */
using System.Collections.Generic;

namespace BelveDex.Win.Models;

/// <summary>Admin-driven UI copy & toggles.</summary>
public sealed class PublicPages
{
    public string SiteName { get; set; } = "BelveDex";
    public bool NoticeEnabled { get; set; }
    public string NoticeMessage { get; set; } = "";
    public string NoticeStyle { get; set; } = "brand";
    public string WatchLabel { get; set; } = "Watch live";
    public string DefaultTab { get; set; } = "live";
    public bool ShowLive { get; set; } = true;
    public bool ShowUpcoming { get; set; } = true;
    public bool ShowResults { get; set; } = true;
    public bool ShowRequest { get; set; } = true;
    public bool ShowScore { get; set; } = true;
    public bool ShowVenue { get; set; } = true;
    public bool ShowCompetition { get; set; } = true;
    public bool ShowLogos { get; set; } = true;
    public bool ShowCountdown { get; set; } = true;
    public string HeroTitle { get; set; } = "Match centre";
    public string HeroSubtitle { get; set; } = "Matches, schedule and results";

    /// <summary>Tabs visible on the home page.</summary>
    public List<string> VisibleHomeTabs()
    {
        var tabs = new List<string>();
        if (ShowUpcoming) tabs.Add("upcoming");
        // The leagues tab is added unconditionally, between upcoming and request; the order of the
        // Add calls is the order of the returned list.
        tabs.Add("leagues");
        if (ShowRequest) tabs.Add("request");
        if (ShowLive) tabs.Add("live");
        if (ShowResults) tabs.Add("results");
        if (tabs.Count == 0) tabs.Add("live");
        return tabs;
    }

    public string StartTab()
    {
        var visible = VisibleHomeTabs();
        // Falls back to the first visible tab when DefaultTab is hidden or unknown. For example,
        // DefaultTab "live" with ShowLive false and ShowUpcoming true gives "upcoming". The
        // comparison is case-sensitive.
        return visible.Contains(DefaultTab) ? DefaultTab : visible[0];
    }
}
