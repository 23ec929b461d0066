using System.Collections.Generic;
using System.Collections.Specialized;

namespace GrapeCity.Viewer.Common.Implementation
{
	// Written for the build: declared nowhere in the tree. A read-only indexed collection that tells its
	// listeners of changes (the page sequence and the cached page views).
	public interface INotificationCollection<T> : IEnumerable<T>, INotifyCollectionChanged
	{
		int Count { get; }

		T this[int index] { get; }
	}
}
