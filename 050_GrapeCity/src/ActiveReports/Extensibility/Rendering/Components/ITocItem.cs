using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Interface that indicates that item is a ToC item.
	/// </summary>
	public interface ITocItem : ITextItem
	{
		/// <summary>
		/// Label of the ToC item.
		/// </summary>
		string Text { get; }

		/// <summary>
		/// Gets leading char to layout item.
		/// </summary>
		string LeadingChar { get; }

		/// <summary>
		/// Indentation level.
		/// </summary>
		int Level { get; }

		/// <summary>
		/// Interface defining indentation levels.
		/// </summary>
		ITocLevel TocLevel { get; }

		/// <summary>
		/// Determines whether ToC Item is for licence banner page.
		/// </summary>
		bool IsLicenceBanner { get; }

		/// <summary>
		/// Specifies the index of this Item within a ToC's rendered collection of ToC items.
		/// </summary>
		int Index { get; }
	}

	/// <summary>
	/// Interface defining indentation levels.
	/// </summary>
	public interface ITocLevel
	{
		/// <summary>
		/// Level name.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Style of level item.
		/// </summary>
		IStyle Style { get; }
		/// <summary>
		/// Data element name.
		/// </summary>
		string DataElementName { get; }
	}
}
