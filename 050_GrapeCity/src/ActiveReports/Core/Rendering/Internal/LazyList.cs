using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

/// <summary>
/// Represents lazy implementations of F# list.
/// <remarks>
/// Key difference with F# list to keep in mind: to enumerate haveing only item value use 'item | list', not 'item :: list'
/// </remarks>
/// </summary>
/// <typeparam name="T"></typeparam>
[DebuggerDisplay("LazyList<{typeof(T).Name,nq}> {_getTail != null ? \"with delayed tail evaluatable using method: \" + _getTail.Method.Name : \"with already evaluated tail\",nq}")]
internal sealed class LazyList<T> : IEnumerable<T>
{
	/// <summary>
	/// Item could not be specified in a constructor. Use '10 | 15 | 23 | nil' instead 
	/// </summary>
	public T Head { get; private set; }

	/// <summary>
	/// Tail is a value, which is being created on demand. Use ~value to get tail.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public LazyList<T> Tail
	{
		get
		{
			// The tail is produced at most once: after the first read the delegate is dropped, so
			// later reads return the cached node. An empty tail is null, so it cannot be told
			// apart from a tail not yet computed and is simply returned.
			if (_tail == null && _getTail != null)
			{
				_tail = _getTail();
				// Clearing the delegate lets it and anything it captured, such as a source
				// enumerator, be collected once the tail exists.
				_getTail = null;
			}

			return _tail;
		}
	}

	internal LazyList(T item, Func<LazyList<T>> getTail)
	{
		// A null delegate is rejected here because a null tail is expressed by the other
		// constructor.
		if (getTail == null) throw new ArgumentNullException(nameof(getTail));

		Head = item;
		_getTail = getTail;
	}

	internal LazyList(T item, LazyList<T> tail)
	{
		Head = item;
		_tail = tail;
	}

	public static LazyList<T> operator |(T item, LazyList<T> list) => item.Cons(list);

	public static LazyList<T> operator |(LazyList<T> list1, LazyList<T> list2) => list1.Concat(list2);

	public static LazyList<T> operator ~(LazyList<T> list) => list?.Tail;

	public IEnumerator<T> GetEnumerator() => new Enumerator2(this);

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	private LazyList<T> _tail;

	[DebuggerDisplay("{_getTail != null ? \"Evaluates tail on demand using method: \" + _getTail.Method.Name : \"null\",nq}")]
	private Func<LazyList<T>> _getTail;

	private class Enumerator2 : IEnumerator<T>
	{
		public Enumerator2(LazyList<T> list) => _position = list;

		public void Dispose() => _position = null;

		public bool MoveNext()
		{
			if (_position == null)
				return false;

			Current = _position.Head;
			// Reading Tail here may run the delayed tail function, so enumeration is what forces
			// the list one node at a time.
			_position = _position.Tail;
			return true;
		}

		/// <summary>
		/// Reset empties the position, so a reset enumerator yields nothing more.
		/// </summary>
		public void Reset() => _position = null;

		public T Current { get; private set; }

		object IEnumerator.Current => Current;

		private LazyList<T> _position;
	}
}
