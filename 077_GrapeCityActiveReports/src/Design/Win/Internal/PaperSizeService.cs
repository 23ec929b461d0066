/*
 * Builds the designer's paper size lists and its default paper from the installed printer's
 * papers. GetPaperSizes converts the printer list once and hands out copies of it. The other
 * members wrap those entries as DesignPaperSize values in the designer culture's length unit, and
 * DefaultPaperSize is computed once and then kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Printing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PaperSizeService
	{
		public static readonly string PrinterDefaultString = GrapeCity.ActiveReports.Design.Resources.CommonResources.PRINTERDEFAULT;
		public static readonly string CustomPaperString = CommonResources.CUSTOMPAPER;
		public static Length.Unit DefaultLengthUnit = Length.Unit.Inches;
		private static object _mutex = new object();

		private static List<PaperSizeDescriptor> _paperSizeDescriptors;

		private static DesignPaperSize _paperSize;

		public static DesignPaperSize DefaultPaperSize
		{
			get
			{
				// The unlocked read serves the common case, and the second read under the lock
				// keeps two first callers from both building the value.
				DesignPaperSize paperSize1 = _paperSize;
				if (paperSize1 != null)
					return paperSize1;
				lock (_mutex)
				{
					DesignPaperSize paperSize2 = _paperSize;
					if (paperSize2 != null)
						return paperSize2;
					IPageSettings documentPageSettings = null;
					// A report and document are created only to reach the printer's default page
					// settings. Any exception leaves the settings null, so the fallback path runs
					// instead.
					using (PageReport report = new PageReport())
					{
						using (PageDocument pageDocument = new PageDocument(report))
						{
							try
							{
								documentPageSettings = pageDocument.Printer.DefaultPageSettings;
							}
							catch
							{
							}
						}
					}
					PaperSizeDescriptor paperSize = GetDefaultPaperSize(documentPageSettings);
					Length.Unit lengthUnit = GetCurrentLengthUnit();
					_paperSize = new DesignPaperSize(paperSize, lengthUnit, PaperSizeResolver.GetPaperKind(paperSize.PaperName));
					return _paperSize;
				}
			}
		}

		internal static PaperSizeDescriptor GetDefaultPaperSize(IPageSettings documentPageSettings)
		{
			// Without settings the built-in 850 by 1100 entry is used directly. If reading the
			// settings throws, the first cached printer paper is tried before that entry.
			if (documentPageSettings == null)
				return CreateDefaultPaperSize();
			try
			{
				return new PaperSizeDescriptor(documentPageSettings.PaperSize.PaperName, (decimal)documentPageSettings.PaperSize.Width, (decimal)documentPageSettings.PaperSize.Height, (PaperKind)documentPageSettings.PaperSize.RawKind);
			}
			catch
			{
			}
			return GetPaperSizes(false).FirstOrDefault() ?? CreateDefaultPaperSize();
		}

		private static PaperSizeDescriptor CreateDefaultPaperSize() => new PaperSizeDescriptor(PrinterDefaultString, 850M, 1100M, PaperKind.Custom);

		internal static DesignPaperSize GetPredefinedPaperSize(CustomPropertyDefinition paperSizeProperty)
		{
			// A null property or value, or text that names no PaperKind, gives null.
			if (!Enum.TryParse<PaperKind>((string)paperSizeProperty?.Value, out PaperKind result))
				return null;
			// The list includes the custom entry, so a Custom kind can still match when no printer
			// paper has that kind.
			PaperSizeDescriptor descriptor = GetPaperSizes(true).FirstOrDefault(b => b.PaperKind == result);
			if (descriptor == null)
				return null;
			Length.Unit currentLengthUnit = GetCurrentLengthUnit();
			return new DesignPaperSize(descriptor, currentLengthUnit, result);
		}

		public static DesignPaperSize GetPaperSize(Length width, Length height)
		{
			Length customWidth = width;
			Length customHeight = height;
			// The match ignores names and takes the first paper of equal rounded size. If none
			// matches, a Custom size keeps the exact width and height.
			return PaperSizes.FirstOrDefault(c => PaperSizeComparer.CompareSizes(string.Empty, new DesignPaperSize(c.Name, c.Width, c.Height, PaperSizeResolver.GetPaperKind(c.Name)), customWidth, customHeight)) ?? new DesignPaperSize(PaperSizeNameResolver.ResolvePaperName(PrintEnumConverter.ToGdi(PaperKind.Custom)), customWidth, customHeight, PaperKind.Custom);
		}

		private static Length.Unit GetCurrentLengthUnit() => !(GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService service) ? DefaultLengthUnit : service.DefaultLengthUnit;

		public static List<DesignPaperSize> PaperSizes
		{
			get
			{
				Length.Unit currentLengthUnit = GetCurrentLengthUnit();
				return GetPaperSizes(false).Select(a => new DesignPaperSize(a, currentLengthUnit, PaperSizeResolver.GetPaperKind(a.PaperName))).ToList();
			}
		}

		public static List<PaperSizeDescriptor> GetPaperSizes(bool includeCustomPaperSize, bool showReportSettingsDialog = false)
		{
			// The printer list is read only on first use, so papers added to the printer later are
			// not seen.
			if (_paperSizeDescriptors == null)
				_paperSizeDescriptors = PaperDescriptorConverter.ConvertToPaperSizes(new PaperSizeCache().GetPaperSizes());
			// Callers get a copy, so adding the custom entry never changes the cache.
			List<PaperSizeDescriptor> paperDescriptorList = new List<PaperSizeDescriptor>(_paperSizeDescriptors);
			if (includeCustomPaperSize && !showReportSettingsDialog)
				paperDescriptorList.Add(new PaperSizeDescriptor(CustomPaperString, 850M, 1100M, PaperKind.Custom));
			return paperDescriptorList;
		}
	}
}
