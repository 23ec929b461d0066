/*
 * Turns printer paper descriptors into PaperSizeDescriptor values whose width and height are whole
 * hundredths of an inch.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PaperDescriptorConverter
	{
		internal static List<PaperSizeDescriptor> ConvertToPaperSizes(PaperDescriptor[] paperSizes)
		{
			List<PaperSizeDescriptor> paperSizes1 = new List<PaperSizeDescriptor>();
			// A null array gives an empty list, not null.
			if (paperSizes == null)
				return paperSizes1;
			for (int index = 0; index < paperSizes.Length; ++index)
			{
				PaperSizeDescriptor descriptor = ConvertDescriptor(paperSizes[index]);
				paperSizes1.Add(descriptor);
			}
			return paperSizes1;
		}

		internal static PaperSizeDescriptor ConvertDescriptor(PaperDescriptor descriptor)
		{
			// Inches are rounded to four places, then to two places away from zero, and then
			// scaled by 100. For 210 mm that gives 8.2677, then 8.27, then 827.
			decimal num1 = RoundValue(Math.Round((double)descriptor.Width.ToInches(), 4));
			decimal num2 = RoundValue(Math.Round((double)descriptor.Height.ToInches(), 4));
			return new PaperSizeDescriptor(descriptor.PaperName, num1 * 100M, num2 * 100M, descriptor.PaperKind);
		}

		internal static decimal RoundValue(double value) => decimal.Round(Convert.ToDecimal(value), 2, MidpointRounding.AwayFromZero);
	}
}
