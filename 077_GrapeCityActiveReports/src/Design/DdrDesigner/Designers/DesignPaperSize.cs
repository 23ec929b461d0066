/*
 * Holds a paper size for the designer, with a display name, a paper kind and editable width and
 * height as Length values. Sizes that are not Custom are rounded to the precision of their unit,
 * whether built from explicit lengths or from a printer descriptor in hundredths of an inch. Clone
 * goes back through the first constructor, so a copy of a non-Custom size is rounded again.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Printing;
using System;
using System.ComponentModel;
using PageReportPrintingPaperSize = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class DesignPaperSize : ICloneable
    {
        /// <summary>
        /// One hundredth of an inch is 1440 / 100 = 14.4 twips.
        /// </summary>
        private const float TwipsPerHundredthOfInch = 14.4f;

        public DesignPaperSize(string name, PageReportPrintingPaperSize width, PageReportPrintingPaperSize height, PaperKind kind)
        {
            Name = name;
            // Custom sizes keep the lengths exactly as entered; only predefined kinds are rounded.
            Width = kind == PaperKind.Custom ? width : Round(width);
            Height = kind == PaperKind.Custom ? height : Round(height);
            PaperKind = kind;
        }
        public DesignPaperSize(PaperSizeDescriptor paperSize, PageReportPrintingPaperSize.Unit unit, PaperKind kind)
        {
            PaperKind = kind;
            Name = paperSize.PaperName;
            // The descriptor is in hundredths of an inch: a width of 850 becomes 12240 twips,
            // which is 8.5 inches, and it is rounded even when the kind is Custom.
            Width = Round(TwipsPerHundredthOfInch * (float)paperSize.Width, unit);
            Height = Round(TwipsPerHundredthOfInch * (float)paperSize.Height, unit);
        }
        /// <summary>
        /// Name and PaperKind are hidden from the property grid and fixed after construction; only
        /// Width and Height can be edited.
        /// </summary>
        [Browsable(false)]
        public string Name { get; }

        public PageReportPrintingPaperSize Width { get; set; }

        public PageReportPrintingPaperSize Height { get; set; }

        [Browsable(false)]
        public PaperKind PaperKind { get; }

        public override string ToString()
        {
            // The property grid and lists show the paper by its name.
            return Name;
        }

        public object Clone()
        {
            return new DesignPaperSize(Name, Width, Height, PaperKind);
        }

        private PageReportPrintingPaperSize Round(float twipsValue, PageReportPrintingPaperSize.Unit unit)
        {
            return Round(PageReportPrintingPaperSize.FromTwips(twipsValue, unit));
        }

        /// <summary>
        /// Rounds in the value's original unit: inches, millimetres, points and picas to 2
        /// decimals, and centimetres to 1. For example, 21.0059 cm becomes 21.0; other units are
        /// returned unchanged.
        /// </summary>
        private PageReportPrintingPaperSize Round(PageReportPrintingPaperSize value)
        {
            PageReportPrintingPaperSize result;
            switch (value.OriginalUnit)
            {
                case PageReportPrintingPaperSize.Unit.Inches:
                    result = new PageReportPrintingPaperSize((float)Math.Round(value.ToInches(), 2), value.OriginalUnit); //Before formatting these are floats and the formatting is digit
                    break;
                case PageReportPrintingPaperSize.Unit.Centimeters:
                    result = new PageReportPrintingPaperSize((float)Math.Round(value.ToCentimeters(), 1), value.OriginalUnit);
                    break;
                case PageReportPrintingPaperSize.Unit.Millimeters:
                    result = new PageReportPrintingPaperSize((float)Math.Round(value.ToMillimeters(), 2), value.OriginalUnit);
                    break;
                case PageReportPrintingPaperSize.Unit.Points:
                    result = new PageReportPrintingPaperSize((float)Math.Round(value.ToPoints(), 2), value.OriginalUnit);
                    break;
                case PageReportPrintingPaperSize.Unit.Picas:
                    result = new PageReportPrintingPaperSize((float)Math.Round(value.ToPica(), 2), value.OriginalUnit);
                    break;
                default:
                    result = value;
                    break;
            }
            return result;
        }
    }
}
