using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// A member of a hierarchical level in a <see cref="CustomData"/> region.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public abstract class DataMember
	{
		/// <summary>
		/// Gets the subgrouping held by this member.
		/// </summary>
		public abstract DataGroupingCollection Children { get; }

		/// <summary>
		/// Gets the member that is the parent of this member.
		/// </summary>
		public abstract DataMember Parent { get; }

		/// <summary>
		/// Horizontal (columns) or vertical (rows) location of the member in the tabular output structure (0-based index).
		/// </summary>
		public abstract int MemberCellIndex { get; }

		/// <summary>
		/// Width or height of the member in the tabular output structure, in cells.
		/// </summary>
		public abstract int MemberHeadingSpan { get; }

		/// <summary>
		/// Retrieves the collection of custom properties that annotate a  <see cref="DataMember"/>.
		/// </summary>
		public abstract CustomPropertyCollection CustomProperties { get; }

		/// <summary>
		/// Indicates whether the member comes from static members in the report definition.
		/// </summary>
		public abstract bool IsStatic { get; }

		/// <summary>
		/// Indicates whether the member is a total or subtotal.
		/// </summary>
		public abstract bool IsTotal { get; }

		/// <summary>
		/// Indicates whether the member is hidden in the report definition.
		/// </summary>
		public abstract bool Hidden { get; }

		/// <summary>
		/// The name of the <see cref="DataMember" />.
		/// </summary>
		public abstract string DataElementName { get; }

		/// <summary>
		/// Defines how the data element affects the XML document's output.
		/// </summary>
		/// <remarks>
		/// This property gets values from the RdlDesigner.Component.Report.DataElementOutput enum.
		/// </remarks>
		public abstract DataElementOutput DataElementOutput { get; }
	}
}
