using System;

using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a report's structure.
	/// </summary>
	public interface IReport : IServiceProvider
	{
		/// <summary>
		/// Header of the report page.
		/// </summary>
		[Obsolete]
		IPageSection PageHeader { get; }

		/// <summary>
		/// Footer of the report page.
		/// </summary>
		[Obsolete]
		IPageSection PageFooter { get; }

		/// <summary>
		/// Body of the report page.
		/// </summary>
		[Obsolete]
		IBody Body { get; }

		/// <summary>
		/// Name of the report.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Reference to a transformation (for example, XSLT) to be applied to the report.
		/// </summary>
		string DataTransform { get; }

		/// <summary>
		/// Reference to the schema (DTD or XSD) which defines the available content
		/// of the report.
		/// </summary>
		string DataSchema { get; }

		/// <summary>
		/// Name of the element that surrounds the content of the report.
		/// </summary>
		string DataElementName { get; }

		/// <summary>
		/// Version of RDL.
		/// </summary>
		string Version { get; }

		/// <summary>
		/// Language of the report.
		/// </summary>
		CultureInfo Culture { get; }

		/// <summary>
		/// Output format of this report.
		/// </summary>
		DataElementStyle DataElementStyle { get; }

		/// <summary>
		/// Width of the report (not including margins).
		/// </summary>
		[Obsolete]
		Length Width { get; }

		/// <summary>
		/// Width of the report's rendering page.
		/// </summary>
		[Obsolete]
		Length PageWidth { get; }

		/// <summary>
		/// Height of the report's rendering page.
		/// </summary>
		[Obsolete]
		Length PageHeight { get; }

		/// <summary>
		/// Left margin of the page.
		/// </summary>
		[Obsolete]
		Length LeftMargin { get; }

		/// <summary>
		/// Top margin of the page.
		/// </summary>
		[Obsolete]
		Length TopMargin { get; }

		/// <summary>
		/// Right margin of the page.
		/// </summary>
		[Obsolete]
		Length RightMargin { get; }

		/// <summary>
		/// Bottom margin of the page.
		/// </summary>
		[Obsolete]
		Length BottomMargin { get; }

		/// <summary>
		/// Page orientation.
		/// </summary>
		[Obsolete]
		PaperOrientation PaperOrientation { get; }

		/// <summary>
		/// License level.
		/// </summary>
		LicenseLevel LicenseLevel { get; }

		/// <summary>
		/// Gets message for the watermark.
		/// </summary>
		/// <returns>Returns evaluation  watermark message.</returns>
		string GetEvaluationMessage(bool pro);

		/// <summary>
		/// Gets evaluation position.
		/// </summary>
		GrapeCity.ActiveReports.Extensibility.Layout.EvalPosition EvaluationPosition { get; }

		/// <summary>
		/// Shows if there is SharedDataSet in the report.
		/// </summary>
		bool HasSharedDataSet { get; }

		/// <summary>
		/// Shows if a report should be paginated when no explicit height is specified.
		/// </summary>
		Pagination Pagination { get; }

		/// <summary>
		/// Shows a start number for a report paging.
		/// </summary>
		int StartPageNumber { get; }

		/// <summary>
		/// Determines whether reports for which no explicit page size has been specified shall match the size of their containing report instead of consuming the white space.
		/// </summary>
		bool ConsumeContainerWhitespace { get; }
	}

	/// <summary>
	/// Output format of a report
	/// </summary>
	public enum DataElementStyle
	{
		/// <summary>
		/// Output will be formatted as a rectangle element's attribute. This is default.
		/// </summary>
		AttributeNormal = 0,
		/// <summary>
		/// Output will be formatted as a rectangle element.
		/// </summary>
		ElementNormal = 1,
	}

	/// <summary>
	/// Specifies if ConsumeContainerWhitespace property shall be taken into account.
	/// </summary>
	public enum Pagination
	{
		/// <summary>
		/// ConsumeContainerWhitespace property will be ignored and as well as explicit page height was specified.
		/// </summary>
		Standard,
		/// <summary>
		/// ConsumeContainerWhitespace property will be taken into account.
		/// </summary>
		AutoHeight
	}

	/// <summary>
	/// Paper orientation.
	/// </summary>
	public enum PaperOrientation
	{
		/// <summary>
		/// Portrait orientation.
		/// </summary>
		Portrait = 0,
		/// <summary>
		/// Landscape orientation.
		/// </summary>
		Landscape = 1,
	}

	/// <summary>
	/// Indicates a license level (set by DevLicense.dll and customizable lisence checker).
	/// </summary>
	public enum LicenseLevel
	{
		/// <summary>
		/// No License.
		/// </summary>
		None = 0,
		/// <summary>
		/// Standard Trial License.
		/// </summary>
		StandardTrial = 1,
		/// <summary>
		/// Professional Trial License.
		/// </summary>
		ProfessionalTrial = 2,
		/// <summary>
		/// Standard License.
		/// </summary>
		Standard = 3,
		/// <summary>
		/// Professional License.
		/// </summary>
		Professional = 4,
	}
}
