/*
 * Holds a list of design-time paper sizes and answers lookups by name or by paper kind, returning
 * clones so callers can change a result without altering the stored entry. Static helpers build
 * PaperSizeInfo lists from the standard catalog or from a named printer, passing CustomPaperName
 * to the catalog. The list constructor turns those descriptors into DesignPaperSize objects in the
 * global unit system.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PaperSizeProvider2
	{
		internal static string CustomPaperName = CommonResources.CustomPageSize;
		private IReadOnlyCollection<DesignPaperSize> _paperSizes;

		/// <summary>
		/// Leaves _paperSizes null, so PaperNames and the lookups need one of the other
		/// constructors.
		/// </summary>
		public PaperSizeProvider2()
		{
		}

		public PaperSizeProvider2(List<PaperSizeInfo> paperSizeDescriptors)
		{
			InitializePaperNames(paperSizeDescriptors);
		}

		public PaperSizeProvider2(DesignPaperSize[] paperSizeDescriptors)
		{
			_paperSizes = paperSizeDescriptors;
		}

		public static List<PaperSizeInfo> GetStandartPaperSizes()
		{
			return PaperSizeCatalog.GetStandardPaperSizesWithCustom(true, CustomPaperName).Select(PaperSizeInfo.FromPaperSize).ToList();
		}

		public static List<PaperSizeInfo> GetPrinterPaperSizes(string printerName)
		{
			var printerPaperSizes = PaperSizeCatalog.GetPrinterPaperSizesWithCustom(printerName, true, CustomPaperName);
			// A null or empty catalog result becomes an empty list, so callers never receive null.
			if (printerPaperSizes == null || printerPaperSizes.Length == 0)
			{
				return new List<PaperSizeInfo>();
			}
			return printerPaperSizes.Select(PaperSizeInfo.FromPaperSize).ToList();
		}

		private void InitializePaperNames(List<PaperSizeInfo> paperSizeDescriptors)
		{
			// Every size is converted with the unit system read at this moment; a later change to
			// the global units does not update these entries.
			var units = LengthUnitConverter.GetGlobalUnitSystem();
			var papers = paperSizeDescriptors.Select(ps => new DesignPaperSize(ps, units, ps.PaperKind)).ToList();
			_paperSizes = papers;
		}

		public string[] PaperNames => _paperSizes.Select(x => x.Name).ToArray();

		/// <summary>
		/// Checks if the name belongs to our custom paper size.
		/// </summary>
		/// <param name="name">The name to check.</param>
		/// <returns>True, if the name belongs to our custom paper size. Otherwise, false.</returns>
		public bool IsOurCustomPaper(string name)
		{
			// Only the exact CustomPaperName qualifies, and the stored entry must also have
			// PaperKind.Custom; a paper of another kind under that name returns false.
			if (string.IsNullOrWhiteSpace(name) || name != CustomPaperName)
			{
				return false;
			}
			return _paperSizes.FirstOrDefault(x => x.Name == name && x.PaperKind == PaperKind.Custom) != null;
		}

		public DesignPaperSize GetPaperSize(string name)
		{
			// When names repeat, the first entry in list order wins; an unknown name gives null.
			var paper = _paperSizes.FirstOrDefault(x => x.Name == name);
			return paper?.Clone() as DesignPaperSize;
		}

		public DesignPaperSize GetPaperSize(PaperKind paperKind)
		{
			// Several entries can share a kind, for example more than one Custom, and only the
			// first in list order is returned.
			var paper = _paperSizes.FirstOrDefault(x => x.PaperKind == paperKind);
			return paper?.Clone() as DesignPaperSize;
		}
	}
}
