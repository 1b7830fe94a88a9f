/*
 * Loads match content into per-tab lists, patches existing rows in place, and binds whichever list
 * the selected tab shows. LoadAsync fetches six feeds at once, merges them, applies request counts
 * and channel names, groups events into leagues, then calls BindList. BindList compares a
 * fingerprint string with _boundFp and sets a new ItemsSource only when the fingerprint differs or
 * a rebind is forced. The league view keeps shared state in _leagueDateKey and _leagueSport; the
 * date buttons, calendar and sport chips each change it, call RebuildLeagues, then force a rebind.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using BelveDex.Win.Models;
using BelveDex.Win.Services;

namespace BelveDex.Win.Views;

public sealed partial class HomePage : Page {
    /// <summary>Re-fetch merge-style; sets a new ItemsSource (fresh containers)
    /// only when the key set changed — otherwise in-place patching.</summary>
    private async Task LoadAsync(bool silent = false) {
        // Silent loads (polling) leave the spinner and empty text alone, and send errors to the
        // log instead of the screen.
        if (!silent) {
            Busy.IsActive = true;
            Busy.Visibility = Visibility.Visible;
            EmptyText.Visibility = Visibility.Collapsed;
        }
        try {
            var api = AppState.Current.ContentBase;
            var client = new ContentClient();
            // All six requests start before the single await, so they run concurrently; if any one
            // fails, the await throws before any list is merged.
            var liveTask = client.LiveAsync(api);
            var upTask = client.UpcomingAsync(api);
            var resTask = client.ResultsAsync(api);
            var reqTask = client.RequestsAsync();
            var countTask = client.RequestCountsAsync();
            var namesTask = client.ChannelNamesAsync();
            await Task.WhenAll(liveTask, upTask, resTask, reqTask, countTask, namesTask);
            // The changed flag from MergeList is not read here; BindList's fingerprint decides
            // whether to rebind.
            MergeList(_live, liveTask.Result);
            MergeList(_upcoming, upTask.Result);
            MergeList(_results, resTask.Result);
            // keepLocal keeps rows marked Requested even when the server no longer returns them.
            MergeList(_requests, reqTask.Result, keepLocal: true);
            var counts = countTask.Result;
            // Counts are applied after merging so they land on the patched or newly added row
            // objects that stay bound.
            ApplyCounts(_upcoming, counts);
            ApplyCounts(_requests, counts);
            AttachRequestsToCatalog();
            SyncWatchFromCatalog();
            var names = namesTask.Result;
            ApplyChannelNames(_live, names);
            ApplyChannelNames(_upcoming, names);
            ApplyChannelNames(_results, names);
            ApplyChannelNames(_requests, names);
            // Runs after the bulk name map, covering live and upcoming rows only.
            await FillMissingChannelNamesAsync(api, _live.Concat(_upcoming));
            RestoreLocalRequests();

            // Grouping runs after every merge and enrichment step so league groups see the final
            // data.
            BuildLeagues();

            TabUpcoming.Content = $"Upcoming  {_upcoming.Count}";
            TabLeagues.Content = $"Leagues  {_leagues.Count}";
            TabRequest.Content = $"Request  {_requests.Count}";
            TabLive.Content = $"Live  {_live.Count}";
            TabResults.Content = $"Result  {_results.Count}";
            if (!silent) ApplyPublicPages();
            BuildSports();
            BindList(force: false); // no rebind while nothing changed — row taps stay live
            // Not awaited, so the list shows before images arrive; events that already hold a
            // bitmap are skipped, so repeated polls do not reload logos.
            _ = LoadLogosAsync(_live.Concat(_upcoming).Concat(_results).Concat(_requests).Concat(_leagues.SelectMany(g => g.Events)));
            if (!silent) _ = LoadAdsAsync();
        } catch (Exception ex) {
            // A foreground failure replaces the empty-state text with the exception message; a
            // silent poll only logs it and keeps the current rows.
            if (!silent) {
                EmptyText.Text = ex.Message;
                EmptyText.Visibility = Visibility.Visible;
            } else AppLog.Error("content-poll", ex);
        } finally {
            if (!silent) {
                Busy.IsActive = false;
                Busy.Visibility = Visibility.Collapsed;
            }
        }
    }

    private async Task LoadLogosAsync(IEnumerable<MatchEvent> events) {
        // Off the UI thread it re-queues itself on the page's dispatcher and returns, so the
        // bitmap properties are always set from the UI thread.
        if (!DispatcherQueue.HasThreadAccess) {
            DispatcherQueue.TryEnqueue(() => _ = LoadLogosAsync(events));
            return;
        }
        // Logos load one after another, each awaited before the next.
        foreach (var ev in events) {
            if (!string.IsNullOrWhiteSpace(ev.HomeLogo) && ev.HomeBitmap == null)
                ev.HomeBitmap = await LogoCache.LoadAsync(ev.HomeLogo);
            if (!string.IsNullOrWhiteSpace(ev.AwayLogo) && ev.AwayBitmap == null)
                ev.AwayBitmap = await LogoCache.LoadAsync(ev.AwayLogo);
        }
    }

    /// <summary>True when the fetch changed the key set (rows added/removed).
    /// Existing rows are patched in place so existing watchers and
    /// the scroll position are never disturbed.</summary>
    private static bool MergeList(List<MatchEvent> dest, List<MatchEvent> incoming, bool keepLocal = false) {
        // Incoming rows indexed by key, case-insensitively; the first row wins on duplicate keys
        // and rows with empty keys are skipped.
        var byKey = new Dictionary<string, MatchEvent>(StringComparer.OrdinalIgnoreCase);
        foreach (var e in incoming) if (e.Key.Length > 0 && !byKey.ContainsKey(e.Key)) byKey[e.Key] = e;
        // An empty list that receives any rows counts as changed.
        var changed = dest.Count == 0 && incoming.Count > 0;
        // Walks backwards so RemoveAt never shifts an index still to be visited; rows with empty
        // keys are never patched or removed.
        for (var i = dest.Count - 1; i >= 0; i--) {
            var k = dest[i].Key;
            if (k.Length == 0) continue;
            if (byKey.TryGetValue(k, out var fresh)) {
                dest[i].Patch(fresh);
                // Taking the key out means a second dest row with the same key finds no match:
                // with dest [a, a] and incoming [a], the later row is patched and the earlier one
                // is removed unless kept as a local request.
                byKey.Remove(k);
            } else if (!keepLocal || !dest[i].Requested) {
                dest.RemoveAt(i);
                changed = true;
            }
        }
        // Example: dest [A, B], incoming [b, C] gives B patched from b, A removed, C appended, so
        // dest becomes [B, C] and the result is true. Duplicates in incoming are added once,
        // because the Any check then finds the first copy.
        foreach (var ev in incoming) {
            if (ev.Key.Length == 0) continue;
            if (dest.Any(d => d.Key.Equals(ev.Key, StringComparison.OrdinalIgnoreCase))) continue;
            dest.Add(ev);
            changed = true;
        }
        return changed;
    }

    private void BindList(bool force = true) {
        // The leagues tab swaps the event list and sport row for the league list and its date
        // toolbar.
        var leagues = _tab == "leagues";
        LeagueList.Visibility = leagues ? Visibility.Visible : Visibility.Collapsed;
        EventList.Visibility = leagues ? Visibility.Collapsed : Visibility.Visible;
        SportRow.Visibility = leagues ? Visibility.Collapsed : Visibility.Visible;
        LeagueToolbar.Visibility = leagues ? Visibility.Visible : Visibility.Collapsed;

        if (leagues) {
            PaintLeagueDateBar();
            // Rebind only when the grouping changed — otherwise row taps stay
            // live (a new ItemsSource discards the old containers).
            var fpLg = _leagueDateKey + ":" + _leagueSport + "|" + string.Join("|", _leagues.Select(g => g.Key));
            // The fingerprint joins date key, sport and group keys; since _boundFp is shared with
            // the event list, whose fingerprint has a different form, switching tabs always
            // rebinds.
            if (force || fpLg != _boundFp || LeagueList.ItemsSource == null) {
                _boundFp = fpLg;
                LeagueList.ItemsSource = _leagues.ToList();
            }
            EmptyText.Visibility = _leagues.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            // Separates "no league events at all" from "none on the chosen day".
            EmptyText.Text = _leagueEvents.Count == 0 ? "No leagues right now." : "No leagues for this day.";
            TickVisibleClocks();
            return;
        }
        var items = VisibleItems();
        // Besides the keys, each entry carries the watchable flag, live flag and start time, e.g.
        // "live:football:k1:w:l:<start>|k2:<start>", so any change that can reorder the sort also
        // rebinds.
        var fp = _tab + ":" + _sport + ":" + string.Join("|", items.Select(e => e.Key + (e.CanWatch ? ":w" : "") + (e.IsLive ? ":l" : "") + ":" + e.StartsAt));
        if (force || fp != _boundFp || EventList.ItemsSource == null) {
            _boundFp = fp;
            // ToList binds a copy, so later merges into the source list do not change the bound
            // collection behind the view's back.
            EventList.ItemsSource = items.ToList();
        }
        EmptyText.Text = _tab == "request" ? "No match requests yet." : "No matches right now.";
        EmptyText.Visibility = items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        TickVisibleClocks();
    }

    private List<MatchEvent> VisibleItems() {
        if (_tab == "leagues")
            return _leagues.SelectMany(g => g.Events).ToList();
        // Any unrecognised tab value falls back to the live list.
        var src = _tab switch { "upcoming" => _upcoming, "request" => _requests, "results" => _results, _ => _live };
        var items = src;
        // A sport filter matches either the display name or the slug, ignoring case; blank means
        // no filter.
        if (!string.IsNullOrWhiteSpace(_sport))
            items = items.Where(e => e.Sport.Equals(_sport, StringComparison.OrdinalIgnoreCase) ||
                                     e.SportSlug.Equals(_sport, StringComparison.OrdinalIgnoreCase)).ToList();
        return SortMatches(items, _tab == "results");
    }

    private static List<MatchEvent> SortMatches(IEnumerable<MatchEvent> src, bool results = false) {
        // Results are newest first; other tabs put watchable live rows first, then other watchable
        // rows, then earliest start, then title.
        if (results) return src.OrderByDescending(StartOf).ThenBy(e => e.Title, StringComparer.OrdinalIgnoreCase).ToList();
        return src
            .OrderByDescending(e => e.CanWatch && e.IsLive)
            .ThenByDescending(e => e.CanWatch)
            .ThenBy(StartOf)
            .ThenBy(e => e.Title, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// An unparseable StartsAt becomes MaxValue, so that row sorts last in ascending tabs but first
    /// in the descending results tab.
    /// </summary>
    private static DateTimeOffset StartOf(MatchEvent e) =>
        DateTimeOffset.TryParse(e.StartsAt, out var d) ? d : DateTimeOffset.MaxValue;

    private void TickVisibleClocks() {
        var countdown = AppState.Current.Pages.ShowCountdown;
        // Clocks are ticked only for rows the current tab shows; on the leagues tab that is every
        // event in every group.
        foreach (var ev in VisibleItems()) ev.TickClock(countdown);
    }

    private void BuildLeagues() {
        // Requests are left out; an event present in several lists keeps the copy found first in
        // live, then upcoming, then results order.
        _leagueEvents = _live.Concat(_upcoming).Concat(_results)
            .GroupBy(e => e.Key, StringComparer.OrdinalIgnoreCase)
            .Select(g => g.First())
            .ToList();
        RebuildLeagues();
    }

    private void RebuildLeagues() {
        var dateLabel = ContentTimes.FormatDayLabel(_leagueDateKey);
        // Groups are limited to the selected date and sport, and each receives the same day label.
        _leagues = LeagueGroups.ForDate(_leagueEvents, _leagueDateKey)
            .Where(g => LeagueGroups.MatchesSport(g, _leagueSport))
            .Select(g => { g.DateLabel = dateLabel; return g; })
            .ToList();
        TabLeagues.Content = $"Leagues  {_leagues.Count}";
        // The chip counts come from the date's groups before the sport filter, so each chip can
        // show its own count.
        BuildLeagueSports();
    }

    private void PaintLeagueDateBar() {
        LeagueDateLabel.Text = ContentTimes.FormatDayLabel(_leagueDateKey);
        var green = Windows.UI.Color.FromArgb(255, 0x12, 0x71, 0x3A);
        var white = Windows.UI.Color.FromArgb(255, 0xFF, 0xFF, 0xFF);
        var soft = Windows.UI.Color.FromArgb(255, 0xE4, 0xF4, 0xEA);
        var dark = Windows.UI.Color.FromArgb(255, 0x12, 0x3D, 0x27);
        // Colours are reapplied on every bind through HoldButtonPaint.
        HoldButtonPaint(LeagueDateBtn, green, white);
        LeagueDateLabel.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(white);
        HoldButtonPaint(LeaguePrev, soft, dark);
        HoldButtonPaint(LeagueNext, soft, dark);
    }

    private void BuildLeagueSports() {
        var groups = LeagueGroups.ForDate(_leagueEvents, _leagueDateKey);
        var tabs = new[] { ("", "All"), ("football", "Football"), ("cricket", "Cricket") };
        // The chips are rebuilt only when the sport, date or the groups' sports change.
        var fp = _leagueSport + "|" + _leagueDateKey + "|" + string.Join(",", groups.Select(g => g.SportSlug + "/" + g.Sport));
        // The chip row is rebuilt only when this fingerprint changes or the row is empty; because
        // the selected sport is part of it, a chip click redraws the highlight.
        if (fp == _leagueSportsFp && LeagueSportRow.Children.Count > 0) return;
        _leagueSportsFp = fp;
        LeagueSportRow.Children.Clear();
        foreach (var (key, label) in tabs) {
            // The empty key is "All" and counts every group for the date.
            var count = key.Length == 0
                ? groups.Count
                : groups.Count(g => LeagueGroups.MatchesSport(g, key));
            AddLeagueSportChip(label, key, count);
        }
    }

    /// <summary>One sport tab with the sport's glyph and a league-count badge;
    /// a click applies its own filter.</summary>
    private void AddLeagueSportChip(string label, string key, int count) {
        var selected = _leagueSport.Equals(key, StringComparison.OrdinalIgnoreCase);
        var fg = selected ? Windows.UI.Color.FromArgb(255, 255, 255, 255) : Windows.UI.Color.FromArgb(255, 0x12, 0x3D, 0x27);
        var content = new StackPanel {
            Orientation = Orientation.Horizontal, Spacing = 8,
        };
        var glyph = new SportGlyphView {
            Sport = label, Width = 14, Height = 14, GlyphColor = fg,
            VerticalAlignment = VerticalAlignment.Center
        };
        content.Children.Add(glyph);
        content.Children.Add(new TextBlock {
            Text = label, FontSize = 12, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(fg),
            VerticalAlignment = VerticalAlignment.Center
        });
        content.Children.Add(new Border {
            Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                selected ? Windows.UI.Color.FromArgb(255, 0xFF, 0xFF, 0xFF) : Windows.UI.Color.FromArgb(255, 0xE4, 0xF4, 0xEA)),
            CornerRadius = new CornerRadius(10), Padding = new Thickness(6, 2, 6, 2),
            Child = new TextBlock {
                Text = count.ToString(), FontSize = 11, FontWeight = Microsoft.UI.Text.FontWeights.Bold,
                Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(
                    selected ? Windows.UI.Color.FromArgb(255, 0x12, 0x71, 0x3A) : Windows.UI.Color.FromArgb(255, 0x12, 0x3D, 0x27))
            }
        });
        var normalBg = selected
            ? Windows.UI.Color.FromArgb(255, 0x12, 0x71, 0x3A)
            : Windows.UI.Color.FromArgb(255, 0xE4, 0xF4, 0xEA);
        var btn = new Button {
            Content = content,
            Tag = key,
            MinWidth = 120,
            Height = 36,
            Padding = new Thickness(10, 0, 10, 0),
            CornerRadius = new CornerRadius(18),
            HorizontalContentAlignment = HorizontalAlignment.Left,
        };
        HoldButtonPaint(btn, normalBg, fg);
        // The selected chip also overrides the button's ContentPresenterForeground resource with
        // the chip's foreground colour.
        if (selected) btn.Resources["ContentPresenterForeground"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(fg);
        // The lambda captures this chip's key; a forced rebind is needed because the new groups
        // must become a new ItemsSource.
        btn.Click += (_, _) => { _leagueSport = key; RebuildLeagues(); BindList(force: true); };
        LeagueSportRow.Children.Add(btn);
    }

    private void LeaguePrev_Click(object sender, RoutedEventArgs e) {
        // Moves the league date back one day and shows that day's groups.
        _leagueDateKey = ContentTimes.ShiftDateKey(_leagueDateKey, -1);
        RebuildLeagues();
        BindList(force: true);
    }

    private void LeagueNext_Click(object sender, RoutedEventArgs e) {
        _leagueDateKey = ContentTimes.ShiftDateKey(_leagueDateKey, 1);
        RebuildLeagues();
        BindList(force: true);
    }

    private void LeagueDate_Click(object sender, RoutedEventArgs e) {
        var picker = new CalendarView {
            SelectionMode = CalendarViewSelectionMode.Single,
            MinWidth = 320,
        };
        // The calendar opens on the current date only when the key parses.
        if (TryParseDateKey(_leagueDateKey, out var selected)) {
            picker.SetDisplayDate(selected);
            picker.SelectedDates.Add(selected);
        }
        picker.SelectedDatesChanged += (_, args) => {
            // Deselections raise this event too, with no added dates, and are ignored.
            if (args.AddedDates.Count == 0) return;
            var date = args.AddedDates[0].DateTime;
            // Written as invariant yyyy-MM-dd, the form TryParseDateKey splits.
            _leagueDateKey = date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            // Held in a field so this handler can close the flyout that contains it.
            _leagueDateFlyout?.Hide();
            RebuildLeagues();
            BindList(force: true);
        };
        _leagueDateFlyout = new Flyout { Content = picker };
        _leagueDateFlyout.ShowAt(LeagueDateBtn);
    }

    private static bool TryParseDateKey(string dateKey, out DateTimeOffset date) {
        date = default;
        var parts = dateKey.Split('-');
        if (parts.Length != 3) return false;
        if (!int.TryParse(parts[0], out var year)) return false;
        if (!int.TryParse(parts[1], out var month)) return false;
        if (!int.TryParse(parts[2], out var day)) return false;
        // A month or day out of range still passes the integer checks, and the constructor then
        // throws. Noon UTC keeps the date on the same calendar day across most time zones.
        date = new DateTimeOffset(year, month, day, 12, 0, 0, TimeSpan.Zero);
        return true;
    }

    private void LeagueHeader_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e) {
        if (sender is not FrameworkElement fe || fe.Tag is not LeagueGroup g) return;
        g.Expanded = !g.Expanded;
        // Collapsed groups have no visible rows, so clocks and logos are brought up to date when a
        // group opens.
        if (g.Expanded) { TickVisibleClocks(); _ = LoadLogosAsync(g.Events); }
    }
}
