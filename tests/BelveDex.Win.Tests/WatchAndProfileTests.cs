/*
 * Drives the main window through the watch flow and the profile page. Every body runs on the UI
 * thread through OnUi and uses TestHost helpers to find named elements, click buttons and reach
 * private fields and methods. The server's state (stream seats, the admission pause, accounts) is
 * shared between tests, so each test undoes what it changes: seats are left, the pause is lifted
 * in a finally block. TestHost turns off parallel test runs, so these steps never overlap.
 */
using System.Text.Json;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.Media.Core;
using BelveDex.Win.Models;
using BelveDex.Win.Services;
using BelveDex.Win.Views;
using static BelveDex.Win.Tests.TestHost;

namespace BelveDex.Win.Tests;

public class WatchAndProfileTests
{
    /// <summary>
    /// Read anew on each access, since the window's content is set only after the app has started.
    /// </summary>
    private static FrameworkElement Root => (FrameworkElement)App.MainWindow!.Content;

    /// <summary>
    /// The slug must match a match in the sample data; "k-101" is that match's stream key.
    /// </summary>
    private static readonly MatchEvent Tigers = new()
    {
        Slug = "tigers-vs-lions", Title = "Tigers vs Lions", Home = "Tigers", Away = "Lions", Status = "live", HasStream = true,
    };

    /// <summary>
    /// Opens the watch break for Tigers and waits for the countdown text before pressing skip, so
    /// the click lands on a break that is already running.
    /// </summary>
    private static async Task StartAndSkipBreak()
    {
        App.MainWindow!.ShowWatchAdThen(Tigers);
        await Until(() => Find<TextBlock>(Root, "BreakCountdown").Text.StartsWith("The match starts in"));
        Click(Find<Button>(Root, "BreakSkip"));
    }

    [Fact]
    public Task WatchShowsTheBreakQueuesUntilASeatFreesThenPlaysAndFreesTheSeatOnClose() => OnUi(async () =>
    {
        var page = await HomeAsync();
        var room = new WaitingRoomClient();
        // Two other viewers take both stream seats (the second is still admitted), so the app's
        // own request has to queue.
        var first = await room.WatchAsync("tigers-vs-lions", "viewer-1");
        var second = await room.WatchAsync("tigers-vs-lions", "viewer-2");
        Assert.Equal("admitted", second.Status);

        // The card is built through the page's private factory, bound to the live match from the
        // page's _live list, and its tap handler is called directly as a user's tap would.
        var card = Call<WatchCardBorder>(page, "CreateMatchCard");
        card.DataContext = Get<List<MatchEvent>>(page, "_live").Single(e => e.Slug == "tigers-vs-lions");
        Call<object>(page, "MatchCard_Tapped", card, new TappedRoutedEventArgs());
        await Until(() => Find<TextBlock>(Root, "BreakCountdown").Text.StartsWith("The match starts in"));
        Assert.NotNull(Find<Image>(Root, "BreakImage").Source);
        // Tapping the creative launches the click URL. TestHost's xdg-open script appends it to
        // the Opened file, and the server counts one click for ad "wb1".
        Call<object>(App.MainWindow!, "BreakCreative_Tapped", null, null);
        await Until(() => File.Exists(Opened) && File.ReadAllText(Opened).Contains("https://example.org/promo"));
        using (var state = await HttpJson.GetAsync(Url + "/admin/state"))
            Assert.Equal(1, state.RootElement.GetProperty("clicks").GetProperty("wb1").GetInt32());
        Click(Find<Button>(Root, "BreakSkip"));

        // "1 of 1" means only the app is waiting, and the player must stay closed until a seat
        // frees up.
        await Until(() => Find<TextBlock>(Root, "QueueText").Text == "You are number 1 of 1 in the queue.");
        Assert.False(App.MainWindow.IsPlayerOpen);
        // Freeing viewer-1's seat admits the app. The player source is expected to be media_base
        // plus the stream key "k-101".
        await room.LeaveAsync(first.TicketId, "viewer-1");
        await Until(() => App.MainWindow.IsPlayerOpen && Find<MediaPlayerElement>(Root, "Player").Source != null);
        Assert.Equal(new Uri(Url + "/live/k-101"), ((MediaSource)Find<MediaPlayerElement>(Root, "Player").Source).Uri);
        Assert.Equal("Tigers  vs  Lions", Find<TextBlock>(Root, "PlayerTitle").Text);
        Assert.True(Get<DispatcherTimer>(App.MainWindow, "_heartbeat").IsEnabled);
        // Two active streams: viewer-2 and the app.
        Assert.Equal(2, (await room.StatsAsync()).StreamActive);

        // Closing stops the heartbeat and collapses the watch layer at once. The server's count
        // drops to 1 only later, hence the wait. Leaving viewer-2's seat afterwards restores the
        // server for other tests.
        Click(Tree(Find<Grid>(Root, "PlayerPanel")).OfType<Button>().Single(b => b.Content as string == "Close"));
        Assert.False(App.MainWindow.IsPlayerOpen);
        Assert.False(Get<DispatcherTimer>(App.MainWindow, "_heartbeat").IsEnabled);
        Assert.Equal(Visibility.Collapsed, Find<Grid>(Root, "WatchLayer").Visibility);
        await Until(() => room.StatsAsync().Result.StreamActive == 1);
        await room.LeaveAsync(second.TicketId, "viewer-2");
    });

    [Fact]
    public Task RefusedTicketShowsItsMessageAndGoesBackHome() => OnUi(async () =>
    {
        await HomeAsync();
        // Pausing admission makes the ticket be refused; the finally block lifts the pause even if
        // an assertion fails.
        await Admin("/admin/admission", """{ "paused": true }""");
        try
        {
            await StartAndSkipBreak();
            // The refusal text is shown first, then the watch layer collapses by itself and the
            // player never opens.
            await Until(() => Find<TextBlock>(Root, "QueueText").Text == "Watching is paused right now.");
            await Until(() => Find<Grid>(Root, "WatchLayer").Visibility == Visibility.Collapsed);
            Assert.False(App.MainWindow!.IsPlayerOpen);
        }
        finally { await Admin("/admin/admission", """{ "paused": false }"""); }
    });

    [Fact]
    public Task ProfileChecksSavesLocallyUpgradesTheGuestAndWordsServerErrors() => OnUi(async () =>
    {
        await HomeAsync();
        Click(Find<Button>(Root, "ProfileBtn"));
        var page = (ProfilePage)Find<Frame>(Root, "RootFrame").Content;
        await Until(() => Find<TextBlock>(page, "TypeLine").Text == "Guest account");
        var status = Find<TextBlock>(page, "StatusText");
        // Sets the three text boxes, puts the same value in both password boxes, and presses save.
        void Fill(string name, string email, string phone, string password)
        {
            (Find<TextBox>(page, "NameBox").Text, Find<TextBox>(page, "EmailBox").Text, Find<TextBox>(page, "PhoneBox").Text) = (name, email, phone);
            Find<PasswordBox>(page, "PasswordBox").Password = Find<PasswordBox>(page, "ConfirmBox").Password = password;
            Click(Find<Button>(page, "SaveBtn"));
        }

        // "short" has 5 characters, so it fails the 8–72 length rule.
        Fill("Ann Lee", "ann@example.org", "+8801711000001", "short");
        Assert.Equal("Password must be 8–72 characters.", status.Text);

        var identity = new IdentityClient();
        var other = await identity.GuestAsync(Url, "another-device");
        await identity.UpgradeAsync(Url, other.SessionToken, "Bob", "bob@example.org", "+8801711000009", "");
        Fill("Ann Lee", "BOB@example.org", "+880 1711-000001", "secret123");
        await Until(() => status.Text == "That email or phone is already in use.");
        // Despite the server error, the name and the phone, reduced to "+8801711000001", are kept
        // locally, and no password is recorded as set.
        Assert.Equal(("Ann Lee", "+8801711000001", false), (AppState.Current.Profile.DisplayName, AppState.Current.Profile.Phone, AppState.Current.Profile.HasPassword));

        Fill("Ann Lee", "ann@example.org", "+8801711000001", "secret123");
        // Success shows the recovery code once, turns the account into a member, and builds the
        // avatar initials "AL" from "Ann Lee".
        await Until(() => status.Text.StartsWith("Profile saved. Recovery code (shown once): "));
        Assert.Equal("Member account", Find<TextBlock>(page, "TypeLine").Text);
        Assert.Equal("AL", Find<TextBlock>(page, "AvatarText").Text);
        Assert.Equal("member", AppState.Current.Session!.AccountType);

        // Back returns the frame to HomePage.
        Click(Tree(page).OfType<Button>().Single(b => b.Content as string == "Back"));
        Assert.IsType<HomePage>(Find<Frame>(Root, "RootFrame").Content);
    });
}
