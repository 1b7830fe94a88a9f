/*
 * Keeps one download task per URL under a lock, so callers asking for the same image at once share
 * it. A failed download is logged and cached as null, so that URL isn't retried while the app
 * runs. A blank URL gives null without adding an entry.
 */
using Microsoft.UI.Xaml.Media.Imaging;

namespace BelveDex.Win.Services;

/// <summary>Team logos, flags and ad creatives by URL: one download per URL, null when it can't be loaded.</summary>
public static class LogoCache
{
    private static readonly Dictionary<string, Task<BitmapImage?>> Cache = new();

    public static Task<BitmapImage?> LoadAsync(string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return Task.FromResult<BitmapImage?>(null);
        lock (Cache)
        {
            if (!Cache.TryGetValue(url, out var task)) Cache[url] = task = DownloadAsync(url);
            return task;
        }
    }

    private static async Task<BitmapImage?> DownloadAsync(string url)
    {
        try
        {
            var bytes = await HttpJson.Client.GetByteArrayAsync(url);
            var bitmap = new BitmapImage();
            using var stream = new MemoryStream(bytes);
            await bitmap.SetSourceAsync(stream.AsRandomAccessStream());
            return bitmap;
        }
        catch (Exception ex) { AppLog.Error("logo:" + url, ex); return null; }
    }
}
