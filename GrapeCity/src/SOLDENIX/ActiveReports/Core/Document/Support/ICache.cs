/*
 * A disposable key-value cache supporting add, lookup, a membership test and removal, with both an
 * int item count and a long Size.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	using System;

	internal interface ICache<TKey, TValue> : IDisposable
	{
		void Add(TKey id, TValue objectToCache);
		TValue Get(TKey id);
		bool Contains(TKey id);
		void Remove(TKey key);
		int Count { get; }
		long Size { get; }
	}
}
