using System.Threading;

namespace GrapeCity.Viewer.Common.Implementation
{
	public class CacheNode<TKey, TValue> : System.IComparable<CacheNode<TKey, TValue>>
	{
		private int _usageCount;

		public CacheNode(TKey key, TValue value)
		{
			// Nodes start at one use, so a newly added node is not ranked below a never-touched
			// one.
			_usageCount = 1;
			Key = key;
			Value = value;
		}

		public TKey Key { get; private set; }

		public TValue Value { get; private set; }

		/// <summary>
		/// Tells how much space a node occupies - i.e. we can figure out how many items to overflow at a time
		/// </summary>
		public virtual int SpaceUsed
		{
			get { return 1; }
		}

		#region IComparable<CacheNode<TKey,TValue>> Members

		public int CompareTo(CacheNode<TKey, TValue> other)
		{
			// Ordering is by usage count ascending, which puts the least-used nodes first when
			// sorted; a null other counts as zero.
			return _usageCount.CompareTo(other != null ? other._usageCount : 0);
		}

		#endregion IComparable<CacheNode<TKey,TValue>> Members

		/// <summary>
		/// Method called when node is accessed in cache
		/// </summary>
		public virtual void Touch()
		{
			// Interlocked, because Touch runs under only a read lock and several readers may touch
			// one node at once.
			Interlocked.Increment(ref _usageCount);
		}
	}

	public abstract class CacheNodeFactory<TKey, TValue>
	{
		public virtual CacheNode<TKey, TValue> CreateNew(TKey key, TValue node)
		{
			return new CacheNode<TKey, TValue>(key, node);
		}
	}
}
