/*
 * Holds one league's matches together with per-status counts, and turns those counts into the text
 * and flags shown on a grouped list header. Only Expanded raises PropertyChanged. Toggling
 * Expanded also announces Chevron, because Chevron is read from the same backing field.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BelveDex.Win.Models;

/// <summary>A group of matches that share a league / tournament / competition.</summary>
public sealed class LeagueGroup : INotifyPropertyChanged
{
    public string Key { get; set; } = "";          // grouping key
    public string Name { get; set; } = "";         // league title
    public string Sport { get; set; } = "";
    public string SportSlug { get; set; } = "";
    public string DateLabel { get; set; } = "";
    public int LiveCount { get; set; }
    public int UpcomingCount { get; set; }
    public int ResultCount { get; set; }
    public int MatchCount { get; set; }
    public List<MatchEvent> Events { get; set; } = new();

    public string LiveText => LiveCount > 0 ? $"LIVE {LiveCount}" : "";
    public bool HasLive => LiveCount > 0;
    public bool HasUpcoming => UpcomingCount > 0;
    public bool HasResult => ResultCount > 0;
    public string UpcomingText => $"Upcoming {UpcomingCount}";
    public string ResultText => $"Result {ResultCount}";

    public string MetaText
    {
        get
        {
            // Exactly one match is singular: MatchCount 1 gives "1 match" and 3 gives "3 matches".
            // A blank DateLabel leaves the count as it is; otherwise the result is "3 matches · "
            // followed by the label.
            var count = MatchCount == 1 ? "1 match" : $"{MatchCount} matches";
            return string.IsNullOrWhiteSpace(DateLabel) ? count : count + " · " + DateLabel;
        }
    }

    private bool _expanded;
    public bool Expanded
    {
        get => _expanded;
        set
        {
            // An equal value returns early, so assigning the current state again raises no events.
            if (_expanded == value) return;
            _expanded = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Expanded)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Chevron)));
        }
    }
    public string Chevron => _expanded ? "▴" : "▾";

    public event PropertyChangedEventHandler? PropertyChanged;
}
