/*
 * Runs the app's HTTP clients against the server that TestHost starts from sample.json. Each test
 * checks that a call passes on what the server sends, fills in defaults, clamps values, and turns
 * error answers into exceptions or empty results. Tests that read or change AppState run their
 * body through OnUi on the UI thread; the rest await directly. One test points the shared config
 * at the Variant server and restores it in a finally block, so later tests keep talking to the
 * main server.
 */
using System.Reflection;
using System.Text.Json;
using BelveDex.Win.Models;
using BelveDex.Win.Services;
using static BelveDex.Win.Tests.TestHost;

namespace BelveDex.Win.Tests;

public class ServiceTests
{
    [Fact]
    public async Task AdImageAndCountriesReturnWhatTheServerSends()
    {
        var content = new ContentClient();
        // A known ad slot yields an absolute image URL under the server's base, and an unknown
        // slot yields null instead of an error.
        Assert.Equal(Url + "/img/ad/z1.png", await content.AdImageAsync("sidebar"));
        Assert.Null(await content.AdImageAsync("nowhere"));
        var countries = await new WaitingRoomClient().CountriesAsync();
        // The countries keep the order the server sends them in.
        Assert.Equal(new[] { "BD", "IN", "AE" }, countries.Select(c => c.Code));
        Assert.Equal(("Bangladesh", Url + "/img/flag/BD.png"), (countries[0].Name, countries[0].Flag));
        Assert.Equal(6, countries[1].Online);
    }

    [Fact]
    public Task PresenceIsCountedAndStatsKeepTheLastCountriesWhenAnAnswerHasNone() => OnUi(async () =>
    {
        // The "!" is needed because PresenceAsync can return null; the sample data gives one
        // active home viewer, two stream seats and a queue limit of 20.
        var stats = (await new WaitingRoomClient().PresenceAsync("home"))!;
        Assert.Equal((1, 2, 20, "sg1"), (stats.HomeActive, stats.StreamMax, stats.QueueMax, stats.Servers.Single().Code));
        Assert.Equal(15, stats.Countries.Single(c => c.Code == "BD").Online);

        // ParseStats is private and static, so it is reached by reflection to feed it hand-written
        // answers.
        var parse = typeof(WaitingRoomClient).GetMethod("ParseStats", BindingFlags.NonPublic | BindingFlags.Static)!;
        AdmissionStats Parse(string json) => (AdmissionStats)parse.Invoke(null, [JsonDocument.Parse(json).RootElement])!;
        // Trace: "np" is upper-cased to "NP", the string "4" is read as 4, the entry with an empty
        // code is dropped, and the flag is FlagBase plus the lower-case code.
        var first = Parse("""{ "stats": { "countries": [ { "code": "np", "online": "4" }, { "code": "", "online": 1 } ] } }""");
        Assert.Equal(("NP", 4L, AppState.Current.Config.FlagBase + "np.png"), (first.Countries.Single().Code, first.Countries.Single().Online, first.Countries.Single().Flag));
        // This answer has no countries, yet "NP" from the previous parse is still expected. The
        // country list therefore carries over between parses, which makes the order of these two
        // calls matter.
        var later = Parse("""{ "stats": { "stream_active": "2", "global_paused": true } }""");
        Assert.Equal((2L, true, "NP"), (later.StreamActive, later.Paused, later.Countries.Single().Code));
    });

    [Fact]
    public async Task BannersAndWatchBreakAreReadWithTheirDefaultsAndClamps()
    {
        var content = new ContentClient();
        var banners = await content.AppBannersAsync();
        Assert.True(banners.Enabled && banners.WindowsEnabled);
        Assert.Equal((Url + "/img/ad/a1.png", "https://example.org/b"), (banners.WindowsA.Image, banners.WindowsB.ClickUrl));
        var wb = await content.WatchBreakAsync();
        Assert.Equal((5, true, false, "wb1", "https://example.org/promo"), (wb.DurationSec, wb.SkipAllowed, wb.RequireClick, wb.AdId, wb.ClickUrl));

        // Variant asks for a 300 s watch break, but 60 is expected, so the duration is clamped to
        // at most 60. Its banners are switched off.
        var config = AppState.Current.Config;
        config.HubBase = Variant;
        try
        {
            Assert.Equal(60, (await content.WatchBreakAsync()).DurationSec);
            Assert.False((await content.AppBannersAsync()).Enabled);
        }
        finally { config.HubBase = Url; }
    }

    [Fact]
    public async Task RequestsCountOncePerDeviceOnTheBoard()
    {
        var content = new ContentClient();
        // The same device asks twice and both answers are 4, so a repeat request from one device
        // adds nothing to the count.
        Assert.Equal(4, await content.RequestMatchAsync("", "kings-vs-royals", "board-device"));
        Assert.Equal(4, await content.RequestMatchAsync("", "kings-vs-royals", "board-device"));
        var row = (await content.RequestsAsync()).Single(e => e.Slug == "kings-vs-royals");
        Assert.Equal(("Kings vs Royals", "upcoming", 4), (row.Title, row.Status, row.RequestCount));
        // RequestCountsAsync is keyed by the event's Id, not by its slug.
        Assert.Equal(4, (await content.RequestCountsAsync())[row.Id]);
    }

    [Fact]
    public async Task FailuresCarryTheServersStatusAndMessage()
    {
        // A 409 answer is raised as HttpRequestException whose message starts with the status code
        // and includes the server's own text.
        var ex = await Assert.ThrowsAsync<HttpRequestException>(() => new ContentClient().RequestMatchAsync("", "tigers-vs-lions", "d1"));
        Assert.StartsWith("HTTP 409", ex.Message);
        Assert.Contains("This match can't be requested.", ex.Message);
        // The waiting room instead throws InvalidOperationException carrying only the server's
        // message.
        var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => new WaitingRoomClient().TicketAsync("no-such-ticket"));
        Assert.Equal("Your ticket expired.", refused.Message);
        // An unknown match yields an empty stream key instead of an exception; the known match
        // gives "k-101".
        Assert.Equal("", await new ContentClient().EventStreamAsync(Url, "no-such-match"));
        Assert.Equal("k-101", await new ContentClient().EventStreamAsync(Url, "tigers-vs-lions"));
    }
}
