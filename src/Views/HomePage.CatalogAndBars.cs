/*
 * Drives the home page's filter and status bars: sport chips, tab pills, request flags, channel
 * names, ad slots, the admission wait bar, the visitor-country row and the clock. Saved request
 * keys and fetched counts are merged into the shared live, upcoming, request and league event
 * lists, so the Requested tab and the catalogue can point at one object. Clicking a sport chip
 * sets _sport, rebuilds the chips and rebinds the list. The fingerprint fields _sportsFp and
 * _countryFp let repeated paints skip rebuilding UI. Chips and tabs both go through
 * HoldButtonPaint, so hover and press keep their resting colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using BelveDex.Win.Models;
using BelveDex.Win.Services;
using Windows.System;

namespace BelveDex.Win.Views;

public sealed partial class HomePage : Page
{
    // Local requests are remembered on the device.
    private void RestoreLocalRequests()
    {
        // The saved value is a comma-separated list of slugs or ids. For example, "abc, def,,"
        // yields ["abc", "def"] because empty entries are removed and whitespace is trimmed; an
        // empty string yields no keys.
        var saved = LocalPrefs.GetString("requested_keys", "");
        var keys = saved.Length == 0
            ? Array.Empty<string>()
            : saved.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        foreach (var key in keys)
        {
            // Searches upcoming, then live, then requests, and takes the first event whose slug or
            // id matches case-insensitively; keys with no loaded event are skipped.
            var ev = _upcoming.Concat(_live).Concat(_requests)
                              .FirstOrDefault(x => x.Slug.Equals(key, StringComparison.OrdinalIgnoreCase) ||
                                                   x.Id.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (ev is null) continue;
            ev.Requested = true;
            // A requested event always shows at least one request, and a higher count that is
            // already there is kept.
            ev.RequestCount = Math.Max(ev.RequestCount, 1);
            // Re-add to the Request tab when it is missing there.
            if (_requests.All(x => !SameMatch(x, ev))) _requests.Insert(0, ev);
        }
    }

    /// <summary>
    /// Sport names are de-duplicated case-insensitively, so the first spelling seen wins. Blank
    /// sports never get a chip.
    /// </summary>
    private void BuildSports()
    {
        // Sports revealed by the loaded matches.
        var names = _live.Concat(_upcoming)
            .Concat(_results)
            .Select(e => e.Sport)
            .Where(s => !string.IsNullOrWhiteSpace(s))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(s => s)
            .ToList();

        // Rebuild only when something a chip depends on changed.
        var fp = _sport + "|" + string.Join("|", names);
        // _sport is part of the fingerprint, so changing the selection forces a repaint even when
        // the names are unchanged. For example, selecting "football" with names [Cricket,
        // Football] gives "football|Cricket|Football". An empty row is always rebuilt.
        if (fp == _sportsFp && SportRow.Children.Count > 0) return;
        _sportsFp = fp;

        SportRow.Children.Clear();
        // The "All" chip has an empty key, so it is highlighted when _sport is empty.
        AddSportChip("All", "");
        foreach (var name in names) AddSportChip(name, name);
    }

    /// <summary>
    /// The chip is active when its key matches _sport case-insensitively. An active chip gets white
    /// ink on dark green, and an inactive one gets dark green ink on pale green.
    /// </summary>
    private void AddSportChip(string label, string key)
    {
        // A glyph that reflects the sport, beside the name.
        var ink = _sport.Equals(key, StringComparison.OrdinalIgnoreCase)
            ? Windows.UI.Color.FromArgb(255, 255, 255, 255)
            : Windows.UI.Color.FromArgb(255, 18, 61, 39);
        // The glyph receives the label rather than the key, so the "All" chip asks for the sport
        // "All".
        var glyph = new SportGlyphView { Sport = label, Width = 14, Height = 14,
                                         GlyphColor = ink, VerticalAlignment = VerticalAlignment.Center };
        var stack = new StackPanel { Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal,
                                     Spacing = 8 };
        stack.Children.Add(glyph);
        stack.Children.Add(new TextBlock { Text = label, FontSize = 12, FontWeight = FontWeights.SemiBold,
                                           Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(ink),
                                           VerticalAlignment = VerticalAlignment.Center });

        // Plain Button in the resting tab-pill colours, with the theme's
        // PointerOver/Pressed states patched to the same color.
        var active = _sport.Equals(key, StringComparison.OrdinalIgnoreCase);
        var fill = active ? Windows.UI.Color.FromArgb(255, 18, 113, 58) : Windows.UI.Color.FromArgb(255, 228, 244, 234);
        // Tag carries the filter key. The fixed width makes every chip the same size.
        var btn = new Button
        {
            Content = stack,
            Tag = key,
            MinWidth = 120,
            Width = 120,
            Height = 36,
            Padding = new Thickness(10, 0, 10, 0),
            CornerRadius = new CornerRadius(18),
            HorizontalContentAlignment = HorizontalAlignment.Left,
        };
        HoldButtonPaint(btn, fill, ink);
        // _sport must be set before BuildSports, because the new value changes the fingerprint and
        // moves the highlight. BindList then rebinds the list under the new filter.
        btn.Click += (_, _) =>
        {
            _sport = key;
            BuildSports();
            BindList(true);
        };
        SportRow.Children.Add(btn);
    }

    /// <summary>
    /// A tab is lit only when _tab equals its string, so any other value leaves all five tabs
    /// unlit.
    /// </summary>
    private void PaintTabs()
    {
        PaintTab(TabUpcoming, _tab == "upcoming");
        PaintTab(TabLeagues,  _tab == "leagues");
        PaintTab(TabRequest,  _tab == "request");
        PaintTab(TabLive,     _tab == "live");
        PaintTab(TabResults,  _tab == "results");
    }

    // Marks the catalogue copy of each request as requested, keeps the higher
    // count, and points the Requested tab at the catalogue copy.
    private void AttachRequestsToCatalog()
    {
        // Live events come before upcoming ones, so a live copy is found first when both would
        // match.
        var live = _live.Concat(_upcoming).ToList();
        for (int i = 0; i < _requests.Count; i++)
        {
            var req = _requests[i];
            // Requests with no catalogue partner under SameMatch stay as they are.
            var fromLive = live.FirstOrDefault(x => SameMatch(x, req));
            if (fromLive is null) continue;
            fromLive.Requested = true;
            // The catalogue copy takes the largest of its own count, the request's count and 1.
            // For example, catalogue 2 and request 5 give 5, and 0 and 0 give 1.
            fromLive.RequestCount = Math.Max(fromLive.RequestCount,
                                             Math.Max(req.RequestCount, 1));
            // After the swap, the Requested tab holds the catalogue object itself, so later flag
            // and count changes show in both places.
            if (!ReferenceEquals(fromLive, req)) _requests[i] = fromLive;
        }
    }

    // Channel names known by slug or id, applied to watchable rows.
    private static void ApplyChannelNames(List<MatchEvent> list, Dictionary<string, string> names)
    {
        // The slug is tried first. The id is used only when the slug is blank, unmapped or mapped
        // to an empty name, and rows that cannot be watched are never touched.
        foreach (var ev in list)
        {
            if (!ev.CanWatch) continue;
            if (!string.IsNullOrWhiteSpace(ev.Slug)
                && names.TryGetValue(ev.Slug, out var name) && name.Length > 0)
                ev.SetChannelName(name);
            else if (!string.IsNullOrWhiteSpace(ev.Id)
                     && names.TryGetValue(ev.Id, out var byId) && byId.Length > 0)
                ev.SetChannelName(byId);
        }
    }

    // Per-row fetch, only for watchable rows the bulk pass left without a channel name.
    private async Task FillMissingChannelNamesAsync(string api, IEnumerable<MatchEvent> events)
    {
        // One client serves every fetch, and the rows are fetched one after another. A failure is
        // logged and the loop moves on to the next row.
        ContentClient client = new();
        foreach (var ev in events)
        {
            // Rows without a slug are skipped because the stream lookup is keyed by slug.
            if (!ev.CanWatch || !string.IsNullOrWhiteSpace(ev.ChannelName)
                || string.IsNullOrWhiteSpace(ev.Slug)) continue;
            try
            {
                var stream = await client.EventStreamAsync(api, ev.Slug);
                if (!string.IsNullOrWhiteSpace(stream)) ev.SetChannelName(stream);
            }
            catch (Exception ex) { AppLog.Error("channel-detail:" + ev.Slug, ex); }
        }
    }

    // Carries has_stream from the live/upcoming catalogue over to the request and
    // league rows, matched by slug first and then by id.
    private void SyncWatchFromCatalog()
    {
        // Ids and slugs share one case-insensitive map.
        var flags = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        void Apply(List<MatchEvent> list)
        {
            foreach (var ev in list)
            {
                if (!string.IsNullOrWhiteSpace(ev.Slug) && flags.TryGetValue(ev.Slug, out var bySlug))
                    ev.HasStream = bySlug;
                else if (!string.IsNullOrWhiteSpace(ev.Id) && flags.TryGetValue(ev.Id, out var byId))
                    ev.HasStream = byId;
            }
        }

        // Later writes overwrite earlier ones, so an upcoming event wins over a live one on a
        // shared key.
        foreach (var ev in _live.Concat(_upcoming))
        {
            if (!string.IsNullOrWhiteSpace(ev.Id)) flags[ev.Id] = ev.HasStream;
            if (!string.IsNullOrWhiteSpace(ev.Slug)) flags[ev.Slug] = ev.HasStream;
        }
        // Only the request rows and each league group's events receive the flags. Rows with no
        // matching key keep their own HasStream.
        Apply(_requests);
        foreach (var g in _leagues) Apply(g.Events);
    }

    /// <summary>
    /// Takes the larger of the id count and the slug count and only ever raises RequestCount. For
    /// example, id 3, slug 7 and current 5 give 7, while a current count of 9 stays 9. An empty map
    /// returns at once.
    /// </summary>
    private static void ApplyCounts(List<MatchEvent> items, Dictionary<string, int> counts)
    {
        if (counts.Count == 0) return;
        foreach (var ev in items)
        {
            var c = 0;
            if (!string.IsNullOrWhiteSpace(ev.Id) && counts.TryGetValue(ev.Id, out var byId)) c = byId;
            if (!string.IsNullOrWhiteSpace(ev.Slug) && counts.TryGetValue(ev.Slug, out var bySlug))
                c = Math.Max(c, bySlug);
            if (c > ev.RequestCount) ev.RequestCount = c;
        }
    }

    // MARK: Ads

    private async Task LoadAdsAsync()
    {
        // The XAML writes below need the UI thread.
        if (!DispatcherQueue.HasThreadAccess) { DispatcherQueue.TryEnqueue(() => _ = LoadAdsAsync()); return; }

        // Fetches the banner configuration once for both slots.
        var c = new ContentClient();
        var banners = await c.AppBannersAsync();

        // Ads show only when both the global switch and the Windows switch are on.
        var enabled = banners.Enabled && banners.WindowsEnabled;

        // The label and both slots are shown or hidden together.
        AdLabel.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
        AdSlotA.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
        AdSlotB.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;

        if (!enabled) return;

        // Slot A is filled before slot B starts, each with its own image, web view and fallback
        // controls.
        await LoadMediaAsync(AdSlotA, banners.WindowsA, AdImageA, AdWebA, AdFallbackA);
        await LoadMediaAsync(AdSlotB, banners.WindowsB, AdImageB, AdWebB, AdFallbackB);
    }

    /// <summary>
    /// Fills one slot according to the creative's source kind. None returns early, before the link
    /// is stored, and every other kind ends with the link stored and the slot made visible.
    /// </summary>
    private static async Task FillAppAdAsync(FrameworkElement slot, Image img, WebView2 web, UIElement fallback,
                                             ContentClient.AppBannerCreative ad)
    {
        switch (ad.Source)
        {
            // No banner for this side — collapse the slot entirely.
            case ContentClient.AppBannerSource.None:
                slot.Visibility = Visibility.Collapsed;
                fallback.Visibility = Visibility.Collapsed;
                return;

            case ContentClient.AppBannerSource.Url:
                // If the image does not load and LoadAsync returns null, the fallback element is
                // shown instead.
                var source = await LogoCache.LoadAsync(ad.ImageURL);

                if (source is not null)
                {
                    img.Source = source;
                    img.Visibility = Visibility.Visible;
                    fallback.Visibility = Visibility.Collapsed;
                    break;
                }

                img.Visibility = Visibility.Collapsed;
                fallback.Visibility = Visibility.Visible;

                break;

            case ContentClient.AppBannerSource.Html:
                // The CoreWebView2 is made ready before NavigateToString, which needs an
                // initialized core to load the HTML.
                await InitializeWebViewAsync(web);

                web.NavigateToString(ad.HtmlContent);

                break;

            default:
                break;
        }

        // AdSlot_Tapped reads this Tag to open the link.
        slot.Tag = ad.LinkURL;
        slot.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// EnsureCoreWebView2Async returns a WinRT action, and AsTask turns it into an awaitable Task.
    /// </summary>
    private static Task InitializeWebViewAsync(WebView2 web) => web.EnsureCoreWebView2Async().AsTask();

    private void AdSlot_Tapped(object sender, TappedRoutedEventArgs e)
    {
        if (sender is not FrameworkElement element)
            return;

        // A missing or non-string Tag becomes empty and then fails the prefix check, which accepts
        // both http and https links.
        var raw = (element.Tag as string ?? "").Trim();

        if (!raw.StartsWith("http", StringComparison.OrdinalIgnoreCase)) return;

        _ = Launcher.LaunchUriAsync(new Uri(raw));
    }

    /// <summary>
    /// An active tab gets white fill, dark ink and semibold text; an inactive tab gets a
    /// transparent fill, muted green ink and normal weight.
    /// </summary>
    private static void PaintTab(Button btn, bool on)
    {
        var bg = on ? Windows.UI.Color.FromArgb(255, 255, 255, 255)
                    : Windows.UI.Color.FromArgb(0, 0, 0, 0);
        var ink = on ? Windows.UI.Color.FromArgb(255, 18, 61, 39)
                     : Windows.UI.Color.FromArgb(255, 88, 114, 96);
        HoldButtonPaint(btn, bg, ink);
        btn.FontWeight = on ? FontWeights.SemiBold : FontWeights.Normal;
    }

    // WinUI Button states (PointerOver, Pressed, …) restyle the control no
    // matter what Background/Foreground are set to, so override the theme
    // resources themselves.
    private static void HoldButtonPaint(Button btn, Windows.UI.Color bg, Windows.UI.Color fg)
    {
        // One brush of each colour is reused for every state, so hover, press and disabled look
        // the same as the resting state.
        var fill = new Microsoft.UI.Xaml.Media.SolidColorBrush(bg);
        var ink = new Microsoft.UI.Xaml.Media.SolidColorBrush(fg);

        btn.Background = fill;
        btn.Foreground = ink;

        foreach (var key in new[]
        {
            "ButtonBackground", "ButtonBackgroundPointerOver", "ButtonBackgroundPressed", "ButtonBackgroundDisabled",
        })
        {
            // Setting these keys in the button's own Resources overrides the theme lookup for this
            // button only.
            btn.Resources[key] = fill;
        }

        foreach (var key in new[]
        {
            "ButtonForeground", "ButtonForegroundPointerOver", "ButtonForegroundPressed", "ButtonForegroundDisabled",
        })
        {
            btn.Resources[key] = ink;
        }

        // The border is made transparent for the rest, hover and pressed states.
        var none = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(0, 0, 0, 0));

        btn.Resources["ButtonBorderBrush"] = none;
        btn.Resources["ButtonBorderBrushPointerOver"] = none;
        btn.Resources["ButtonBorderBrushPressed"] = none;
    }

    // MARK: Waiting + countries

    private async Task LoadWaitBarAsync()
    {
        // The admission fetch and painting live in RefreshWaitStatsAsync.
        await RefreshWaitStatsAsync();
    }

    // Pulses the wait indicator; started once.
    private void StartWaitPulse()
    {
        // Repeated calls do nothing once the storyboard exists in _waitPulse.
        if (_waitPulse is not null) return;
        // Scale runs from 1 to 1.9 and back, with 900 ms each way, so one pulse lasts 1.8 s. X and
        // Y share these values, so the pulse grows evenly.
        var growX = new Microsoft.UI.Xaml.Media.Animation.DoubleAnimation
        {
            From = 1.0, To = 1.9, AutoReverse = true,
            Duration = new Microsoft.UI.Xaml.Duration(TimeSpan.FromMilliseconds(900)),
            RepeatBehavior = Microsoft.UI.Xaml.Media.Animation.RepeatBehavior.Forever,
        };
        var growY = new Microsoft.UI.Xaml.Media.Animation.DoubleAnimation
        {
            From = 1.0, To = 1.9, AutoReverse = true,
            Duration = new Microsoft.UI.Xaml.Duration(TimeSpan.FromMilliseconds(900)),
            RepeatBehavior = Microsoft.UI.Xaml.Media.Animation.RepeatBehavior.Forever,
        };
        // The ring fades from 0.42 to 0.08 opacity in step with the growth.
        var ringFade = new Microsoft.UI.Xaml.Media.Animation.DoubleAnimation
        {
            From = 0.42, To = 0.08, AutoReverse = true,
            Duration = new Microsoft.UI.Xaml.Duration(TimeSpan.FromMilliseconds(900)),
            RepeatBehavior = Microsoft.UI.Xaml.Media.Animation.RepeatBehavior.Forever,
        };
        // The targets are set by property name, so WaitPulseScale must expose ScaleX and ScaleY.
        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(growX, WaitPulseScale);
        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTargetProperty(growX, "ScaleX");
        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(growY, WaitPulseScale);
        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTargetProperty(growY, "ScaleY");
        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTarget(ringFade, WaitPulseRing);
        Microsoft.UI.Xaml.Media.Animation.Storyboard.SetTargetProperty(ringFade, "Opacity");
        _waitPulse = new Microsoft.UI.Xaml.Media.Animation.Storyboard();
        _waitPulse.Children.Add(growX);
        _waitPulse.Children.Add(growY);
        _waitPulse.Children.Add(ringFade);
        _waitPulse.Begin();
    }

    private void PaintWaitBar(AdmissionStats stats)
    {
        // The status is red when admission is paused or watching is not allowed, and green
        // otherwise.
        var dot = stats.Paused || !stats.CanWatch
            ? Windows.UI.Color.FromArgb(255, 159, 18, 57)
            : Windows.UI.Color.FromArgb(255, 24, 113, 58);
        WaitDot.Fill = new Microsoft.UI.Xaml.Media.SolidColorBrush(dot);
        // Same status colour as the dot, faded.
        WaitPulseRing.Fill = new Microsoft.UI.Xaml.Media.SolidColorBrush(
            Windows.UI.Color.FromArgb(80, dot.R, dot.G, dot.B));
        // The home count has no cap, so the limit is shown as ∞.
        WaitHome.Text = $"Home  {stats.HomeActive} / ∞";
        // A StreamMax of zero or less shows a dash; otherwise the text reads, for example,
        // "Streaming  3 / 10".
        WaitStream.Text = stats.StreamMax > 0
            ? $"Streaming  {stats.StreamActive} / {stats.StreamMax}"
            : $"Streaming  {stats.StreamActive} / —";
        WaitQueue.Text = stats.QueueMax > 0
            ? $"Queue  {stats.Queue} / {stats.QueueMax}"
            : $"Queue  {stats.Queue}";
        // Not awaited, so the bar text updates while the flags load.
        _ = PaintCountriesAsync(stats.Countries);
    }

    private async Task PaintCountriesAsync(List<VisitorCountry> countries)
    {
        // A full rebuild re-fetches every flag; when the set is identical,
        // only the counts are updated.
        var fp = string.Join("|", countries.Select(c => c.Code));
        // The fingerprint holds only the codes in order. When only the counts change, the row is
        // patched in place, while a new code or a new order triggers a full rebuild.
        if (fp == _countryFp && CountryRow.Children.Count > 0)
        {
            var counts = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            // Empty codes are skipped, and for a duplicate code the last count wins.
            foreach (var c in countries) if (c.Code.Length > 0) counts[c.Code] = c.Online;
            foreach (var child in CountryRow.Children)
            {
                // Only the count text blocks carry a code Tag, so the flag images are passed over.
                if (child is TextBlock tb && tb.Tag is string code && counts.TryGetValue(code, out var v))
                    tb.Text = $"({v})";
            }
            CountryBar.Visibility = countries.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            return;
        }
        _countryFp = fp;

        // The fingerprint is already stored, so an empty list clears the row and hides the bar.
        if (countries.Count == 0)
        {
            CountryRow.Children.Clear();
            CountryBar.Visibility = Visibility.Collapsed;
            return;
        }

        CountryBar.Visibility = Visibility.Visible;
        var images = new List<Image>();
        // Each country adds a flag image followed by its count text, so the children alternate
        // image and text.
        CountryRow.Children.Clear();

        foreach (var item in countries)
        {
            var img = new Image
            {
                Width = 22, Height = 16, Stretch = Microsoft.UI.Xaml.Media.Stretch.Uniform,
                VerticalAlignment = VerticalAlignment.Center,
            };
            images.Add(img);
            CountryRow.Children.Add(img);
            CountryRow.Children.Add(new TextBlock
            {
                Text = $"({item.Online})", Tag = item.Code, FontSize = 12, FontWeight = FontWeights.SemiBold,
                Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 18, 61, 39)),
                VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 0, 0),
            });
        }

        // Flags load one at a time after the whole row exists, so the counts appear first. A null
        // load leaves that flag blank.
        for (int i = 0; i < countries.Count; i++)
            images[i].Source = await LogoCache.LoadAsync(countries[i].Flag);
    }

    // MARK: Clock

    // Bangladesh Standard Time clock; falls back to local time.
    private void PaintClock()
    {
        try
        {
            // FindSystemTimeZoneById throws when the zone id is unknown on the machine, which
            // sends control to the local-time branch.
            var tz = TimeZoneInfo.FindSystemTimeZoneById("Bangladesh Standard Time");
            var now = TimeZoneInfo.ConvertTime(DateTimeOffset.Now, tz);
            // The date shows the abbreviated weekday, the day without a leading zero, the
            // abbreviated month and a four-digit year, and the time is on a 24-hour clock.
            ClockDate.Text = now.ToString("ddd · d MMM · yyyy");
            ClockTime.Text = now.ToString("HH:mm:ss");
        }
        catch
        {
            var now = DateTime.Now;
            ClockDate.Text = now.ToString("ddd · d MMM · yyyy");
            ClockTime.Text = now.ToString("HH:mm:ss");
        }
    }
}
