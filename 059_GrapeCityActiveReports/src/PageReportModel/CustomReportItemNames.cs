/*
 * Holds the type-name strings for custom report items as compile-time constants, so other code can
 * refer to each name without repeating its literal text.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    public class CustomReportItemNames
    {
        public const string BandedList = "BandedList";
        public const string Barcode = "Barcode";
        public const string Bullet = "Bullet";
        public const string Calendar = "Calendar";
        public const string FormattedText = "FormattedText";
        public const string InputField = "InputField";
        public const string Sparkline = "Sparkline";
        public const string ContentPlaceHolder = "ContentPlaceHolder";
    }
}
