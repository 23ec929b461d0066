using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using Constants = GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools.Constants;

namespace GrapeCity.ActiveReports.Design.Tools.DesignerPaperSizeProvider {
	/// <summary>
	/// Provides initialization of the PaperSize property for report designer
	/// </summary>
	internal static class PaperSizeInitializer {
		/// <summary>
		/// Finds page size using cascade search algorithm:
		/// 1) default printer with size dimensions
		/// 2) any other printer with size dimensions
		/// 3) standard system list by size dimensions
		/// 4) new custom paper size with the given dimensions
		/// </summary>
		/// <param name="paperKind">PaperKind enumeration value from report definition</param>
		/// <param name="width">Page width (PageWidth property value in report definition)</param>
		/// <param name="height">Page height (PageHeight property value in report definition)</param>
		/// <param name="orientation">Page orientation</param>
		/// <returns>Size source descriptor and page size</returns>
		public static (SizeSourceDescriptor sizeSource, DesignPaperSize paperSize) FindPaperSizeWithCascade(PaperKind paperKind, Length width, Length height, PaperOrientation orientation) {
			// Первая проверка - размер для размеров из настроек принтера. 
			// Если канниндатов не найдено, то ищем во всех установленных принтерах. 
			// Если и там не нашлось совпадений, то проверяем системный список размеров. 
			// Если совпадение есть в системных размерах, то возвращаем размер из этого списка.
			// Если совпадений не нашлось, то создаем совсем новый размер.

			string defaultPrinter = PaperSizesDesignerContext.GetDefaultPrinter();
			// The default printer is tried first, so its size wins over an equal match on another
			// printer.
			if (PaperSizesDesignerContext.IsDefaultPrinterExists) {
				var paperSize = TryFindInPrinter(defaultPrinter, paperKind, width, height, orientation);
				if (paperSize != null) {
					return (SizeSourceDescriptor.DefaultPrinter, paperSize);
				}
			}

			var printers = PaperSizesDesignerContext.GetInstalledPrinters();
			if (printers != null && printers.Any()) {
				foreach (var printer in printers) {
					// The default printer was already searched, so it is skipped here.
					if (!string.Equals(printer, defaultPrinter, System.StringComparison.OrdinalIgnoreCase)) {
						var paperSize = TryFindInPrinter(printer, paperKind, width, height, orientation);
						if (paperSize != null) {
							return (SizeSourceDescriptor.ForPrinter(printer), paperSize);
						}
					}
				}
			}

			var stdPaperSize = TryFindInStandardList(paperKind, width, height, orientation);
			if (stdPaperSize != null) {
				return (SizeSourceDescriptor.StandardList, stdPaperSize);
			}

			//во всех списках размер не был обнаружен - создаем новый размер, как копию размера с kind Custom
			var customPaperSize = PaperSizesDesignerContext.GetStandardPaperSizesWithCustom(false, PaperSizesDesignerContext.CustomPaperString).FirstOrDefault(ps => ps.PaperKind == PaperKind.Custom);
			if (customPaperSize != null) {
				customPaperSize.Width = width;
				customPaperSize.Height = height;
			} else {
				customPaperSize = new DesignPaperSize(PaperSizesDesignerContext.CustomPaperString, width, height, PaperKind.Custom);
			}
			return (SizeSourceDescriptor.StandardList, customPaperSize);
		}

		internal static DesignPaperSize TryFindInPrinter(string printerName, PaperKind kind, Length width, Length height, PaperOrientation orientation) {
			var printerSizes = PaperSizesDesignerContext.GetPrinterPaperSizesWithCustom(printerName, false, PaperSizesDesignerContext.CustomPaperString);
			if (printerSizes == null || printerSizes.Length == 0) {
				return null;
			}

			// For landscape, width and height are passed swapped, because the listed sizes are
			// given in portrait.
			if (orientation == PaperOrientation.Landscape) {
				return printerSizes.FirstOrDefault(ps => ps.PaperKind == kind && PaperSizeComparer.CompareSizes(string.Empty, ps, height, width));
			}
			return printerSizes.FirstOrDefault(ps => ps.PaperKind == kind && PaperSizeComparer.CompareSizes(string.Empty, ps, width, height));
		}

		internal static DesignPaperSize TryFindInStandardList(PaperKind kind, Length width, Length height, PaperOrientation orientation) {
			if (orientation == PaperOrientation.Landscape) {
				return PaperSizesDesignerContext.PaperSizes.FirstOrDefault(ps => ps.PaperKind == kind && PaperSizeComparer.CompareSizes(string.Empty, ps, height, width));
			}

			return PaperSizesDesignerContext.PaperSizes.FirstOrDefault(ps => ps.PaperKind == kind && PaperSizeComparer.CompareSizes(string.Empty, ps, width, height));
		}

		public static DesignPaperSize InitializePaperSizeOnLoad(CustomPropertyDefinitionCollection customProperties, Length width, Length height, PaperOrientation orientation, out SizeSourceDescriptor sizeSourceDescriptor, out string paperSizeName) {
			sizeSourceDescriptor = SizeSourceDescriptor.DefaultPrinter;
			paperSizeName = string.Empty;

			// Without a stored paper kind the size is looked up by dimensions alone, and the found
			// kind is written back into the report so later loads use the cascade.
			if (!PageKindWriter.IsPaperKindPropertyExists(customProperties)) {
				//если в репорте не найден customProperty со свойством PaperKind, то возвращем размер по системным размерам

				var paperSize = PaperSizesDesignerContext.GetPaperSize(width, height);
				if (paperSize != null) {
					PageKindWriter.AddCustomProperty(customProperties, paperSize.PaperKind);
				}
				return paperSize;
			}
			var paperKindProp = customProperties.FirstOrDefault(x => x.Name == Constants.PaperKindKey);
			// A stored kind that does not parse gives null, and the out values stay DefaultPrinter
			// and an empty name.
			if (paperKindProp != null && System.Enum.TryParse((string)paperKindProp.Value, out PaperKind kind)) {
				var (sizeSource, paperSize) = FindPaperSizeWithCascade(kind, width, height, orientation);
				sizeSourceDescriptor = sizeSource;
				paperSizeName = paperSize.Name;
				return paperSize;
			}
			return null;
		}
	}
}
