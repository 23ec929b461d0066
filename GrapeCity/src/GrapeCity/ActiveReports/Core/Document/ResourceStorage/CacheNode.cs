/*
 * Pairs a cached key and value with a use count and a stamp drawn from a counter shared by every
 * node of the same generic type. Nodes are ordered so that the least used comes first, and among
 * equal counts the one touched longest ago. The factory lets subclasses supply their own node
 * type.
 */
using System;
using System.Threading;

namespace GrapeCity.ActiveReports.Core.Document.ResourceStorage
{
  internal class CacheNode<TKey, TValue> : IComparable<CacheNode<TKey, TValue>>
  {
    private readonly TKey _key;
    private readonly TValue _value;

    private int _usageCount;
    private long _timeStamp;

    private static long __ticksSource = 0;

    public CacheNode(TKey key, TValue value)
    {
      _usageCount = 1;
      _key = key;
      _value = value;
    }

    public TKey Key
    {
      get { return _key; }
    }

    public TValue Value
    {
      get { return _value; }
    }

    public virtual long SpaceUsed
    {
      get { return 1; }
    }

    /// <summary>
    /// A new node starts at count 1 and stamp 0. Each touch takes the next shared stamp, so a node
    /// touched later compares greater than one with an equal count: for example, count 2 with stamp
    /// 5 sorts before count 2 with stamp 7.
    /// </summary>
    public virtual void Touch()
    {
      Interlocked.Exchange(ref _timeStamp, Interlocked.Increment(ref __ticksSource));
      Interlocked.Increment(ref _usageCount);
    }

    public int CompareTo(CacheNode<TKey, TValue> other)
    {
      if (other == null)
      {
        return 1;
      }

      var result = _usageCount.CompareTo(other._usageCount);
      if (result == 0)
      {
        result = _timeStamp.CompareTo(other._timeStamp);
      }

      return result;
    }
  }

  internal abstract class CacheNodeFactory<TKey, TValue>
  {
    public virtual CacheNode<TKey, TValue> CreateNew(TKey key, TValue node)
    {
      return new CacheNode<TKey, TValue>(key, node);
    }
  }
}
