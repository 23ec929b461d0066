/*
 * Two immutable generic pairs: EdgePair holds Top and Bottom, and KeyValueEntry holds Key and
 * Values. Both have value equality, so they can serve as dictionary keys or set members. Equality
 * compares both components through EqualityComparer<T>.Default, and the hash combines both
 * component hashes the same way, so equal pairs hash alike. Debugger attributes hide the backing
 * fields and let the debugger step over the members.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
  using System.Collections.Generic;
  using System.Diagnostics;

  internal sealed class EdgePair<T0, T1>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 _top;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 _bottom;

    public T0 Top { get { return _top; } }
    public T1 Bottom { get { return _bottom; } }

    [DebuggerHidden]
    public EdgePair(T0 top, T1 bottom)
    {
      _top = top;
      _bottom = bottom;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
      // The as cast yields null for any other type, including a pair with other type arguments, so
      // such objects are never equal.
      var o = obj as EdgePair<T0, T1>;
      return
        ReferenceEquals(this, o) ||
        (o != null &&
        EqualityComparer<T0>.Default.Equals(_top, o._top) &&
        EqualityComparer<T1>.Default.Equals(_bottom, o._bottom));
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
      // The unchecked block lets the multiply-add overflow and wrap instead of throwing; a null
      // component hashes as zero through the default comparer.
      unchecked
      {
        int hash = 239675852 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(_top);
        return hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(_bottom);
      }
    }

    [DebuggerHidden]
    public override string ToString()
    {
      // A null component formats as empty text, because the null-conditional yields null and
      // string.Format prints that as empty; the doubled braces print literal braces.
      return string.Format(null, "{{ Top = {0}, Bottom = {1} }}", _top?.ToString(), _bottom?.ToString());
    }
  }

  internal sealed class KeyValueEntry<T0, T1>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 _key;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 _values;

    public T0 Key { get { return _key; } }
    public T1 Values { get { return _values; } }

    [DebuggerHidden]
    public KeyValueEntry(T0 key, T1 values)
    {
      _key = key;
      _values = values;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
      // This uses the same equality and hash pattern as EdgePair, so both components must match.
      var o = obj as KeyValueEntry<T0, T1>;
      return
        ReferenceEquals(this, o) ||
        (o != null &&
        EqualityComparer<T0>.Default.Equals(_key, o._key) &&
        EqualityComparer<T1>.Default.Equals(_values, o._values));
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
      unchecked
      {
        int hash = -384688091 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(_key);
        return hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(_values);
      }
    }

    [DebuggerHidden]
    public override string ToString()
    {
      return string.Format(null, "{{ Key = {0}, Values = {1} }}", _key?.ToString(), _values?.ToString());
    }
  }
}
