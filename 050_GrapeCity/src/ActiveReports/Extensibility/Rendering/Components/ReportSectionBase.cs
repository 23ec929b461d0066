using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a basic report section layout.
	/// </summary>
	public abstract class ReportSectionBase : IDocumentMapItem
	{
		/// <summary>
		/// Creates an instance of the report section layout.
		/// </summary>
		protected internal ReportSectionBase() { }

		/// <summary>
		/// Gets a body of the report.
		/// </summary>
		public abstract IBody Body { get; }

		/// <summary>
		/// Gets a layout for the assigned page.
		/// </summary>
		[Obsolete]
		public abstract PageBase Page { get; }

		/// <summary>
		/// Gets a layout for the assigned multiple pages.
		/// </summary>
		public abstract IList<PageBase> Pages { get; }

		/// <summary>
		/// Gets the visible report section pages.
		/// </summary>
		public IEnumerable<PageBase> VisiblePages => Pages.Where(x => !x.Hidden);

		/// <summary>
		/// Gets the name of the report section.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Gets the width of the section.
		/// </summary>
		public abstract Length Width { get; }

		/// <summary>
		/// The name of the group that annotations outputs to the XML.
		/// </summary>
		public abstract string DataElementName { get; }

		/// <summary>
		/// Defines how the data element affects the XML document's output.
		/// </summary>
		/// <remarks>
		/// This property gets values from the RdlDesigner.Component.Report.DataElementOutput enum.
		/// </remarks>
		public abstract DataElementOutput DataElementOutput { get; }

		/// <summary>
		/// Gets the name that is displayed in a Document Map.
		/// </summary>
		/// <remarks>
		/// This value is only used for display purposes by a viewer.
		/// </remarks>
		public abstract string DisplayName { get; }

		/// <summary>
		/// Gets the label displayed in a Document Map.
		/// </summary>
		public abstract String Label { get; }

		/// <summary>
		/// Gets a value indicating whether the current report section is hidden. 
		/// </summary>
		public abstract bool Hidden { get; }
	}
}
