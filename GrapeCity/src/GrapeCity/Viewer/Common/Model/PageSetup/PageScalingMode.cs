/*
 * Five page scaling modes; None is 0 and so the default of an unset value.
 */
namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	public enum PageScalingMode
	{
		None,
		FitToPrintableArea,
		ShrinkToPrintableArea,
		MultiplePages,
		Booklet
	}
}
