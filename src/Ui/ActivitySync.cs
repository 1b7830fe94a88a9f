/*
 * Start cancels any earlier run, then loops in the background: it fetches events newer than the
 * cursor, posts a non-empty batch to the given queue and waits 2 s. The cursor is not reset by
 * Stop or Start, so a restart continues where the last fetch ended.
 */
using System.Text.Json;
using Microsoft.UI.Dispatching;
using BelveDex.Win.Services;

namespace BelveDex.Win.Ui;

/// <summary>Polls the activity feed with a cursor while started and raises Received on the
/// dispatcher queue it was started with.</summary>
public sealed class ActivitySync
{
    public static ActivitySync Current { get; } = new();

    public event Action<IReadOnlyList<ActivityEvent>>? Received;

    private CancellationTokenSource? _run;
    private long _cursor;

    public void Start(DispatcherQueue queue)
    {
        Stop();
        var run = _run = new CancellationTokenSource();
        _ = Task.Run(async () =>
        {
            while (!run.IsCancellationRequested)
            {
                try
                {
                    var list = await FetchAsync().ConfigureAwait(false);
                    // The second cancellation check drops a batch fetched after Stop.
                    if (list.Count > 0 && !run.IsCancellationRequested) queue.TryEnqueue(() => Received?.Invoke(list));
                }
                catch (Exception ex) { AppLog.Error("activity", ex); }
                // Cancelling the delay is swallowed so the loop re-tests the flag and ends.
                try { await Task.Delay(2000, run.Token).ConfigureAwait(false); } catch (OperationCanceledException) { }
            }
        });
    }

    public void Stop() => _run?.Cancel();

    private async Task<List<ActivityEvent>> FetchAsync()
    {
        var url = AppState.Current.Config.HubBase.TrimEnd('/') + "/v1/public/activity?since=" + _cursor;
        using var doc = await HttpJson.GetAsync(url).ConfigureAwait(false);
        var list = new List<ActivityEvent>();
        if (!doc.RootElement.TryGetProperty("data", out var data) || data.ValueKind != JsonValueKind.Array) return list;
        foreach (var o in data.EnumerateArray())
        {
            if (ActivityEvent.Parse(o) is not { } ev) continue;
            // The cursor moves to the largest Ts seen, so events at 100 and 105 make the next
            // request since=105; entries that don't parse are skipped.
            _cursor = Math.Max(_cursor, ev.Ts);
            list.Add(ev);
        }
        return list;
    }
}
