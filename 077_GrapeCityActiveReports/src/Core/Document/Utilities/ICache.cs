/*
 * A disposable keyed cache with add, get, membership and removal, plus an item count and a long
 * total size.
 */
namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
	using System;

	internal interface ICache<TKey, TValue> : IDisposable
	{
		void Add(TKey id, TValue objectToCache);
		TValue Get(TKey id);
		bool Contains( TKey id);
		void Remove(TKey key);
		int Count { get; }
		long Size { get; }
	}
}
