using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Static helper methods to simplify rendering extension implementation.
	/// </summary>
	public static class RenderTools
	{
		/// <summary>
		/// Converts a PageReport DataElementOutput enum value to the corresponding Rendering DataElementOutput value.
		/// </summary>
		/// <param name="rdlDataElementOutput">PageReport Model DataElementOutput value</param>
		/// <param name="reportItemDefinition">The ReportItem instance that is subject of the request. Used when "Auto" output is requested.</param>
		/// <returns>Rendering DataElementOutput value that corresponds to the provided PageReport Model DataElementOutput value.</returns>
		public static DataElementOutput ConvertRdlDataElementOutput(PageReportModel.DataElementOutput rdlDataElementOutput, PageReportModel.ReportItem reportItemDefinition)
		{
			// Explicit values map one to one; Auto depends on the item type, and any unlisted
			// value falls back to Output.
			switch (rdlDataElementOutput)
			{
				case PageReportModel.DataElementOutput.ContentsOnly:
					return DataElementOutput.ContentsOnly;
				case PageReportModel.DataElementOutput.NoOutput:
					return DataElementOutput.NoOutput;
				case PageReportModel.DataElementOutput.Output:
					return DataElementOutput.Output;
				case PageReportModel.DataElementOutput.Auto:
					// spec states that constant text should never be output, a Container should always be output, everything else visible
					{
						var textBoxDef = reportItemDefinition as PageReportModel.TextBox;
						// A TextBox with no value expression, or a constant one, is treated as
						// fixed text and produces no output.
						if (textBoxDef != null && (textBoxDef.Value == null || textBoxDef.Value.IsConstant))
						{
							return DataElementOutput.NoOutput;
						}

						// Containers emit only their contents, without an element of their own;
						// every other item type is output normally.
						return reportItemDefinition is PageReportModel.Container ? DataElementOutput.ContentsOnly : DataElementOutput.Output;
					}

				default:
					return DataElementOutput.Output;
			}
		}

		/// <summary>
		/// Provides access to the PageReport Model Report instance from a Rendering IReport.
		/// </summary>
		/// <param name="report">Rendering IReport instance.</param>
		/// <returns>PageReport Model Report instance for the specified IReport.</returns>
		public static PageReportModel.Report GetReportDefinition(IReport report)
		{
			// Only a RenderedReport carries a definition, so any other IReport implementation, or
			// null, yields null.
			var pageReport = report as RenderedReport;
			return pageReport?.Definition;
		}
	}
}
