/*
 * Gathers disposables, and actions wrapped as disposables, and disposes them all together once;
 * later Dispose calls return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.Viewer.Common
{
  /// <summary>
  ///   Contains a list of disposable and implements an IDisposable interface.
  /// </summary>
  public sealed class DisposablesCollection : IEnumerable<IDisposable>, IDisposable
  {
    private IList<IDisposable> _list = new List<IDisposable>();

    private readonly object _mutex = new object();
    private bool _isDisposed;

    public void Add(params IDisposable[] disposables)
    {
      // Each Add builds a new list instead of appending, so an enumerator taken earlier keeps
      // walking the old list.
      _list = _list.Concat(disposables).ToList();
    }

    public void Add(IDisposable disposable)
    {
      Add(new IDisposable[]{disposable});
    }

    public void Add(params Action[] disposables)
    {
      // Wraps each action in an ActionDisposable whose delegate ignores its bool argument and just
      // runs the action.
      Add(disposables.Select(action => new ActionDisposable<bool>(b => action(), true)).ToArray<IDisposable>());
    }

    public void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }

      lock (_mutex)
      {
        // Checked again under the lock so that two concurrent callers can't both pass the first
        // check and dispose the items twice.
        if (_isDisposed)
        {
          return;
        }

        _isDisposed = true;
      }

      // Null entries and the collection itself are skipped, so adding this collection to itself
      // doesn't recurse.
      _list
        .Where(d => d != null && !ReferenceEquals(d, this))
        .ForEach(d => d.Dispose());

      _list.Clear();
    }

    public static DisposablesCollection From(params IDisposable[] disposables)
    {
      return new DisposablesCollection {disposables};
    }

    public static DisposablesCollection From(params Action[] actions)
    {
      return new DisposablesCollection {actions};
    }

    public IEnumerator<IDisposable> GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _list.GetEnumerator();
    }
	}
}
