/*
 * Builds the designer's paper size list on first request and keeps it in a static array shared by
 * all instances. The list holds every provider size except PaperKind.Custom, and each size is
 * renamed through PaperSizeNameResolver.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design.Tools.DesignerPaperSizeProvider {
	internal class DesignerPaperSizeProvider {
		private static PaperDescriptor[] _sizes;

		public PaperDescriptor[] GetPaperSizes() {
			return _sizes ?? (_sizes = CreatePaperSizes());
		}

		private static PaperDescriptor[] CreatePaperSizes() {
			return PaperSizesProvider.GetPaperSizes()
				.Where(x => x.PaperKind != PaperKind.Custom)
				.Select(x => { x.PaperName = PaperSizeNameResolver.ResolvePaperName(x.PaperKind); return x; })
				.ToArray();
		}
	}
}
