/*
 * Declares printing settings and a service. The two Print overloads take the document, the report
 * and the application context, configured either by separate booleans or by one PrintingSettings
 * value, and both return a bool.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	/// The flags combine bitwise; for example, ShowPrintDialog | UsePrintingThread is 5, and None
	/// (0) selects no option.
	/// </summary>
	[Flags]
	public enum PrintingSettings
	{
		None = 0,
		ShowPrintDialog = 1,
		ShowPrintProgressDialog = 2,
		UsePrintingThread = 4,
		UseStandardDialog = 8,
		UseXpStyleDialog = 16
	}
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IPrintService
	{
		bool Print(
			DocumentModel documentModel,
			ReportModelBase reportModel,
			IApplicationContext context,
			bool showPrintDialog,
			bool showPrintProgressDialog,
			bool usePrintingThread);

		bool Print(
			DocumentModel documentModel,
			ReportModelBase reportModel,
			IApplicationContext context,
			PrintingSettings settings);

		bool CanPrint { get; }
	}
}
