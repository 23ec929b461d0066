using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents the collection of components of the report.
	/// </summary>
	public sealed class ReportComponentCollection : ICollection, IEnumerable<IReportComponent> {
		/// <summary>
		/// The given array is kept without copying, so later changes to it show through this
		/// collection.
		/// </summary>
		readonly IReportComponent[] _components;

		/// <summary>
		/// Create a new ReportComponentCollection.
		/// </summary>
		/// <param name="components">The array of report components.</param>
		public ReportComponentCollection(IReportComponent[] components) {
			// A null array is rejected. An empty array is allowed and gives Count 0.
			if (components == null) {
				throw new ArgumentNullException("components");
			}
			_components = components;
		}

		/// <summary>
		/// Indicates whether the collection is synchronized.
		/// </summary>
		public bool IsSynchronized {
			get { return _components.IsSynchronized; }
		}

		/// <summary>
		/// Gets the number of elements in the collection.
		/// </summary>
		public int Count {
			get { return _components.Length; }
		}

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
		/// </summary>
		public void CopyTo(Array array, int index) {
			if (array == null) {
				throw new ArgumentNullException("array");
			}
			// Copy errors such as a short target or a bad index come from Array.CopyTo.
			_components.CopyTo(array, index);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public object SyncRoot {
			get { return _components.SyncRoot; }
		}

		/// <summary>
		/// The typed enumerator is available only through the interface, so foreach on the class
		/// itself uses the non-generic one.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			return _components.GetEnumerator();
		}
		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		/// <returns></returns>
		public IEnumerator<IReportComponent> GetEnumerator() {
			return ((IEnumerable<IReportComponent>)_components).GetEnumerator();
		}
	}
}
