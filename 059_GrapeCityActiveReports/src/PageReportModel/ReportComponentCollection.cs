using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// ReportComponent collection
	/// </summary>
	public sealed class ReportComponentCollection : ICollection, IEnumerable<IReportComponent>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportComponentCollection"/> class.
		/// </summary>
		/// <param name="components">The list of report components.</param>
		public ReportComponentCollection(IReportComponent[] components)
		{
			if (components == null)
			{
				throw new ArgumentNullException("components");
			}

			// The array is kept without copying, so later changes by the caller to that array show
			// through this collection.
			_components = components;
		}

		#region ICollection Members

		/// <summary>
		/// Get whether the object has been syncronized.
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return _components.IsSynchronized;
			}
		}

		/// <summary>
		/// Get the count of components in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return _components.Length;
			}
		}

		/// <summary>
		/// Copy the object to the target array.
		/// </summary>
		/// <param name="array">Target array object.</param>
		/// <param name="index">Starting index to begin copying into.</param>
		public void CopyTo(Array array, int index)
		{
			if
			(
				array == null
			)
			{
				throw new ArgumentNullException("array");
			}

			_components.CopyTo(array, index);
		}

		/// <summary>
		/// Object syncronization Root object.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return _components.SyncRoot;
			}
		}
		#endregion

		#region IEnumerable Members

		/// <summary>
		/// The explicit generic enumerator lets foreach over IEnumerable&lt;IReportComponent&gt;
		/// yield typed items, while the public GetEnumerator stays non-generic.
		/// </summary>
		IEnumerator<IReportComponent> IEnumerable<IReportComponent>.GetEnumerator()
		{
			return ((IEnumerable<IReportComponent>)_components).GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator over the components.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _components.GetEnumerator();
		}
		#endregion

		private readonly IReportComponent[] _components;
	}
}
