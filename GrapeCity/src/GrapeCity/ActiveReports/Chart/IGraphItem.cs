namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// An item of the chart's object tree. A change marks the item dirty, and an item passes that
	/// up to its parent, so the chart knows what to rebuild. Written from the items that implement it.
	/// </summary>
	public interface IGraphItem
	{
		/// <summary>Gets or sets whether the item takes a parent at all; when false, AttachParent is ignored.</summary>
		bool IsAttachable { get; set; }

		/// <summary>Gets the item that holds this one.</summary>
		IGraphItem Parent { get; }

		/// <summary>Gets or sets whether the item changed since it was last built; setting true tells the parent.</summary>
		bool IsDirty { get; set; }

		/// <summary>Makes <paramref name="parent"/> the holder of this item.</summary>
		void AttachParent(IGraphItem parent);
	}
}
