/*
 * Fills home-page ad slots with an image or HTML creative and refreshes the waiting-room stats
 * bar. LoadMediaAsync stores the click URL on the slot, tries the image through LogoCache first,
 * and uses the HTML creative in the WebView2 only when there is no image or it fails to load.
 * RefreshWaitStatsAsync uses the _waitBusy flag to skip overlapping calls, chooses a stats request
 * by whether the player is open, and paints the result on the UI thread.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using BelveDex.Win.Models;
using BelveDex.Win.Services;

namespace BelveDex.Win.Views
{
    public sealed partial class HomePage : Page
    {
        // Paints an ad slot: the image creative when it loads, otherwise the
        // HTML creative inside the WebView2. The fallback content is hidden
        // once either creative is shown.
        private async Task LoadMediaAsync(FrameworkElement slot, ContentClient.AppBannerCreative ad, Image img, WebView2 web, UIElement fallback)
        {
            // Tag is set before any loading, so the click URL is stored even when neither creative
            // is shown.
            slot.Tag = ad.ClickUrl;
            if (!string.IsNullOrWhiteSpace(ad.Image))
            {
                var result = await LogoCache.LoadAsync(ad.Image);
                // A null result means the image did not load, so execution falls through to the
                // HTML creative.
                if (result != null)
                {
                    img.Source = result;
                    img.Visibility = Visibility.Visible;
                    web.Visibility = Visibility.Collapsed;
                    fallback.Visibility = Visibility.Collapsed;
                    return;
                }
            }

            if (!string.IsNullOrWhiteSpace(ad.Html))
            {
                try
                {
                    // The WebView2 core must be ready before NavigateToString; if this or
                    // navigation throws, the error is logged and the fallback's visibility is left
                    // unchanged.
                    await web.EnsureCoreWebView2Async();
                    // The creative HTML is inserted as is into a page with no margin and a white
                    // background.
                    web.NavigateToString("<!doctype html><html><head><meta charset=utf-8><style>html,body{margin:0;background:#fff}</style></head><body>" + ad.Html + "</body></html>");
                    web.Visibility = Visibility.Visible;
                    img.Visibility = Visibility.Collapsed;
                    fallback.Visibility = Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    AppLog.Error("app-ad-html", ex);
                }
            }
        }

        // Fetches waiting-room stats: plain stats while the player is open,
        // otherwise a "home" presence ping, falling back to plain stats.
        private async Task RefreshWaitStatsAsync()
        {
            // This skips a refresh while another is still running; the finally block clears the
            // flag even after an error.
            if (_waitBusy) return;
            _waitBusy = true;
            try
            {
                try
                {
                    bool playerOpen = App.MainWindow?.IsPlayerOpen ?? false;
                    var client = new WaitingRoomClient();
                    AdmissionStats stats;
                    if (playerOpen)
                    {
                        stats = await client.StatsAsync(false).ConfigureAwait(true);
                    }
                    else
                    {
                        // A null presence response falls back to plain stats.
                        stats = await client.PresenceAsync("home").ConfigureAwait(true)
                            ?? await client.StatsAsync(false).ConfigureAwait(true);
                    }

                    // ConfigureAwait(true) normally resumes on the UI thread; this check still
                    // routes painting through the DispatcherQueue if it does not.
                    if (!DispatcherQueue.HasThreadAccess)
                    {
                        DispatcherQueue.TryEnqueue(() => PaintWaitBar(stats));
                        return;
                    }
                    PaintWaitBar(stats);
                }
                catch (Exception ex)
                {
                    AppLog.Error("wait-stats", ex);
                }
            }
            finally
            {
                _waitBusy = false;
            }
        }
    }
}
