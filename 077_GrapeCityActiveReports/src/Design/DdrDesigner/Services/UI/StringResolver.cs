/*
 * Maps report designer commands to localized strings. Command IDs of the reports group resolve
 * through one switch and two named menu commands through another. Anything unmatched returns an
 * empty string, not null.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;
using System;
using System.ComponentModel.Design;

using CSLocalizer = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal sealed class StringResolver : IStringProvider
	{
		/// <summary>
		/// This runs once before the first GetString call, so the injection into the localizer type
		/// happens before any string is read.
		/// </summary>
		static StringResolver()
		{
			EmbeddedResourceManager.InjectTo(typeof(CSLocalizer));
		}
		public string GetString(CommandID command, StringType stringType)
		{
			// Only display names in the reports command group are resolved; other string types or
			// groups get an empty string.
			if (stringType == StringType.DisplayName && command.Guid == UIContexts.ReportsUICommandsGroup)
			{
				switch (command.ID)
				{
					case 256:
						return CSLocalizer.ReportMenuReportParams;
					case 545:
						return CSLocalizer.ReportMenuReportSlicers;
					case 546:
						return CSLocalizer.ReportMenuReportParts;
					case 257:
						return CSLocalizer.ReportMenuReportImages;
					case 258:
						return CSLocalizer.ReportMenuReportProperties;
					case 527:
						return CSLocalizer.ReportMenuStyleSheetEditor;
					case 373:
						return CSLocalizer.ReportMenuFixedLayoutProperties;
					case 363:
						return CSLocalizer.ReportMenuChangeMasterReport;

					// tabs
					case 2054:
						return CSLocalizer.EudLayoutTab;
					case 2055:
						return CSLocalizer.EudCodeTab;
					case 2056:
						return CSLocalizer.EudPreviewTab;

					case 259:
						return CSLocalizer.ReportMenuPageHeader;
					case 260:
						return CSLocalizer.ReportMenuPageFooter;
					// The section header and footer IDs reuse the page header and footer strings,
					// so 4610 shows the same text as 259.
					case 4608:
						return CSLocalizer.ReportMenuAddReportSection;
					case 4611:
						return CSLocalizer.ReportMenuPageFooter;
					case 4610:
						return CSLocalizer.ReportMenuPageHeader;
					default:
						return string.Empty;
				}
			}
			else
			{
				return string.Empty;
			}
		}

		public string GetString(string command, StringType stringType)
		{
			// Only command names are resolved here, and only for the two exact keys below.
			if (stringType == StringType.CommandName)
			{
				switch (command)
				{
					case "guidReportsGroup:IDM_REPORT":
						return CSLocalizer.MainMenuReport;
					case "guidReportsGroup:IDM_REPORT_VIEW":
						return CSLocalizer.ReportMenuView;
				}
			}
			return string.Empty;
		}
	}
}
