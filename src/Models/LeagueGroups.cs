/*
 * Builds the league list for one day. Matches whose start time falls on the day key are grouped by
 * trimmed series name, ignoring case, with blank names going to Other. Each group gets its matches
 * in start order along with live, finished and upcoming counts. Groups with HasLive set come
 * first, then the rest by name.
 */
using BelveDex.Win.Services;

namespace BelveDex.Win.Models;

/// <summary>Groups a day's matches by league (MatchEvent.Series).</summary>
public static class LeagueGroups
{
    public static List<LeagueGroup> ForDate(IEnumerable<MatchEvent> events, string dateKey) =>
        events.Where(e => ContentTimes.DateKeyOf(e.StartsAt) == dateKey)
            .GroupBy(e => string.IsNullOrWhiteSpace(e.Series) ? "Other" : e.Series.Trim(), StringComparer.OrdinalIgnoreCase)
            .Select(g =>
            {
                // Start times that can't be parsed sort after all others; list[0] is safe because
                // a group is never empty.
                var list = g.OrderBy(e => DateTimeOffset.TryParse(e.StartsAt, out var d) ? d : DateTimeOffset.MaxValue).ToList();
                return new LeagueGroup
                {
                    Key = g.Key.ToLowerInvariant(),
                    Name = g.Key,
                    Sport = list[0].Sport,
                    SportSlug = list[0].SportSlug,
                    LiveCount = list.Count(e => e.IsLive),
                    ResultCount = list.Count(e => e.IsFinished),
                    UpcomingCount = list.Count(e => !e.IsLive && !e.IsFinished),
                    MatchCount = list.Count,
                    Events = list,
                };
            })
            .OrderByDescending(g => g.HasLive)
            .ThenBy(g => g.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();

    /// <summary>A blank key matches every group; otherwise the sport slug or name must contain it.</summary>
    public static bool MatchesSport(LeagueGroup group, string key) =>
        string.IsNullOrWhiteSpace(key) ||
        group.SportSlug.Contains(key, StringComparison.OrdinalIgnoreCase) ||
        group.Sport.Contains(key, StringComparison.OrdinalIgnoreCase);
}
