/*
 * Drives the home screen's match tabs with three DispatcherTimers: a one-second clock repaint, an
 * eight-second silent content reload, and a one-second wait-bar refresh. It also listens for
 * policy syncs and admin activity pushed through the shared AppState and ActivitySync singletons.
 * Those subscriptions are made in the constructor and removed, with the timers stopped, when
 * navigating away. Activity events patch the in-memory lists in place and then rebind. Request
 * data from clicks, pushes and server fetches is merged by SameMatch, keeping the highest count,
 * and the requested keys are persisted to LocalPrefs.
 */
using System.Linq;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using BelveDex.Win.Models;
using BelveDex.Win.Services;
using BelveDex.Win.Ui;

namespace BelveDex.Win.Views;

public sealed partial class HomePage : Page
{
    /// <summary>
    /// Tag string of the selected tab; PaintTabs and BindList read it, and navigation, tab clicks
    /// and policy syncs replace it.
    /// </summary>
    private string _tab = "live";
    private string _sport = "";
    private string _leagueSport = "";
    private string _leagueDateKey = ContentTimes.TodayKey();
    private readonly DispatcherTimer _clock = new() { Interval = TimeSpan.FromSeconds(1) };
    /// <summary>
    /// Drives LoadAsync in silent mode, so the lists refresh every eight seconds while the page is
    /// shown.
    /// </summary>
    private readonly DispatcherTimer _contentPoll = new() { Interval = TimeSpan.FromSeconds(8) };
    private readonly DispatcherTimer _waitPoll = new() { Interval = TimeSpan.FromSeconds(1) };
    private Storyboard? _waitPulse;
    private List<MatchEvent> _live = new(), _upcoming = new(), _results = new(), _requests = new(), _leagueEvents = new();
    private List<LeagueGroup> _leagues = new();
    private Flyout? _leagueDateFlyout;
    private string _boundFp = "", _leagueSportsFp = "";
    private string _sportsFp = "", _countryFp = "";
    private bool _waitBusy;

    public HomePage()
    {
        InitializeComponent();
        LeagueList.ItemTemplate = CreateLeagueGroupTemplate();
        _clock.Tick += (_, _) =>
        {
            PaintClock();
            TickVisibleClocks();
        };
        _contentPoll.Tick += (_, _) => LoadAsync(silent: true);
        _waitPoll.Tick += (_, _) => LoadWaitBarAsync();
        PaintClock();
        _clock.Start();
        _contentPoll.Start();
        _waitPoll.Start();
        StartWaitPulse();
        LoadWaitBarAsync();
        AppState.Current.PolicySynced += OnPolicySynced;
        ActivitySync.Current.Received += OnActivity;
        // ActivitySync is handed this page's dispatcher queue and is stopped again in
        // OnNavigatedFrom.
        ActivitySync.Current.Start(DispatcherQueue);
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        var pages = AppState.Current.Pages;
        // A non-blank string navigation parameter chooses the tab; anything else, including null
        // or whitespace, uses the configured start tab.
        _tab = e.Parameter is string s && !string.IsNullOrWhiteSpace(s) ? s : pages.StartTab();
        // A tab that is not visible falls back to the start tab.
        if (!pages.VisibleHomeTabs().Contains(_tab)) _tab = pages.StartTab();
        ApplyPublicPages();
        PaintTabs();
        LoadAsync();
    }

    private void Social_Click(object sender, RoutedEventArgs e)
    {
        SocialLinks.Open((sender as FrameworkElement)?.Tag as string);
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        _clock.Stop();
        _contentPoll.Stop();
        _waitPoll.Stop();
        _waitPulse?.Stop();
        // The leave call is discarded rather than awaited, so navigating away does not wait on the
        // network.
        _ = new WaitingRoomClient().LeaveHomeAsync();
        AppState.Current.PolicySynced -= OnPolicySynced;
        ActivitySync.Current.Received -= OnActivity;
        ActivitySync.Current.Stop();
    }

    // ------------------------------------------------- live activity

    /// Patches the visible lists in place from admin activity instead of
    /// refetching — a stream dropping or a new request shows within a tick,
    /// without scrolling or reranking the whole list.
    private void OnActivity(IReadOnlyList<ActivityEvent> events)
    {
        // Tracks whether any event changed local rows, so unrelated activity causes no rebind.
        bool dirty = false;
        foreach (var ev in events)
        {
            if (ev.Type.Equals("has_stream", StringComparison.OrdinalIgnoreCase) ||
                ev.Type.Equals("channel_attached", StringComparison.OrdinalIgnoreCase))
            {
                // Only a stream turning off is applied. An event with HasStream true, or with the
                // flag unspecified, changes nothing and does not mark the lists dirty.
                if (ev.HasStreamSpecified && !ev.HasStream) { dirty = true; ApplyHasStream(ev.EventId, ev.EventSlug, false); }
            }
            else if (ev.Type.Equals("match_request", StringComparison.OrdinalIgnoreCase))
            {
                dirty = true;
                ApplyRequestCount(ev.EventId, ev.EventSlug, ev.RequestCount);
            }
        }
        if (!dirty) return;
        // The count label is refreshed because ApplyRequestCount may have inserted rows into
        // _requests.
        TabRequest.Content = $"Request  {_requests.Count}";
        BindList(force: false);
    }

    /// Stamps the has-stream flag onto the matching local rows
    /// (upcoming / live / requests / every league group), matched by ID or slug.
    private void ApplyHasStream(string? eventId, string? eventSlug, bool on)
    {
        void stamp(IEnumerable<MatchEvent> list)
        {
            foreach (var e in list)
                if ((!string.IsNullOrWhiteSpace(eventId) && e.Id.Equals(eventId, StringComparison.OrdinalIgnoreCase)) ||
                    (!string.IsNullOrWhiteSpace(eventSlug) && e.Slug.Equals(eventSlug, StringComparison.OrdinalIgnoreCase)))
                    e.HasStream = on;
        }
        // With neither key present no row could match, so the list walks are skipped.
        if (string.IsNullOrWhiteSpace(eventId) && string.IsNullOrWhiteSpace(eventSlug)) return;
        stamp(_upcoming); stamp(_live); stamp(_requests);
        foreach (var g in _leagues) stamp(g.Events);
    }

    /// Request counts only move forward, and a viewer request for a match
    /// not yet in the Request tab should surface there immediately — not on
    /// the next poll.
    private void ApplyRequestCount(string? eventId, string? eventSlug, int count)
    {
        void bump(IEnumerable<MatchEvent> list)
        {
            foreach (var e in list)
                if (((!string.IsNullOrWhiteSpace(eventId) && e.Id.Equals(eventId, StringComparison.OrdinalIgnoreCase)) ||
                     (!string.IsNullOrWhiteSpace(eventSlug) && e.Slug.Equals(eventSlug, StringComparison.OrdinalIgnoreCase))) &&
                    count > e.RequestCount)
                    e.RequestCount = count;
        }
        // Zero or negative counts are ignored, and bump only raises counts, so a stale push never
        // lowers a displayed number.
        if (count <= 0) return;
        bump(_upcoming); bump(_live); bump(_requests);
        foreach (var g in _leagues) bump(g.Events);
        // If the upcoming event with Id X receives count 3, bump has already set its RequestCount
        // to 3. It is absent from _requests, so that same instance is inserted at the front. Later
        // updates to it then show in both tabs.
        foreach (var src in _upcoming.Concat(_live))
            if (((!string.IsNullOrWhiteSpace(eventId) && src.Id.Equals(eventId, StringComparison.OrdinalIgnoreCase)) ||
                 (!string.IsNullOrWhiteSpace(eventSlug) && src.Slug.Equals(eventSlug, StringComparison.OrdinalIgnoreCase))) &&
                src.RequestCount > 0 && _requests.All(x => !SameMatch(x, src)))
                _requests.Insert(0, src);
    }

    private void OnPolicySynced()
    {
        // Queued onto the page's dispatcher because the handler updates UI elements and tab state.
        DispatcherQueue.TryEnqueue(() =>
        {
            ApplyPublicPages();
            // A policy change can hide the current tab; the selection then falls back to the start
            // tab.
            if (!AppState.Current.Pages.VisibleHomeTabs().Contains(_tab))
                _tab = AppState.Current.Pages.StartTab();
            PaintTabs();
            BindList(force: false);
        });
    }

    /// Admin-managed Public Pages content.
    private void ApplyPublicPages()
    {
        var pp = AppState.Current.Pages;
        HeroTitle.Text = string.IsNullOrWhiteSpace(pp.HeroTitle) ? "Match centre" : pp.HeroTitle;
        HeroSubtitle.Text = string.IsNullOrWhiteSpace(pp.HeroSubtitle)
            ? "Matches, schedule and results" : pp.HeroSubtitle;
        TabUpcoming.Visibility = pp.ShowUpcoming ? Visibility.Visible : Visibility.Collapsed;
        TabLive.Visibility = pp.ShowLive ? Visibility.Visible : Visibility.Collapsed;
        TabResults.Visibility = pp.ShowResults ? Visibility.Visible : Visibility.Collapsed;
        TabRequest.Visibility = pp.ShowRequest ? Visibility.Visible : Visibility.Collapsed;
        TabLeagues.Visibility = Visibility.Visible; // not admin-controlled
        // An enabled, non-blank page notice wins over the policy announcement; if both are blank
        // the bar closes.
        var notice = pp.NoticeEnabled && !string.IsNullOrWhiteSpace(pp.NoticeMessage)
            ? pp.NoticeMessage : AppState.Current.Policy.Announcement;
        if (!string.IsNullOrWhiteSpace(notice))
        {
            // The bar is only written when the text differs or it is closed, so an unchanged
            // notice is not reset each sync.
            if (NoticeBar.Message != notice || !NoticeBar.IsOpen)
            { NoticeBar.Title = "Notice"; NoticeBar.Message = notice; NoticeBar.IsOpen = true; }
        }
        else if (NoticeBar.IsOpen) NoticeBar.IsOpen = false;
    }

    private void Tab_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn || btn.Tag is not string tab) return;
        _tab = tab;
        PaintTabs();
        BindList(force: true);
        // The Request tab also fetches fresh requests from the server without awaiting, after the
        // immediate rebind from local data.
        if (tab == "request") _ = RefreshRequestsAsync();
    }

    private void MatchCard_Tapped(object sender, TappedRoutedEventArgs e)
    {
        // Taps that start on a button inside the card, such as Request, do not also open the watch
        // flow.
        if (InsideButton(e.OriginalSource as DependencyObject)) return;
        if (sender is FrameworkElement fe && fe.Tag is MatchEvent ev && ev.CanWatch)
            App.MainWindow?.ShowWatchAdThen(ev);
    }

    private static bool InsideButton(DependencyObject? src)
    {
        while (src != null)
        {
            if (src is Button) return true;
            // Walks up the visual tree until a Button is found or the root's null parent is
            // reached.
            src = VisualTreeHelper.GetParent(src);
        }
        return false;
    }

    private async void Request_Click(object sender, RoutedEventArgs e)
    {
        // Already-requested or non-requestable matches are ignored, which blocks repeat requests
        // from the same card.
        if (sender is not Button btn || btn.Tag is not MatchEvent ev || !ev.CanRequest || ev.Requested) return;
        // The request is shown before the server replies: flagged, counted at least once and
        // rebound.
        ev.Requested = true;
        ev.RequestCount = Math.Max(ev.RequestCount, 1);
        RememberRequest(ev);
        BindList(force: true);
        btn.IsEnabled = false;
        try
        {
            var count = await new ContentClient().RequestMatchAsync(ev.Id, ev.Slug, AppState.Current.Ids.DeviceId);
            // The server count cannot lower the optimistic count; a server reply of 0 still leaves
            // 1.
            ev.RequestCount = Math.Max(count, ev.RequestCount);
            RememberRequest(ev);
            BindList(force: true);
        }
        catch (Exception ex)
        {
            // On failure the message is shown in EmptyText, and the optimistic Requested flag and
            // count stay as set.
            EmptyText.Text = ex.Message;
            EmptyText.Visibility = Visibility.Visible;
        }
    }

    private void RememberRequest(MatchEvent ev)
    {
        // A new match goes to the front of the Request list; a known one keeps the higher count
        // and is marked requested.
        var idx = _requests.FindIndex(x => SameMatch(x, ev));
        if (idx < 0) _requests.Insert(0, ev);
        else
        {
            _requests[idx].RequestCount = Math.Max(_requests[idx].RequestCount, ev.RequestCount);
            _requests[idx].Requested = true;
        }
        // Upcoming rows may be separate instances of the same match, so the count and flag are
        // copied onto each of them.
        foreach (var up in _upcoming)
            if (SameMatch(up, ev))
            {
                up.RequestCount = Math.Max(up.RequestCount, ev.RequestCount);
                up.Requested = true;
            }
        TabRequest.Content = $"Request  {_requests.Count}";
        SaveRequestedKeys();
    }

    private async Task RefreshRequestsAsync()
    {
        try
        {
            var loaded = await new ContentClient().RequestsAsync();
            MergeRequests(loaded);
            AttachRequestsToCatalog();
            SyncWatchFromCatalog();
            if (_tab == "request") BindList(force: true);
            TabRequest.Content = $"Request  {_requests.Count}";
            LoadLogosAsync(loaded);
        }
        catch (Exception ex) { AppLog.Error("refresh-requests", ex); }
    }

    /// <summary>
    /// Server rows not yet known are appended at the end, and known rows only gain count; nothing
    /// is removed here.
    /// </summary>
    private void MergeRequests(List<MatchEvent> fresh)
    {
        foreach (var ev in fresh)
        {
            var idx = _requests.FindIndex(x => SameMatch(x, ev));
            if (idx < 0) _requests.Add(ev);
            else _requests[idx].RequestCount = Math.Max(_requests[idx].RequestCount, ev.RequestCount);
        }
        TabRequest.Content = $"Request  {_requests.Count}";
    }

    /// <summary>
    /// Slug is compared first and Id second. Only a's value is checked for blankness, so a blank
    /// slug on a falls through to the Id comparison.
    /// </summary>
    private static bool SameMatch(MatchEvent a, MatchEvent b) =>
        (!string.IsNullOrWhiteSpace(a.Slug) && a.Slug.Equals(b.Slug, StringComparison.OrdinalIgnoreCase)) ||
        (!string.IsNullOrWhiteSpace(a.Id) && a.Id.Equals(b.Id, StringComparison.OrdinalIgnoreCase));

    private void SaveRequestedKeys()
    {
        // Each match is stored by slug, or by Id when the slug is empty; rows with neither are
        // dropped, and the keys are joined with commas.
        var keys = _requests.Select(e => e.Slug.Length > 0 ? e.Slug : e.Id).Where(s => s.Length > 0);
        LocalPrefs.Set("requested_keys", string.Join(",", keys));
    }
}
