/*
 * Holds a nullable font-style-changed state and a result flag.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IFontStyleDesigner
	{
		bool? FontStyleChanged { get; set; }
		bool FontStyleResult { get; set; }
	}
}
