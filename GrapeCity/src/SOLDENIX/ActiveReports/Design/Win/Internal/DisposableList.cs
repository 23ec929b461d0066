/*
 * Collects disposables and plain actions so that one Dispose call releases them all. Each action
 * is wrapped as a one-shot disposable whose bool value is ignored. The static From methods build a
 * list through collection initializers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DisposableList : IEnumerable<IDisposable>, IDisposable
	{
		private IList<IDisposable> _list = new List<IDisposable>();

		public void Add(params IDisposable[] items)
		{
			// Builds a new list instead of appending, so an enumerator already handed out keeps
			// walking the old items.
			_list = new List<IDisposable>(_list.Concat(items));
		}

		public void Add(IDisposable item)
		{
			Add(new[] {item});
		}

		public void Add(params Action[] items)
		{
			var disposables = items.Select(a => new ActionDisposable<bool>(_ =>
			{
				a();
			}, true)).ToArray();

			Add(disposables);
		}

		public void Dispose()
		{
			// Skips null entries and the list itself, so adding the list to itself does not
			// recurse.
			_list.Where(a => a != null && (object)a != this)
				.ForEach(a => a.Dispose());

			_list.Clear();
		}

		public static DisposableList From(params IDisposable[] items)
		{
			return new DisposableList {items};
		}

		public static DisposableList From(params Action[] items)
		{
			return new DisposableList {items};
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
