using System.ComponentModel;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
	/// <summary>
	/// Report printing settings.
	/// </summary>
	public class DesignPrintingSettings
	{
		/// <summary>
		/// Printing settings value that conforms with default printing settings in Viewer server API. 
		/// </summary>
		public static DesignPrintingSettings
			Default = PrintingSettings.ShowPrintDialog | PrintingSettings.ShowPrintProgressDialog | PrintingSettings.UsePrintingThread;

		/// <summary>
		/// Gets or sets a value which indicates whether the print dialog window should be shown
		/// before starting printing.
		/// </summary>
		[DefaultValue(true)]
		[ResourceDisplayName("Desc_PrintingSettings_ShowPrintDialog")]
		public bool ShowPrintDialog { get; set; }

		/// <summary>
		/// Gets or sets a value which indicates whether the print preparing progress window should be shown.
		/// </summary>
		[DefaultValue(true)]
		[ResourceDisplayName("Desc_PrintingSettings_ShowPrintProgressDialog")]
		public bool ShowPrintProgressDialog { get; set; }

		/// <summary>
		/// Gets or sets a value which indicates whether to use a separate thread to start printing process.
		/// </summary>
		[DefaultValue(true)]
		[ResourceDisplayName("Desc_PrintingSettings_UsePrintingThread")]
		public bool UsePrintingThread { get; set; }

		/// <summary>
		/// Gets or sets a value which indicates whether to use standard Windows printing dialog.
		/// </summary>
		[DefaultValue(false)]
		[ResourceDisplayName("Desc_PrintingSettings_UseStandardDialog")]
		public bool UseStandardDialog { get; set; }

		/// <summary>
		/// Provides implicit cast from type <see cref="PrintingSettings"/> to type <see cref="DesignPrintingSettings"/>.
		/// </summary>
		public static implicit operator DesignPrintingSettings(PrintingSettings printingSettings)
		{
			// Each flag maps to one boolean, so flags outside these four are dropped.
			return new DesignPrintingSettings
			{
				ShowPrintDialog = printingSettings.HasFlag(PrintingSettings.ShowPrintDialog),
				ShowPrintProgressDialog = printingSettings.HasFlag(PrintingSettings.ShowPrintProgressDialog),
				UsePrintingThread = printingSettings.HasFlag(PrintingSettings.UsePrintingThread),
				UseStandardDialog = printingSettings.HasFlag(PrintingSettings.UseStandardDialog)
			};
		}

		/// <summary>
		/// Provides implicit cast from type <see cref="DesignPrintingSettings"/> to type <see cref="PrintingSettings"/>.
		/// </summary>
		public static implicit operator PrintingSettings(DesignPrintingSettings designPrintingSettings)
		{
			// Starts from None, so any property left false leaves its flag cleared; round trips
			// keep only these four flags.
			PrintingSettings printingSettings = PrintingSettings.None;
			if (designPrintingSettings.ShowPrintDialog)
				printingSettings |= PrintingSettings.ShowPrintDialog;
			if (designPrintingSettings.ShowPrintProgressDialog)
				printingSettings |= PrintingSettings.ShowPrintProgressDialog;
			if (designPrintingSettings.UsePrintingThread)
				printingSettings |= PrintingSettings.UsePrintingThread;
			if (designPrintingSettings.UseStandardDialog)
				printingSettings |= PrintingSettings.UseStandardDialog;
			return printingSettings;
		}
	}
}
