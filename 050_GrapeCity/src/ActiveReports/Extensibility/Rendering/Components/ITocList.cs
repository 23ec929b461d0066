using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a ToC list of a report
	/// </summary>
	public interface ITocList : IList
	{
		/// <summary>
		/// The indentation levels for the table of contents
		/// </summary>
		IItemCollection<ITocLevel> Levels { get; }
	}
}
