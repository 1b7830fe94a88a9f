/*
 * Exercises the model helpers without any server. It covers the lenient JSON field readers in
 * HttpJson, the grouping of match events into per-league groups for one day, and day-key
 * arithmetic and labels in ContentTimes. The league test builds its dates from the current day
 * key, so its expectations hold on whatever day it runs.
 */
using System.Text.Json;
using BelveDex.Win.Models;
using BelveDex.Win.Services;

namespace BelveDex.Win.Tests;

public class ModelTests
{
    [Fact]
    public void HttpJsonReadersTolerateMissingKeysWrongKindsAndNumbersAsStrings()
    {
        // The values are chosen to hit each reader's fallback path: numbers sent as strings, "1"
        // and "no" as booleans, a null, a nested object and a fractional string.
        using var doc = JsonDocument.Parse("""{"id":101,"count":"7","flag":"1","off":"no","n":null,"obj":{"a":1},"big":"12.9"}""");
        var o = doc.RootElement;
        Assert.Equal("101", HttpJson.Str(o, "id"));
        Assert.Equal(7, HttpJson.Int(o, "count"));
        // Reading "12.9" as a long is expected to give 12, so the fraction is dropped rather than
        // causing a failure.
        Assert.Equal(12, HttpJson.Long(o, "big"));
        Assert.True(HttpJson.Bool(o, "flag"));
        // The default of true is overridden because "no" is read as false; the default applies
        // only when a value can't be read.
        Assert.False(HttpJson.Bool(o, "off", true));
        Assert.Equal("dflt", HttpJson.Str(o, "missing", "dflt"));
        Assert.Equal("dflt", HttpJson.Str(o, "n", "dflt"));
        // An object where a number is wanted falls back to the given default, 5, and the same
        // holds for Bool just below.
        Assert.Equal(5, HttpJson.Int(o, "obj", 5));
        Assert.True(HttpJson.Bool(o, "obj", true));
        // The source here is the number element 101 itself, not an object, so the lookup of "id"
        // inside it yields the default 3.
        Assert.Equal(3, HttpJson.Long(doc.RootElement.GetProperty("id"), "id", 3));
    }

    /// <summary>
    /// Each event gets a fresh GUID slug so that events with the same league and title stay
    /// distinct. StartsAt is stored as a round-trip "o" string.
    /// </summary>
    private static MatchEvent Match(string series, string sport, string status, DateTimeOffset start) =>
        new() { Slug = Guid.NewGuid().ToString("N"), Title = "t", Tournament = series, Sport = sport, SportSlug = sport.ToLowerInvariant(), Status = status, StartsAt = start.ToString("o") };

    [Fact]
    public void LeagueGroupsCountOneDayPerLeagueAndFilterBySport()
    {
        var today = ContentTimes.TodayKey();
        // Noon at a +06:00 offset, so the shifts of −3 h, +1 h and +5 h (09:00, 13:00 and 17:00)
        // stay on the same date, while the +1 day match lands tomorrow.
        var noon = DateTimeOffset.ParseExact(today + "T12:00:00+06:00", "yyyy-MM-dd'T'HH:mm:sszzz", null);
        var events = new[]
        {
            Match("Premier T20", "Cricket", "live", noon),
            Match("premier t20", "Cricket", "completed", noon.AddHours(-3)),
            Match("Premier T20", "Cricket", "upcoming", noon.AddHours(5)),
            Match("City League", "Football", "upcoming", noon.AddHours(1)),
            Match("City League", "Football", "upcoming", noon.AddDays(1)),
        };
        // "Premier T20" and "premier t20" are expected to merge into one group, so league names
        // compare without case. The next-day football match is left out, which leaves 2 groups.
        var groups = LeagueGroups.ForDate(events, today);
        Assert.Equal(2, groups.Count);
        var t20 = groups.Single(g => g.Name.Equals("Premier T20", StringComparison.OrdinalIgnoreCase));
        // Trace for the cricket group: one live, one upcoming and one completed event give 1, 1, 1
        // and a total of 3.
        Assert.Equal((1, 1, 1, 3), (t20.LiveCount, t20.UpcomingCount, t20.ResultCount, t20.MatchCount));
        // The completed 09:00 match is expected first; it is the earliest of the three.
        Assert.Equal("completed", t20.Events[0].Status);
        Assert.Single(groups.Single(g => g.Name == "City League").Events);
        // Tomorrow's key holds only the City League match started at noon plus one day.
        Assert.Single(LeagueGroups.ForDate(events, ContentTimes.ShiftDateKey(today, 1)));
        // An empty sport filter matches every group, and "cricket" matches the group's "Cricket"
        // regardless of case.
        Assert.True(LeagueGroups.MatchesSport(t20, ""));
        Assert.True(LeagueGroups.MatchesSport(t20, "cricket"));
        Assert.False(LeagueGroups.MatchesSport(t20, "football"));
    }

    [Fact]
    public void ContentTimesShiftAndLabelDayKeys()
    {
        var today = ContentTimes.TodayKey();
        Assert.Matches(@"^\d{4}-\d{2}-\d{2}$", today);
        // Checks the year rollover and, on the next line, the step back from 1 March into the 2024
        // leap day.
        Assert.Equal("2026-01-01", ContentTimes.ShiftDateKey("2025-12-31", 1));
        Assert.Equal("2024-02-29", ContentTimes.ShiftDateKey("2024-03-01", -1));
        Assert.Equal("Today", ContentTimes.FormatDayLabel(today));
        Assert.Equal("Tomorrow", ContentTimes.FormatDayLabel(ContentTimes.ShiftDateKey(today, 1)));
        Assert.Equal("Yesterday", ContentTimes.FormatDayLabel(ContentTimes.ShiftDateKey(today, -1)));
        // A date that is neither today nor adjacent to it gets a weekday, day and month label; 1
        // January 2037 falls on a Thursday.
        Assert.Equal("Thu 1 Jan", ContentTimes.FormatDayLabel("2037-01-01"));
    }
}
