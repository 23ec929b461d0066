using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// A collection of disposables.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DisposablesCollection : IEnumerable<IDisposable>, IDisposable {
		/// <summary>
		/// Add builds a new list instead of changing this one in place, so an enumerator already
		/// taken from the old list is not broken by later adds.
		/// </summary>
		private IList<IDisposable> _list = new List<IDisposable>();

		/// <summary>
		/// Adds the disposables to the collection.
		/// </summary>
		/// <param name="disposables">Disposable objects.</param>
		public void Add(params IDisposable[] disposables)
		{
			// Concat keeps the order and any duplicates. An object added twice is disposed twice.
			_list = _list.Concat(disposables).ToList();
		}

		/// <summary>
		/// Adds the disposable to the collection.
		/// </summary>
		/// <param name="disposable">Disposable object.</param>
		public void Add(IDisposable disposable)
		{
			Add(new [] {disposable});
		}

		/// <summary>
		/// Adds the actions to the collection, each one to be run on dispose.
		/// </summary>
		/// <param name="disposables">activation objects.</param>
		public void Add(params Action[] disposables)
		{
			// Each action becomes a disposable that runs it once on Dispose. The bool state is not
			// used by the action.
			var activations = disposables.Select(action => new ActionDisposable<bool>(_ => action(), true)).ToArray();
			Add(activations);
		}

		private readonly object _mutex = new object();
		private bool _isDisposed;

		/// <summary>
		/// Release all resources used by this collection.
		/// </summary>
		public void Dispose()
		{
			// This is an unlocked fast path. The flag is checked again under the lock, so only one
			// caller goes past the lock.
			if (_isDisposed)
				return;
			lock (_mutex)
			{
				if (_isDisposed)
					return;
				// The flag is set before anything is disposed. A re-entrant Dispose call from a
				// member returns early.
				_isDisposed = true;
			}
			// Null entries and the collection itself are skipped, which stops self-recursion.
			// Members are disposed in the order they were added.
			_list.Where(d => d != default(IDisposable) && d != (IDisposable)this).ForEach(d => d.Dispose());
			// Cleared so the members can be garbage collected. Enumerating afterwards yields
			// nothing.
			_list.Clear();
		}

		/// <summary>
		/// Create a collection of disposables from the given disposables.
		/// </summary>
		/// <param name="disposables">Disposable objects.</param>
		/// <returns>The new collection.</returns>
		public static DisposablesCollection From(params IDisposable[] disposables) => new DisposablesCollection {disposables};

		/// <summary>
		/// Create a collection of disposables from the given actions.
		/// </summary>
		/// <param name="actions">activation objects.</param>
		/// <returns>The new collection.</returns>
		public static DisposablesCollection From(params Action[] actions) => new DisposablesCollection {actions};

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>An enumerator that can be used to iterate through the collection.</returns>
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
