using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// A collection of members of a hierarchical level of a <see cref="CustomData"/> region.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public abstract class DataMemberCollection : IEnumerable<DataMember>
	{
		/// <summary>
		/// Gets the number of members in the collection.
		/// </summary>
		public abstract int Count { get; }

		/// <summary>
		/// Gets the element of a <see cref="DataMemberCollection" /> at a specified <paramref name="index"/>.
		/// </summary>
		/// <remarks>
		/// The index of the <see cref="DataMemberCollection" /> that must be on [0,Count-1].
		/// </remarks>
		public abstract DataMember this[int index] { get; }

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		public abstract IEnumerator<DataMember> GetEnumerator();

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			// The non-generic enumerator forwards to the abstract generic one, so a subclass
			// implements enumeration only once.
			return this.GetEnumerator();
		}
	}
}
