/*
 * Where paper sizes come from: the default printer, a specific printer, or a standard list.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal enum PaperSizeSource
	{
		DefaultPrinter,
		SpecificPrinter,
		StandardList
	}
}
