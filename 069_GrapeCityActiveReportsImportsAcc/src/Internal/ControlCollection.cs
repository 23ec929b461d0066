/*
 * Wraps a COM controls collection. The control count is read once, when the collection is built,
 * and it fixes Count for the wrapper's lifetime. Each element is created on first access by
 * ControlFactory and then cached, so every index yields the same wrapper object. Enumeration and
 * CopyTo go through the indexer, which fills the cache. Disposing releases every cached control
 * and then the collection's own COM reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	#region ControlCollection
	internal class ControlCollection : ComWrapper, ICollection, IControlCollection, IEnumerable<IControl>
	{
		public ControlCollection(object unmanagedControlCollection)
			: base(unmanagedControlCollection)
		{
			// ControlCount uses UnmanagedObject, which has already been set because the base
			// constructor runs first.
			_records = new VisualControlBase[ControlCount];
		}

		private VisualControlBase[] _records;

		public VisualControlBase this[int index]
		{
			get
			{
				ValidateIsNotDisposed();
				// Valid indexes are 0 to Count-1; when Count is 0, every index is rejected.
				if (index < 0 || index > Count - 1)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				if (_records[index] == null)
				{
					var nativeObject = ControlFactory.CreateControl(
						ControlAtPos(index));
					_records[index] = nativeObject;
				}
				return _records[index];
			}
		}

		public void CopyTo(System.Array array, int index)
		{
			ValidateIsNotDisposed();
			for (int i = 0; i < Count; ++i)
			{
				// Every element is materialized and cached; the target array needs room from index
				// to index+Count-1.
				array.SetValue(this[i], i + index);
			}
		}

		#region ControlCollection INT - not for end-users
		public int Count
		{
			get
			{
				ValidateIsNotDisposed();
				return _records.Length;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				ValidateIsNotDisposed();
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				ValidateIsNotDisposed();
				return this;
			}
		}

		private int ControlCount
		{
			get
			{
				ValidateIsNotDisposed();
				return Convert.ToInt32(
					AccessReflection.GetProperty(UnmanagedObject, "Count"),
					CultureInfo.InvariantCulture);
			}
		}

		private object ControlAtPos(int index)
		{
			ValidateIsNotDisposed();
			return AccessReflection.GetProperty(UnmanagedObject, "Item", new object[] { index });
		}

		private void ValidateIsNotDisposed()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}
		#endregion

		#region IEnumerable Members
		public System.Collections.IEnumerator GetEnumerator()
		{
			// Because this is an iterator, the disposed check and the loop run on the first
			// MoveNext, not when GetEnumerator is called.
			ValidateIsNotDisposed();
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
		IControl IControlCollection.this[int index]
		{
			get
			{
				return this[index];
			}
		}

		IEnumerator<IControl> IEnumerable<IControl>.GetEnumerator()
		{
			ValidateIsNotDisposed();
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			// Cached controls are disposed only on explicit disposal, not from the finalizer.
			if (disposing)
			{
				if (_records != null)
				{
					for (int i = 0; i < _records.Length; i++)
					{
						if (_records[i] != null)
						{
							_records[i].Dispose();
						}
					}
				}
			}
			base.Dispose(disposing);
		}
	}
	#endregion
}
