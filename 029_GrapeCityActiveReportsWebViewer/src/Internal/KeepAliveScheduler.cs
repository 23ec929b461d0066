/*
 * Keeps items alive with a repeating timer per item stored in a concurrent dictionary. Each
 * KeepAlive call cancels the item's pending timer and starts a new one; when a timer fires, the
 * item is renewed if isRunning returns true, otherwise it is removed and kill is called.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  using System;
  using System.Collections.Concurrent;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  /// This class keep item alive while <paramref name="isRunning"/> function returns true
  /// Items automatically evict from list when <paramref name="isRunning"/> returns false.
  /// </summary>
  internal class KeepAliveScheduler<T> : IDisposable
  {
    private readonly Action<T> _kill;
    private readonly Func<T, bool> _isRunning;
    private readonly int _keepAlivePeriod;
    private readonly ConcurrentDictionary<T, CancellationTokenSource> _items =
      new ConcurrentDictionary<T, CancellationTokenSource>();

    public KeepAliveScheduler(Func<T, bool> isRunning, Action<T> kill, int keepAlivePeriodSeconds = 60)
    {
      _kill = kill;
      _isRunning = isRunning;
      // Seconds, turned into milliseconds per delay: the default 60 gives 60000.
      _keepAlivePeriod = keepAlivePeriodSeconds;
    }

    public void KeepAlive(T item)
    {
      _items.AddOrUpdate(item,
        e =>
        {
          var cts = new CancellationTokenSource();
          // The continuation shares the token, so cancelling it on a later KeepAlive or Dispose
          // stops the pending check from running.
          Task.Delay(_keepAlivePeriod * 1000, cts.Token).ContinueWith(s =>
          {
            if (_isRunning(item))
              KeepAlive(item);
            else
              TryKill(item);
          }, cts.Token);
          return cts;
        },
        (e, s) =>
        {
          // Cancelling the old source discards its pending check before a new period starts.
          s.Cancel();
          s = new CancellationTokenSource();
          Task.Delay(_keepAlivePeriod * 1000, s.Token).ContinueWith(t =>
          {
            if (_isRunning(item))
              KeepAlive(item);
            else
              TryKill(item);
          }, s.Token);
          return s;
        });
    }

    private void TryKill(T item)
    {
      // Kill runs only for the caller that actually removed the item, so it runs once per entry.
      if (_items.TryRemove(item, out var c))
        _kill(item);
    }

    public void Dispose()
    {
      // Disposal only cancels pending timers; it does not call kill for remaining items.
      foreach (var c in _items.ToArray().Select(e => e.Value))
        c.Cancel();
    }
  }
}
