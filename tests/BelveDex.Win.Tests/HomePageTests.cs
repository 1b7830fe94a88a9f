/*
 * Drives the Windows home page through its controls and private members, checking what it shows
 * against the data served by the stub server. Each test runs on the UI thread via OnUi and gets
 * the page from HomeAsync. Lists, images and counts arrive asynchronously, so checks wait with
 * Until. Tests that change shared state through Admin calls, the app config or the page's poll
 * timer undo the change in a finally block, so later tests start from the same data.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using BelveDex.Win.Models;
using BelveDex.Win.Services;
using BelveDex.Win.Views;
using static BelveDex.Win.Tests.TestHost;

namespace BelveDex.Win.Tests;

public class HomePageTests
{
    private static List<MatchEvent> Items(HomePage page) => (List<MatchEvent>)Find<ListView>(page, "EventList").ItemsSource;

    private static WatchCardBorder Card(HomePage page, MatchEvent ev)
    {
        // Builds a card the way the list would, through the page's private CreateMatchCard, and
        // binds it to one event so a test can inspect or click a single card without finding it
        // among the realised rows.
        var card = Call<WatchCardBorder>(page, "CreateMatchCard");
        card.DataContext = ev;
        return card;
    }

    private static async Task<List<MatchEvent>> ShowTab(HomePage page, string name, int count)
    {
        Click(Find<Button>(page, name));
        await Until(() => Items(page).Count == count);
        return Items(page);
    }

    [Fact]
    public Task AppOpensOnHomeAtTheAdminStartTabWithItsHeaderAndKeptIds() => OnUi(async () =>
    {
        await HomeAsync();
        // The program waits at most 3 s for the first policy sync; a home page opened after it starts
        // at the admin start tab whichever tab an earlier test left showing.
        await AppState.Current.SyncPolicyAsync();
        // Going to the profile page and back builds a fresh home page after the policy sync, which
        // is the case the comment above describes.
        Click(Find<Button>((FrameworkElement)App.MainWindow!.Content, "ProfileBtn"));
        var page = await HomeAsync();
        Assert.Equal("upcoming", Get<string>(page, "_tab"));
        Assert.Equal("Live cricket and football", Find<TextBlock>(page, "HeroSubtitle").Text);
        var notice = Find<InfoBar>(page, "NoticeBar");
        Assert.True(notice.IsOpen);
        Assert.Equal("Welcome to the match centre.", notice.Message);
        Assert.Matches(@"^\d\d:\d\d:\d\d$", Find<TextBlock>(page, "ClockTime").Text);
        // The device id and session token in memory must match the files the app saved under
        // XDG_DATA_HOME.
        var folder = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, "BelveDex");
        Assert.Contains(AppState.Current.Ids.DeviceId, File.ReadAllText(Path.Combine(folder, "ids.json")));
        Assert.True(File.Exists(Path.Combine(folder, "profile.json")));
        Assert.Contains(AppState.Current.Session!.SessionToken, File.ReadAllText(Path.Combine(folder, "session.json")));
    });

    [Fact]
    public Task LiveAndUpcomingTabsShowSortedCardsWithHubChannelNamesAndLogos() => OnUi(async () =>
    {
        var page = await HomeAsync();
        var live = await ShowTab(page, "TabLive", 4);
        Assert.Equal("Live  4", Find<Button>(page, "TabLive").Content);
        Assert.All(live, e => Assert.True(e.IsLive));
        // Watchable live cards must all come before unwatchable ones. For cards [watch, watch, no,
        // no] this is 2 > 1. The check also needs at least one of each, since FindIndex gives -1
        // when nothing matches.
        Assert.True(live.FindIndex(e => !e.CanWatch) > live.FindLastIndex(e => e.CanWatch));
        var tigers = live.Single(e => e.Slug == "tigers-vs-lions");
        // The stub's content list items carry no channel name, so waiting for "Sports 1" checks
        // that the page took it from the hub's live list, the route that returns channel_name.
        await Until(() => tigers.ChannelName == "Sports 1" && tigers.HomeBitmap != null);
        var texts = Texts(Card(page, tigers));
        Assert.Contains("Sports 1", texts);
        Assert.Contains("Premier T20", texts);
        Assert.Contains("2026 · Match 12 · T20 · Cricket", texts);
        var upcoming = await ShowTab(page, "TabUpcoming", 5);
        Assert.Equal(new[] { "bangladesh-vs-sri-lanka", "india-vs-afghanistan", "kings-vs-royals", "harbour-vs-valley", "north-vs-south" },
                     upcoming.Select(e => e.Slug));
    });

    [Fact]
    public Task SportChipFiltersTheListAndAllClearsIt() => OnUi(async () =>
    {
        var page = await HomeAsync();
        await ShowTab(page, "TabLive", 4);
        // The chip with an empty tag is the one that clears the sport filter.
        Button Chip(string tag) => Find<StackPanel>(page, "SportRow").Children.OfType<Button>().Single(b => (string)b.Tag == tag);
        Click(Chip("Football"));
        Assert.Equal(2, Items(page).Count);
        Assert.All(Items(page), e => Assert.Equal("Football", e.Sport));
        Click(Chip(""));
        Assert.Equal(4, Items(page).Count);
    });

    [Fact]
    public Task LeaguesGroupTheDaysMatchesAndAHeaderTapExpandsItsGroup() => OnUi(async () =>
    {
        var page = await HomeAsync();
        Click(Find<Button>(page, "TabLeagues"));
        List<LeagueGroup> Groups() => (List<LeagueGroup>)Find<ListView>(page, "LeagueList").ItemsSource;
        var seen = 0;
        // Walks Today, then Tomorrow, pressing LeagueNext after each. Each group may hold only
        // that day's matches, and its LiveCount must equal its live events.
        foreach (var (label, key) in new[] { ("Today", ContentTimes.TodayKey()), ("Tomorrow", ContentTimes.ShiftDateKey(ContentTimes.TodayKey(), 1)) })
        {
            Assert.Equal(label, Find<TextBlock>(page, "LeagueDateLabel").Text);
            foreach (var g in Groups())
            {
                Assert.All(g.Events, e => Assert.Equal(key, ContentTimes.DateKeyOf(e.StartsAt)));
                Assert.Equal(g.Events.Count(e => e.IsLive), g.LiveCount);
                seen += g.MatchCount;
            }
            Click(Find<Button>(page, "LeagueNext"));
        }
        Assert.True(seen >= 6);
        Click(Find<Button>(page, "LeaguePrev"));
        // The chip tag is the lowercase slug, while groups report the display name "Cricket".
        Click(Find<StackPanel>(page, "LeagueSportRow").Children.OfType<Button>().Single(b => (string)b.Tag == "cricket"));
        Assert.All(Groups(), g => Assert.Equal("Cricket", g.Sport));

        // Inflates the item template by hand for today's first group, so the header tap handler
        // runs on a known element tree without waiting for the ListView to realise rows.
        var group = LeagueGroups.ForDate(Get<List<MatchEvent>>(page, "_leagueEvents"), ContentTimes.TodayKey()).First();
        var root = (FrameworkElement)Find<ListView>(page, "LeagueList").ItemTemplate.LoadContent();
        root.DataContext = group;
        var body = (Grid)((Border)root).Child;
        var rows = body.Children.OfType<ItemsControl>().Single();
        Call<object>(page, "LeagueHeaderRow_Tapped", body.Children.OfType<Grid>().Single(), null);
        Assert.True(group.Expanded);
        Assert.Equal(Visibility.Visible, rows.Visibility);
        Assert.Contains("▴", Texts(root));
    });

    [Fact]
    public Task RequestCountsOncePerDeviceSurvivesInPrefsAndShowsServerErrors() => OnUi(async () =>
    {
        var page = await HomeAsync();
        // The stub answers 409 unless the event is upcoming and has no stream, so this event must
        // be both.
        var ev = (await ShowTab(page, "TabUpcoming", 5)).Single(e => e.Slug == "north-vs-south");
        var card = Card(page, ev);
        Click(Tree(card).OfType<HandButton>().Single());
        await Until(() => LocalPrefs.GetString("requested_keys", "").Contains("north-vs-south"));
        Assert.Equal("Requested", ev.RequestLabel);
        // The stub keeps a set of requesters per event, so a count of exactly 1 shows this device
        // was counted once.
        await Until(() => new ContentClient().RequestCountsAsync().Result.GetValueOrDefault("north-vs-south") == 1);
        Click(Find<Button>(page, "TabRequest"));
        Assert.Contains(ev, Items(page));

        // For an unknown slug the stub answers 404 "event not found", and the page must show that
        // message in EmptyText.
        var unknown = new MatchEvent { Slug = "no-such-match", Title = "Nobody vs Nobody", Status = "upcoming" };
        Click(Tree(Card(page, unknown)).OfType<HandButton>().Single());
        await Until(() => Find<TextBlock>(page, "EmptyText").Text.Contains("event not found"));
    });

    [Fact]
    public Task ActivityPatchesCardsWithoutARefetch() => OnUi(async () =>
    {
        var page = await HomeAsync();
        // With the content poll stopped, the changes below can reach the page only through the
        // activity feed.
        Get<DispatcherTimer>(page, "_contentPoll").Stop();
        try
        {
            var rovers = (await ShowTab(page, "TabLive", 4)).Single(e => e.Slug == "city-fc-vs-rovers");
            var card = Card(page, rovers);
            Assert.Contains("Watch", Texts(card));
            // The stub's admin route flips has_stream and logs a has_stream activity entry, which
            // the page must apply to the card it has already built.
            await Admin("/admin/events/city-fc-vs-rovers", """{ "has_stream": false }""");
            await Until(() => Texts(card).Contains("Not stream"));

            var ended = new MatchEvent { Slug = "ended", Status = "live", HasStream = true, ChannelName = "Sports 9" };
            var channel = Tree(Card(page, ended)).OfType<Border>().Single(b => (b.Child as TextBlock)?.Text == "Sports 9");
            // Patch runs synchronously, so the channel badge must be collapsed at once, with no
            // wait.
            ended.Patch(new MatchEvent { Slug = "ended", Status = "completed" });
            Assert.Equal(Visibility.Collapsed, channel.Visibility);

            var harbour = (await ShowTab(page, "TabUpcoming", 5)).Single(e => e.Slug == "harbour-vs-valley");
            // A device the stub has not seen adds one to the count and logs a match_request entry
            // carrying the new request_count.
            await new ContentClient().RequestMatchAsync("", "harbour-vs-valley", "another-device");
            await Until(() => harbour.RequestCount == 6);
        }
        finally { Get<DispatcherTimer>(page, "_contentPoll").Start(); }
    });

    [Fact]
    public Task WaitBarCountsThisDeviceShowsCountriesAndTurnsRedWhenPaused() => OnUi(async () =>
    {
        var page = await HomeAsync();
        // The stub counts presence entries with role home as website visitors, so the page's own
        // presence call makes the 1.
        await Until(() => Find<TextBlock>(page, "WaitHome").Text == "Home  1 / ∞");
        Assert.Equal("Queue  0 / 20", Find<TextBlock>(page, "WaitQueue").Text);
        var row = Find<StackPanel>(page, "CountryRow");
        // The stub adds every live presence entry to the local country's online count, so the BD
        // figure includes this device.
        await Until(() => row.Children.OfType<Image>().All(i => i.Source != null) && row.Children.Count == 6);
        Assert.Equal("(15)", row.Children.OfType<TextBlock>().Single(t => (string)t.Tag == "BD").Text);
        SolidColorBrush Dot() => (SolidColorBrush)Find<Microsoft.UI.Xaml.Shapes.Ellipse>(page, "WaitDot").Fill;
        await Until(() => Dot().Color.G == 113);
        // Pausing makes the stub report can_watch false. The finally block unpauses so later tests
        // can watch.
        await Admin("/admin/admission", """{ "paused": true }""");
        try { await Until(() => Dot().Color.R == 159); }
        finally { await Admin("/admin/admission", """{ "paused": false }"""); }
    });

    [Fact]
    public Task AdSlotsShowTheirCreativesOpenTheirLinkAndHideWhenBannersAreOff() => OnUi(async () =>
    {
        var page = await HomeAsync();
        var slot = Find<Grid>(page, "AdSlotA");
        await Until(() => Find<Image>(page, "AdImageB").Source != null);
        Assert.Equal(Visibility.Visible, slot.Visibility);
        Assert.Equal(Visibility.Collapsed, Find<TextBlock>(page, "AdFallbackA").Visibility);
        Call<object>(page, "AdSlot_Tapped", slot, null);
        await Until(() => File.Exists(Opened) && File.ReadAllText(Opened).Contains("https://example.org/a"));

        var config = AppState.Current.Config;
        // Variant is swapped in only for this load, and Url is restored because the config is
        // shared with later tests.
        config.HubBase = Variant;
        try { await Call<Task>(page, "LoadAdsAsync"); }
        finally { config.HubBase = Url; }
        Assert.All(new[] { "AdLabel", "AdSlotA", "AdSlotB" }, n => Assert.Equal(Visibility.Collapsed, Find<UIElement>(page, n).Visibility));
    });

    [Fact]
    public Task SocialButtonsOpenTheSettingsLinkAndABlankOrHashOpensNothing() => OnUi(async () =>
    {
        var page = await HomeAsync();
        var links = AppState.Current.Config.SocialLinks;
        (links.Telegram, links.WhatsApp) = ("t.me/matchcentre", "#");
        Button Social(string tag) => Tree(page).OfType<Button>().Single(b => b.Tag as string == tag);
        // WhatsApp is clicked first, so once the Telegram link appears, the "#" click has been
        // handled and its absence means it opened nothing.
        Click(Social("whatsapp"));
        Click(Social("telegram"));
        await Until(() => File.Exists(Opened) && File.ReadAllText(Opened).Contains("https://t.me/matchcentre"));
        Assert.DoesNotContain("#", File.ReadAllText(Opened));
    });

    [Fact]
    public Task PolicySyncHidesTheShownTabAndChangesTheHeroWithoutARestart() => OnUi(async () =>
    {
        var page = await HomeAsync();
        Click(Find<Button>(page, "TabUpcoming"));
        // The stub merges the posted policy into its stored one key by key, nested objects
        // included, so only these keys change.
        await Admin("/admin/policy", """{ "announcement": "Server maintenance at 02:00", "public_pages": { "show_upcoming": false, "hero_title": "Finals week", "notice_enabled": false } }""");
        try
        {
            await AppState.Current.SyncPolicyAsync();
            await Until(() => Find<TextBlock>(page, "HeroTitle").Text == "Finals week");
            Assert.Equal("leagues", Get<string>(page, "_tab"));
            Assert.Equal(Visibility.Collapsed, Find<Button>(page, "TabUpcoming").Visibility);
            Assert.Equal("Server maintenance at 02:00", Find<InfoBar>(page, "NoticeBar").Message);
        }
        finally
        {
            // The merge never removes keys, so restoring means posting each changed value back and
            // syncing again.
            await Admin("/admin/policy", """{ "announcement": "", "public_pages": { "show_upcoming": true, "hero_title": "Match centre", "notice_enabled": true } }""");
            await AppState.Current.SyncPolicyAsync();
        }
    });
}
