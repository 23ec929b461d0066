using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a report item to display data.
	/// </summary>
	public interface ITextBox : ITextItem
	{
		/// <summary>
		/// ItemKey of this report item.
		/// </summary>
		String Key { get; }

		/// <summary>
		/// Collection of Tab Stoppages.
		/// </summary>
		IItemCollection<TabStop> TabStops { get; }

		/// <summary>
		/// Can the container of this textbox grow at render-time?
		/// </summary>
		bool CanGrow { get; }

		/// <summary>
		/// Can the container of this textbox shrink at render-time?
		/// </summary>
		bool CanShrink { get; }

		/// <summary>
		/// Meta characteristics that impact rendering.
		/// </summary>
		Characteristics Characteristics { get; }

		/// <summary>
		/// Value expression (as string).
		/// </summary>
		string ValueExpression { get; }
	}
}
