/*
 * Small helpers for comparing Length strings, wrapping parsed lengths and choosing a default paper
 * name from a PaperSizeResolver.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using SysDrawing = System.Drawing;
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal static class PageSettingsHelper
    {
        public static bool IsEqualLength(string stringLength, Length length)
        {
            // Compares by ToString text, not by converted size; a string that doesn't parse to a
            // valid Length is never equal.
            var lengthFromString = new Length(stringLength);

            return lengthFromString.IsValid
                && lengthFromString.ToString() == length.ToString();
        }
        
        public static (Length length, bool isNaN) GetValidLength(string value)
        {
            Length length = new Length(value);
            return (length, false);
        }
        
        public static string GetDefaultPaperName(PaperSizeResolver paperSizeResolver)
        {
            // Tries the locale's paper size first, cast to PaperKind. If the resolver has no such
            // kind, it falls back to the designer's default paper size.
            var paper = paperSizeResolver.GetPaperSize((PaperKind)DesignerCultureService.LocalePaperSize);
            
            return paper?.Name 
                ?? GetDefaultPaperNameByDesignPaperSize(PaperSizesDesignerContext.DefaultPaperSize, paperSizeResolver);
        }

        public static string GetDefaultPaperNameByDesignPaperSize(DesignPaperSize designPaperSize, PaperSizeResolver paperSizeResolver)
        {
            // With no default design paper size, the resolver's first name is used, which requires
            // at least one paper in the resolver.
            return designPaperSize != null
                ? designPaperSize.Name
                : paperSizeResolver.PaperNames[0];
        }
    }
}
