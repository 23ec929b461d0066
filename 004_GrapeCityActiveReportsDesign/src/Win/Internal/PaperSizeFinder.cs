/*
 * Resolves a DesignPaperSize for a paper kind and page dimensions by trying sources in a fixed
 * order: the default printer, then the other installed printers, then the catalog's standard list,
 * then a Custom size carrying the requested dimensions. The result is paired with a descriptor of
 * where it was found. InitializePaperSizeOnLoad is the load-time entry point. When no paper-kind
 * custom property is stored, it matches by dimensions alone and records the kind it finds.
 * Otherwise it parses the stored kind and runs the cascade.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PaperSizeFinder
	{
		public static (SizeSourceDescriptor SizeSource, DesignPaperSize PaperSize) FindPaperSizeWithCascade(
			PaperKind paperKind,
			Length width,
			Length height,
			PaperOrientation orientation)
		{
			// The name is read up front so the loop below can skip the default printer, comparing
			// names case-insensitively, after it has already been tried.
			var defaultPrinterName = PaperSizeCatalog.GetDefaultPrinter();

			if (PaperSizeCatalog.IsDefaultPrinterExists)
			{
				var paperSize = TryFindInPrinter(defaultPrinterName, paperKind, width, height, orientation);
				if (paperSize != null)
				{
					return (SizeSourceDescriptor.DefaultPrinter, paperSize);
				}
			}

			var allPrinters = PaperSizeCatalog.GetInstalledPrinters();
			if (allPrinters != null && allPrinters.Any())
			{
				foreach (var printerName in allPrinters)
				{
					if (!string.Equals(printerName, defaultPrinterName, StringComparison.OrdinalIgnoreCase))
					{
						var paperSize = TryFindInPrinter(printerName, paperKind, width, height, orientation);
						if (paperSize != null)
						{
							return (SizeSourceDescriptor.ForPrinter(printerName), paperSize);
						}
					}
				}
			}

			var standardSize = TryFindInStandardList(paperKind, width, height, orientation);
			if (standardSize != null)
			{
				return (SizeSourceDescriptor.StandardList, standardSize);
			}

			// This last step always produces a size, so the cascade never returns null. The
			// requested width and height are used as given, without the landscape swap applied in
			// matching.
			var fallbackCustom = PaperSizeCatalog.GetStandardPaperSizesWithCustom(false, PaperSizeCatalog.CustomPaperString)
				.FirstOrDefault(ps => ps.PaperKind == PaperKind.Custom);

			if (fallbackCustom != null)
			{
				fallbackCustom.Width = width;
				fallbackCustom.Height = height;
			}
			else
			{
				fallbackCustom = new DesignPaperSize(
					PaperSizeCatalog.CustomPaperString,
					width,
					height,
					PaperKind.Custom);
			}

			// The Custom fallback is reported as coming from the standard list.
			return (SizeSourceDescriptor.StandardList, fallbackCustom);
		}

		internal static DesignPaperSize TryFindInPrinter(
			string printerName,
			PaperKind kind,
			Length width,
			Length height,
			PaperOrientation orientation)
		{
			var paperSizes = PaperSizeCatalog.GetPrinterPaperSizesWithCustom(printerName, false, PaperSizeCatalog.CustomPaperString);
			// An empty or missing list returns null so the cascade moves on to the next source.
			if (paperSizes == null || paperSizes.Length == 0) 
				return null;

			// For landscape, width and height are passed to the comparer swapped. For example, an
			// 11 x 8.5 landscape page is compared with 8.5 and 11, matching the portrait entry.
			if (orientation == PaperOrientation.Landscape)
			{
				return paperSizes.FirstOrDefault(ps => ps.PaperKind == kind && PaperSizeComparer.CompareSizes(string.Empty, ps, height, width));
			}
			return paperSizes.FirstOrDefault(ps => ps.PaperKind == kind && PaperSizeComparer.CompareSizes(string.Empty, ps, width, height));
		}

		internal static DesignPaperSize TryFindInStandardList(
			PaperKind kind,
			Length width,
			Length height,
			PaperOrientation orientation)
		{
			if (orientation == PaperOrientation.Landscape)
			{
				return PaperSizeCatalog.PaperSizes.FirstOrDefault(ps => ps.PaperKind == kind && PaperSizeComparer.CompareSizes(string.Empty, ps, height, width));
			}
			return PaperSizeCatalog.PaperSizes.FirstOrDefault(ps => ps.PaperKind == kind && PaperSizeComparer.CompareSizes(string.Empty, ps, width, height));
		}

		public static DesignPaperSize InitializePaperSizeOnLoad(
		CustomPropertyDefinitionCollection customProperties,
		Length width,
		Length height,
		PaperOrientation orientation,
		out SizeSourceDescriptor sizeSourceDescriptor,
		out string paperSizeName)
		{
			// Defaults are set first so both out values are assigned on every path, including the
			// early returns that never consult a printer.
			sizeSourceDescriptor = SizeSourceDescriptor.DefaultPrinter;
			paperSizeName = string.Empty;

			// Without a stored kind, only the dimensions are matched and orientation is ignored.
			// The property is written only when a match exists, so this branch may return null.
			if (!PageKindWriter.IsPaperKindPropertyExists(customProperties))
			{
				var defaultSize = PaperSizeCatalog.GetPaperSize(width, height);
				if (defaultSize != null)
				{
					PageKindWriter.AddCustomProperty(customProperties, defaultSize.PaperKind);
				}
				return defaultSize;
			}

			var property = customProperties.FirstOrDefault(x => x.Name == ReportDefaults.PaperKindKey);

			// A missing property, or a value that does not parse as a PaperKind, falls through to
			// return null.
			if (property != null && Enum.TryParse((string)property.Value, out PaperKind paperKind))
			{
				var (sizeSource, paperSize) = FindPaperSizeWithCascade(paperKind, width, height, orientation);
				sizeSourceDescriptor = sizeSource;
				paperSizeName = paperSize.Name;
				return paperSize;
			}

			return null;
		}
	};
}
