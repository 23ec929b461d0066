/*
 * Declares a node that carries a settable integer level.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal interface ILevelNode
	{
		int Level { get; set; }
	}
}
