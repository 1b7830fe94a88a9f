/*
 * Turns match start times into day keys and labels in Bangladesh Standard Time, or in local time
 * when that zone can't be found or converted. Every key goes through Key, so all keys are
 * yyyy-MM-dd in the invariant culture.
 */
using System.Globalization;

namespace BelveDex.Win.Services;

/// <summary>Day keys (yyyy-MM-dd) in the zone match times are shown in.</summary>
public static class ContentTimes
{
    private static DateTimeOffset InZone(DateTimeOffset t)
    {
        try { return TimeZoneInfo.ConvertTime(t, TimeZoneInfo.FindSystemTimeZoneById("Bangladesh Standard Time")); }
        catch { return t.ToLocalTime(); }
    }

    /// <summary>
    /// A key that isn't yyyy-MM-dd falls back to today, so ShiftDateKey("x", 1) gives tomorrow's
    /// key.
    /// </summary>
    private static DateTime Parse(string key) =>
        DateTime.TryParseExact(key, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : InZone(DateTimeOffset.Now).Date;

    public static string Key(DateTime day) => day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    public static string TodayKey() => Key(InZone(DateTimeOffset.Now).Date);

    /// <summary>The day key of a start time, or "" when it can't be read.</summary>
    public static string DateKeyOf(string startsAt) =>
        DateTimeOffset.TryParse(startsAt, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? Key(InZone(t).Date) : "";

    public static string ShiftDateKey(string key, int days) => Key(Parse(key).AddDays(days));

    public static string FormatDayLabel(string key)
    {
        var day = Parse(key);
        var today = InZone(DateTimeOffset.Now).Date;
        // The difference in days picks the label: -1, 0 and 1 give words, and any other difference
        // gives weekday, day and month.
        return (day - today).Days switch
        {
            0 => "Today",
            1 => "Tomorrow",
            -1 => "Yesterday",
            _ => day.ToString("ddd d MMM", CultureInfo.InvariantCulture),
        };
    }
}
