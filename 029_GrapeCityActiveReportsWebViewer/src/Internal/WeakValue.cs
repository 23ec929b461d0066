/*
 * Holds a value through a weak reference and rebuilds it with a factory once it has been
 * collected.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  using System;

  internal class WeakValue<T> where T : class
  {
    private WeakReference<T> _weak;
    private readonly Func<T> _resurrect;

    public WeakValue(T item, Func<T> resurrect)
    {
      _weak = new WeakReference<T>(item);
      _resurrect = resurrect;
    }

    public T Item
    {
      get
      {
        // After collection, resurrect runs again and its result is stored as the new target.
        if (!_weak.TryGetTarget(out var i))
          _weak.SetTarget(i = _resurrect());
        return i;
      }
    }

    public static implicit operator T(WeakValue<T> weak)
    {
      return weak.Item;
    }
  }
}
