using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes the contents of a Fixed Page.
	/// </summary>
	public interface IFixedPageContent : IDocumentMapItem, ISectionRegion
	{
		/// <summary>
		/// Gets the collection of pages containing the report items.
		/// </summary>
		IEnumerable<IPage> Pages { get; }
	}
}
