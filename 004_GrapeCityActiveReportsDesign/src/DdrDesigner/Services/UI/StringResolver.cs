/*
 * Maps designer command and menu identifiers to localized display names taken from the Ddr
 * resource strings. The static constructor prepares those resources before either lookup runs. Any
 * identifier or string type that is not matched returns an empty string rather than null.
 */
using System;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal sealed class StringResolver : global::GrapeCity.ActiveReports.Design.Win.Internal.StringResolver
	{
		/// <summary>
		/// A static constructor runs once, before the type is first used. This means the InjectTo
		/// call on the Ddr Resources type happens before any GetString reads from it.
		/// </summary>
		static StringResolver()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources.Ddr.Resources));
		}

		public string GetString(CommandID commandId, StringType stringType)
		{
			// Only the ReportsUICommandsGroup command set and the CommandName string type are
			// resolved. For example, ID 0x807 in that group gives EudCodeTab.
			if (commandId.Guid == CommandGroupIds.ReportsUICommandsGroup && stringType == StringType.CommandName)
			{
				switch (commandId.ID)
				{
					case 0x100:
						return Resources.Ddr.Resources.ReportMenuReportParams;
					case 0x221:
						return Resources.Ddr.Resources.ReportMenuReportSlicers;
					case 0x222:
						return Resources.Ddr.Resources.ReportMenuReportParts;
					case 0x101:
						return Resources.Ddr.Resources.ReportMenuReportImages;
					case 0x102:
						return Resources.Ddr.Resources.ReportMenuReportProperties;
					case 0x20f:
						return Resources.Ddr.Resources.ReportMenuStyleSheetEditor;
					case 0x175:
						return Resources.Ddr.Resources.ReportMenuFixedLayoutProperties;
					case 0x16b:
						return Resources.Ddr.Resources.ReportMenuChangeMasterReport;
					case 0x806:
						return Resources.Ddr.Resources.EudLayoutTab;
					case 0x807:
						return Resources.Ddr.Resources.EudCodeTab;
					case 0x808:
						return Resources.Ddr.Resources.EudPreviewTab;
					case 0x103:
						return Resources.Ddr.Resources.ReportMenuPageHeader;
					case 0x104:
						return Resources.Ddr.Resources.ReportMenuPageFooter;
					// The IDs 0x1203 and 0x1202 share their texts with 0x104 and 0x103. As a
					// result, two IDs can show the same page footer or page header caption.
					case 0x1200:
						return Resources.Ddr.Resources.ReportMenuAddReportSection;
					case 0x1203:
						return Resources.Ddr.Resources.ReportMenuPageFooter;
					case 0x1202:
						return Resources.Ddr.Resources.ReportMenuPageHeader;
				}
				return string.Empty;
			}
			return string.Empty;
		}

		public string GetString(string menuId, StringType stringType)
		{
			if (stringType == StringType.CommandName)
			{
				// String cases match only exact, case-sensitive menu identifiers.
				switch (menuId)
				{
					case "guidReportsGroup:IDM_REPORT":
						return Resources.Ddr.Resources.MainMenuReport;

					case "guidReportsGroup:IDM_REPORT_VIEW":
						return Resources.Ddr.Resources.ReportMenuView;
				}
			}
			return string.Empty;
		}
	}
}
