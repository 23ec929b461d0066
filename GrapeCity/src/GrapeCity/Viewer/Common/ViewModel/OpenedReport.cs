/*
 * Kinds of opened report; None is 0 and so the default value of the enum.
 */
namespace GrapeCity.Viewer.Common.ViewModel
{
	public enum OpenedReport
	{
		None,
		Section,
		Fpl,
		Cpl,
		Dashboard
	}
}
