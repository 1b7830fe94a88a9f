/*
 * Hosts the app's page frame and a watch layer that takes a match through an optional ad break, an
 * optional waiting-room queue and then the player. ShowWatchAdThen runs those steps in order.
 * After each await it checks the flow number, which CloseWatch bumps, so a flow the user closed
 * stops instead of touching the panels again. The waiting-room ticket lives in a field so the
 * heartbeat timer and CloseWatch can reach it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.Media.Core;
using Windows.System;
using BelveDex.Win.Models;
using BelveDex.Win.Services;
using BelveDex.Win.Views;

namespace BelveDex.Win;

public sealed partial class MainWindow : Window
{
    private readonly WaitingRoomClient _room = new();
    private readonly DispatcherTimer _heartbeat = new() { Interval = TimeSpan.FromSeconds(10) };
    /// <summary>
    /// Completed by the break buttons or by CloseWatch; both the countdown loop and the click wait
    /// end as soon as it completes.
    /// </summary>
    private TaskCompletionSource? _breakDone;
    private ContentClient.WatchBreak? _break;
    private string _ticket = "";
    // Bumped when a watch flow starts or closes, so a flow that was closed stops at its next step.
    private int _flow;

    public MainWindow()
    {
        InitializeComponent();
        Title = "BelveDex";
        // Errors are caught here so a failed heartbeat is only logged and the timer keeps ticking.
        _heartbeat.Tick += async (_, _) =>
        {
            try { await _room.HeartbeatAsync(_ticket, DeviceId); }
            catch (Exception ex) { AppLog.Error("heartbeat", ex); }
        };
    }

    private static string DeviceId => AppState.Current.Ids.DeviceId;

    public bool IsPlayerOpen { get; private set; }

    public void ShowHome()
    {
        if (RootFrame.Content is not HomePage) RootFrame.Navigate(typeof(HomePage));
    }

    private void Profile_Click(object sender, RoutedEventArgs e) => RootFrame.Navigate(typeof(ProfilePage));

    /// <summary>Ad break, then a waiting-room seat, then the player for the match.</summary>
    public async void ShowWatchAdThen(MatchEvent ev)
    {
        var flow = ++_flow;
        WatchLayer.Visibility = Visibility.Visible;
        var br = await new ContentClient().WatchBreakAsync();
        if (br.Enabled && flow == _flow) await RunBreakAsync(br);
        // Needed after the break because CloseWatch completes the break early; returning here
        // keeps a closed flow from opening the queue or the player.
        if (flow != _flow) return;
        var policy = AppState.Current.Policy;
        if (policy.WaitingEnabled)
        {
            Show(QueuePanel);
            QueueText.Text = "Finding you a seat…";
            try
            {
                var ticket = await _room.WatchAsync(ev.Slug, DeviceId);
                _ticket = ticket.TicketId;
                while (ticket.Status != "admitted")
                {
                    QueueText.Text = $"You are number {ticket.Position} of {ticket.QueueSize} in the queue.";
                    // Polls every RefreshSec seconds, floored at 1, so a policy value of 0 still
                    // waits one second between ticket checks.
                    await Task.Delay(TimeSpan.FromSeconds(Math.Max(1, policy.RefreshSec)));
                    if (flow != _flow) return;
                    ticket = await _room.TicketAsync(_ticket);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("waiting-room", ex);
                if (flow != _flow) return;
                _ticket = "";
                // An InvalidOperationException shows its own message and any other error gets the
                // generic text; the text stays for 3 s, then the watch closes unless it was
                // already closed.
                QueueText.Text = ex is InvalidOperationException ? ex.Message : "The waiting room can't be reached. Try again later.";
                await Task.Delay(3000);
                if (flow == _flow) CloseWatch();
                return;
            }
            if (flow != _flow) return;
        }
        await OpenPlayerAsync(ev, flow);
    }

    private async Task RunBreakAsync(ContentClient.WatchBreak br)
    {
        Show(BreakPanel);
        _break = br;
        _breakDone = new TaskCompletionSource();
        BreakSkip.Visibility = br.SkipAllowed ? Visibility.Visible : Visibility.Collapsed;
        BreakContinue.Visibility = Visibility.Collapsed;
        BreakWeb.Visibility = Visibility.Collapsed;
        // The image is tried first; the HTML is shown only when no image loaded, and a WebView
        // failure leaves just the countdown.
        BreakImage.Source = await LogoCache.LoadAsync(br.Image);
        if (BreakImage.Source is null && !string.IsNullOrWhiteSpace(br.Html))
        {
            try
            {
                await BreakWeb.EnsureCoreWebView2Async();
                BreakWeb.NavigateToString(br.Html);
                BreakWeb.Visibility = Visibility.Visible;
            }
            catch (Exception ex) { AppLog.Error("break-html", ex); }
        }
        // One step per second: a DurationSec of 5 shows 5 down to 1 over about 5 s, a zero or
        // negative duration skips the loop, and completing _breakDone ends it early.
        for (var left = br.DurationSec; left > 0 && !_breakDone.Task.IsCompleted; left--)
        {
            BreakCountdown.Text = br.ShowCountdown ? $"The match starts in {left} s" : "";
            await Task.WhenAny(_breakDone.Task, Task.Delay(1000));
        }
        BreakCountdown.Text = "";
        if (br.RequireClick && !_breakDone.Task.IsCompleted)
        {
            BreakContinue.Visibility = Visibility.Visible;
            await _breakDone.Task;
        }
    }

    private void BreakDone_Click(object sender, RoutedEventArgs e) => _breakDone?.TrySetResult();

    private async void BreakCreative_Tapped(object sender, TappedRoutedEventArgs e)
    {
        if (_break is null) return;
        await new ContentClient().RecordWatchBreakClickAsync(_break.AdId);
        if (_break.ClickUrl.Length > 0) await Launcher.LaunchUriAsync(new Uri(_break.ClickUrl));
    }

    private async Task OpenPlayerAsync(MatchEvent ev, int flow)
    {
        Show(PlayerPanel);
        IsPlayerOpen = true;
        PlayerTitle.Text = ev.Matchup;
        PlayerChannel.Text = ev.ChannelName;
        // A blank key from the server falls back to the match's own StreamKey; the flow check
        // after the await keeps a closed watch from starting playback.
        var key = await new ContentClient().EventStreamAsync(AppState.Current.ContentBase, ev.Slug);
        if (string.IsNullOrWhiteSpace(key)) key = ev.StreamKey;
        if (flow != _flow) return;
        Player.Source = MediaSource.CreateFromUri(new Uri(AppState.Current.Config.MediaBase + Uri.EscapeDataString(key)));
        if (_ticket.Length > 0) _heartbeat.Start();
    }

    private void Close_Click(object sender, RoutedEventArgs e) => CloseWatch();

    /// <summary>Stops the flow, leaves the ticket and goes back to the home page.</summary>
    private void CloseWatch()
    {
        // The flow number is bumped first so every pending step of the old flow sees a mismatch,
        // and completing _breakDone lets a running break return at once.
        _flow++;
        _breakDone?.TrySetResult();
        _heartbeat.Stop();
        Player.Source = null;
        IsPlayerOpen = false;
        // The leave call is not awaited, so closing doesn't wait on the waiting room.
        if (_ticket.Length > 0) _ = _room.LeaveAsync(_ticket, DeviceId);
        _ticket = "";
        WatchLayer.Visibility = Visibility.Collapsed;
        ShowHome();
    }

    private void Show(UIElement panel)
    {
        foreach (var p in new UIElement[] { BreakPanel, QueuePanel, PlayerPanel })
            p.Visibility = p == panel ? Visibility.Visible : Visibility.Collapsed;
    }
}
