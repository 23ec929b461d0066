/*
 * Names the keys used for PDF export settings and holds default font and print-preset values.
 * Several keys differ from their field names: TargetDevice is "ConfigTargetDevice", and
 * SignatureCertificateFileName is "CertificateFileName". Fields built with nameof follow the
 * property names of Page.Settings and PrintPresets, so renaming those properties changes the keys
 * too. SettingsTypeConverter uses the page and margin names to hide descriptors, and
 * PdfSettingsFactory uses DefaultFontName for watermark and stamp fonts that have no name set.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Pdf.Page;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	internal static class SettingNames
	{
		/// <summary>
		/// The header, footer and target-device keys carry a "Config" prefix, unlike the field
		/// names.
		/// </summary>
		public static readonly string TargetDevice = "ConfigTargetDevice";
		public static readonly string Pagination = "Pagination";
		public static readonly string FixedPageLayout = "FixedPageLayout";
		public static readonly string Compression = "Compression";
		public static readonly string Header = "ConfigHeader";
		public static readonly string Footer = "ConfigFooter";
		/// <summary>
		/// Lowercase switch values, distinct from the key names above them.
		/// </summary>
		public static readonly string On = "on";
		public static readonly string Off = "off";
		public static readonly string PageWidth = "PageWidth";
		public static readonly string PageHeight = "PageHeight";
		public static readonly string MarginLeft = "MarginLeft";
		public static readonly string MarginTop = "MarginTop";
		public static readonly string MarginRight = "MarginRight";
		public static readonly string MarginBottom = "MarginBottom";
		public static readonly string SizeToFit = "SizeToFit";
		public static readonly string OptimizeStatic = "OptimizeStatic";
		/// <summary>
		/// The fallback font name for the watermark and signature stamp when none is given.
		/// </summary>
		public static readonly string DefaultFontName = "Arial";
		public static readonly float DefaultFontSize = 20.0f;
		public static readonly FontStyle DefaultFontStyle = FontStyle.Normal;
		public static readonly string WaterMarkFont = "WatermarkFont";
		public static readonly string WaterMarkFontName = "WatermarkFontName";
		public static readonly string WaterMarkFontStyle = "WatermarkFontStyle";
		public static readonly string WaterMarkFontSize = "WatermarkFontSize";
		public static readonly string WaterMarkPrintOnly = "WatermarkPrintOnly";
		public static readonly string LinkProvider = "LinkProvider";

		public static readonly string SignatureStampCustomText = "SignatureStampCustomText";
		public static readonly string SignatureStampFont = "SignatureStampFont";
		public static readonly string SignatureStampFontName = "SignatureStampFontName";
		public static readonly string SignatureStampFontStyle = "SignatureStampFontStyle";
		public static readonly string SignatureStampFontSize = "SignatureStampFontSize";

		public static readonly string SignatureContact = "SignatureContact";
		public static readonly string SignatureContactVisible = "SignatureContactVisible";
		public static readonly string SignatureContactShowLabel = "SignatureContactShowLabel";
		public static readonly string SignatureTimeStamp = "SignatureTimeStamp";
		public static readonly string SignatureTimeStampUser = "SignatureTimeStampUser";
		public static readonly string SignatureTimeStampPassword = "SignatureTimeStampPassword";
		/// <summary>
		/// The signing keys from here down drop the "Signature" prefix of their field names, for
		/// example SignatureSignDate is "SigningDateTime".
		/// </summary>
		public static readonly string SignatureCertificateFileName = "CertificateFileName";
		public static readonly string SignatureCertificatePassword = "CertificatePassword";
		public static readonly string SignatureSignDate = "SigningDateTime";
		public static readonly string SignatureLocation = "Location";
		public static readonly string SignatureReason = "Reason";
        /// <summary>
        /// Unlike the fields around them, these three are not readonly and can be reassigned.
        /// </summary>
        public static string ProfessionalEdition = "ProfessionalEdition";
        public static string PrintOnOpen = nameof(Page.Settings.PrintOnOpen);
        public static string Target = nameof(Page.Settings.Target);
		public static readonly string DpiX = nameof(Page.Settings.DpiX);
		public static readonly string DpiY = nameof(Page.Settings.DpiY);

		/// <summary>
		/// The print-preset keys are the bare PrintPresets property names, without a prefix.
		/// </summary>
		public static readonly string PrintPresetsPageScaling = nameof(PrintPresets.PageScaling);
		public static readonly string PrintPresetsDuplexMode = nameof(PrintPresets.DuplexMode);
		public static readonly string PrintPresetsPaperSourceByPageSize = nameof(PrintPresets.PaperSourceByPageSize);
		public static readonly string PrintPresetsPrintPageRange = nameof(PrintPresets.PrintPageRange);
		public static readonly string PrintPresetsNumberOfCopies = nameof(PrintPresets.NumberOfCopies);
		/// <summary>
		/// readonly fixes only the reference; every user shares this one instance and can change
		/// its properties.
		/// </summary>
		public static readonly PrintPresets DefaultPrintPresets = new PrintPresets() {PrintPageRange = string.Empty, NumberOfCopies = Enums.NumberOfCopies.Default};
	}
}
