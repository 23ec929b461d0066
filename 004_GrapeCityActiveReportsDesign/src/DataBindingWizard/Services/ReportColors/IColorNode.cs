/*
 * Declares a node with a default palette, a default color string and a settable integer color.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal interface IColorNode
	{
		string[] DefaultPalette { get; }

		string DefaultColor { get; }

		int Color { get; set; }
	}
}
