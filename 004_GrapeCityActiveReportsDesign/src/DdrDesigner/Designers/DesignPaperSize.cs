/*
 * Describes a paper size for the designer, holding its width and height as report Lengths.
 * Standard sizes are rounded to a few decimals in their unit, while custom sizes keep their exact
 * values. The second constructor builds a size from printer paper data given in hundredths of an
 * inch.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignPaperSize : ICloneable
	{
		/// <summary>
		/// 1440 twips per inch divided by 100.
		/// </summary>
		private const float TwipsPerHundredthOfInch = 14.4f;

		/// <summary>
		/// Name and PaperKind are fixed at construction and hidden from property grids.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get;
		}

		public GrapeCity.ActiveReports.PageReportModel.Length Width
		{
			get;
			set;
		}

		public GrapeCity.ActiveReports.PageReportModel.Length Height
		{
			get;
			set;
		}

		[Browsable(false)]
		public GrapeCity.ActiveReports.Printing.PaperKind PaperKind
		{
			get;
		}

		public DesignPaperSize(string name, GrapeCity.ActiveReports.PageReportModel.Length width, GrapeCity.ActiveReports.PageReportModel.Length height, GrapeCity.ActiveReports.Printing.PaperKind paperKind)
		{
			this.Name = name;
			// Only custom sizes keep the given values unrounded.
			this.Width = ((paperKind == GrapeCity.ActiveReports.Printing.PaperKind.Custom) ? width : this.Round(width));
			this.Height = ((paperKind == GrapeCity.ActiveReports.Printing.PaperKind.Custom) ? height : this.Round(height));
			this.PaperKind = paperKind;
		}

		public DesignPaperSize(PaperSizeInfo designPaperSizeDescriptor, GrapeCity.ActiveReports.PageReportModel.Length.Unit unit, GrapeCity.ActiveReports.Printing.PaperKind paperKind)
		{
			this.PaperKind = paperKind;
			this.Name = designPaperSizeDescriptor.PaperName;
			// Letter width 850 becomes 12240 twips, which is 8.5 inches; A4 width 827 becomes
			// 11908.8 twips, shown as 210.06 mm.
			this.Width = this.Round(TwipsPerHundredthOfInch * (float)designPaperSizeDescriptor.Width, unit);
			this.Height = this.Round(TwipsPerHundredthOfInch * (float)designPaperSizeDescriptor.Height, unit);
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Goes through the rounding constructor; rounding already rounded values leaves them
		/// unchanged.
		/// </summary>
		public object Clone()
		{
			return new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignPaperSize(this.Name, this.Width, this.Height, this.PaperKind);
		}

		private GrapeCity.ActiveReports.PageReportModel.Length Round(float twips, GrapeCity.ActiveReports.PageReportModel.Length.Unit unit)
		{
			return this.Round(GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(twips, unit));
		}

		/// <summary>
		/// Rounds centimetres to one decimal and inches, millimetres, points and picas to two;
		/// lengths in any other unit pass through unchanged.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.Length Round(GrapeCity.ActiveReports.PageReportModel.Length length)
		{
			switch (length.OriginalUnit)
			{
			case GrapeCity.ActiveReports.PageReportModel.Length.Unit.Inches:
				return new GrapeCity.ActiveReports.PageReportModel.Length((double)((float)Math.Round((double)length.ToInches(), 2)), length.OriginalUnit);
			case GrapeCity.ActiveReports.PageReportModel.Length.Unit.Centimeters:
				return new GrapeCity.ActiveReports.PageReportModel.Length((double)((float)Math.Round((double)length.ToCentimeters(), 1)), length.OriginalUnit);
			case GrapeCity.ActiveReports.PageReportModel.Length.Unit.Millimeters:
				return new GrapeCity.ActiveReports.PageReportModel.Length((double)((float)Math.Round((double)length.ToMillimeters(), 2)), length.OriginalUnit);
			case GrapeCity.ActiveReports.PageReportModel.Length.Unit.Points:
				return new GrapeCity.ActiveReports.PageReportModel.Length((double)((float)Math.Round((double)length.ToPoints(), 2)), length.OriginalUnit);
			case GrapeCity.ActiveReports.PageReportModel.Length.Unit.Picas:
				return new GrapeCity.ActiveReports.PageReportModel.Length((double)((float)Math.Round((double)length.ToPica(), 2)), length.OriginalUnit);
			default:
				return length;
			}
		}
	}
}
