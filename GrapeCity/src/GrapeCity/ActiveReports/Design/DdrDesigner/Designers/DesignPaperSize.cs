/*
 * Holds a named paper size for the designer as width and height Lengths, given directly or
 * converted from a printer PaperSize in a chosen unit. PaperSize dimensions are rounded to a short
 * value in that unit before conversion to twips. ToString returns the name, and ToPageDesignSize
 * passes all three values on.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignPaperSize
	{
		private const int TwipsPerInch = 1440;
		private const float CmPerInch = 2.54f;
		/// <summary>
		/// About 566.93 twips per centimeter.
		/// </summary>
		private const float TwipsPerCm = TwipsPerInch / CmPerInch;

		public DesignPaperSize(string name, Length width, Length height)
		{
			Name = name;
			Width = width;
			Height = height;
		}

		public DesignPaperSize(PaperSize paperSize, Length.Unit unit)
		{
			Name = paperSize.PaperName;
			// Dividing PaperSize's hundredths of an inch by 100 gives inches.
			var wInCm = paperSize.Width / 100.0f;
			var hInCm = paperSize.Height / 100.0f;
			float wInTwips;
			float hInTwips;
			if (unit == Length.Unit.Centimeters)
			{
				// Inches become centimeters rounded to one decimal: 827 hundredths is 8.27 in,
				// about 21.006 cm, rounded to 21.0, about 11905.5 twips.
				wInTwips = TwipsPerCm * (float)Math.Round(wInCm * CmPerInch, 1);
				hInTwips = TwipsPerCm * (float)Math.Round(hInCm * CmPerInch, 1);
			}
			else
			{
				// Inches are rounded to two decimals: 850 hundredths gives 8.5 in, 12240 twips.
				wInTwips = TwipsPerInch * (float)Math.Round(wInCm, 2);
				hInTwips = TwipsPerInch * (float)Math.Round(hInCm, 2);
			}

			Width = Length.FromTwips(wInTwips, unit);
			Height = Length.FromTwips(hInTwips, unit);
		}

		/// <summary>
		/// Hidden from the property grid and set only by the constructors.
		/// </summary>
		[Browsable(false)]
		public string Name { get; private set; }

		public Length Width { get; set; }

		public Length Height { get; set; }

		public PageDesignSize ToPageDesignSize() => new PageDesignSize(Name, Width, Height);

		public override string ToString() => Name;
	}
}
