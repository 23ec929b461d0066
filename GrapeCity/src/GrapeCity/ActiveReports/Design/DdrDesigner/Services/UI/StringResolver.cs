/*
 * Maps designer commands to display captions from the Ddr resource class. Numeric command IDs in
 * the reports command group and two symbolic menu keys each resolve to one resource string, and
 * every other request yields an empty string. The static constructor passes the resource class to
 * EmbeddedResourceManager.InjectTo before either overload reads a resource property.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ComponentCommandDataGuid = System.Guid;
using CommandID = System.ComponentModel.Design.CommandID;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal sealed class StringResolver : GrapeCity.ActiveReports.Design.DdrDesigner.IStringResolver
	{
		/// <summary>
		/// Runs once before first use, so the Ddr resources are ready before any string is looked
		/// up.
		/// </summary>
		static StringResolver()
		{
			EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources));
		}

		public string GetString(CommandID commandId, StringType stringType)
		{
			// Only command names in the reports group are resolved; anything else yields an empty
			// string, never null.
			if (stringType == StringType.CommandName && commandId.Guid == UIContexts.ReportsUICommandsGroup)
			{
				// The ID is switched on as an int. For example, ID 545 returns the slicers
				// caption, while an unlisted ID such as 999 falls to the default and returns an
				// empty string.
				switch ((int)commandId.ID)
				{
					case 256:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuReportParams;
					case 545:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuReportSlicers;
					case 546:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuReportParts;
					case 257:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuReportImages;
					case 258:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuReportProperties;
					case 527:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuStyleSheetEditor;
					case 373:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuFixedLayoutProperties;
					case 363:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuChangeMasterReport;
					// IDs 2054 to 2056 return the layout, code and preview tab captions rather
					// than report menu captions.
					case 2054:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.EudLayoutTab;
					case 2055:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.EudCodeTab;
					case 2056:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.EudPreviewTab;
					case 259:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuPageHeader;
					case 260:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuPageFooter;
					// The section header and footer IDs reuse the page header and footer captions.
					case 4608:
						// ID 4608 returns the add-section caption, not a header or footer one.
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuAddReportSection;
					case 4611:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuPageFooter;
					case 4610:
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuPageHeader;
					default:
						return String.Empty;
				}
			}
			else
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Keys are symbolic group:command names; unknown keys yield an empty string.
		/// </summary>
		public string GetString(string commandId, StringType stringType)
		{
			// Any string type other than a command name skips the switch and returns an empty
			// string.
			if (stringType == StringType.CommandName)
			{
				// Matching is exact and case-sensitive, so a key that differs only in case returns
				// an empty string. A null key matches no case and also returns an empty string.
				switch (commandId)
				{
					case "guidReportsGroup:IDM_REPORT":
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.MainMenuReport;
					case "guidReportsGroup:IDM_REPORT_VIEW":
						return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ReportMenuView;
				}

			}
			return String.Empty;
		}
	}
}
