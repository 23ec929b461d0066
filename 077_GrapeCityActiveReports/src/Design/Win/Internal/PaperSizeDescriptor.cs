/*
 * Immutable record of a paper's name, kind, width and height. The converter and the service give
 * width and height in hundredths of an inch, so 850 by 1100 means 8.5 by 11 inches.
 */
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PaperSizeDescriptor
	{
		public PaperSizeDescriptor(string paperName, decimal width, decimal height, PaperKind paperKind)
		{
			this.PaperName = paperName;
			this.Width = width;
			this.Height = height;
			this.PaperKind = paperKind;
		}

		public string PaperName { get; }

		public decimal Width { get; }

		public decimal Height { get; }

		public PaperKind PaperKind { get; }
	}
}
