namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// Represents a hierarchical DataGrouping specific to <see cref="CustomData"/> regions.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public abstract class DataGroupingCollection
	{
		/// <summary>
		/// Gets the number of members at the top level of the grouping hierarchy.
		/// </summary>
		public abstract int Count { get; }

		/// <summary>
		/// Gets the <see cref="DataMemberCollection"/> from a <see cref="DataGroupingCollection"/> at a specified index.
		/// </summary>
		/// <param name="index">The indexer of a <see cref="DataGroupingCollection" /> that must be on [0,Count-1].</param>
		/// <returns>A <see cref="DataMemberCollection"/> at the given index.</returns>
		public abstract DataMemberCollection this[int index] { get; }
	}
}
