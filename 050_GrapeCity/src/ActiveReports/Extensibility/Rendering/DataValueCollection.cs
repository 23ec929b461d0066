using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// A collection of <see cref="T:DataValue" /> objects
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	[Obsolete("Will be made internal. Must not be used.")]
	public abstract class DataValueCollection
	{
		/// <summary>
		/// Gets the number of values in the collection.
		/// </summary>
		public abstract int Count { get; }

		/// <summary>
		/// Gets the element at the given <paramref name="index"/> of a <see cref="DataValueCollection" />.
		/// </summary>
		/// <remarks>The index of a <see cref="DataValueCollection" /> that must be on [0,Count-1].</remarks>
		public abstract DataValue this[int index] { get; }

	}

}
