/*
 * Holds a settable current LayoutBox and a read-only current page number.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IBoxStatusHolder
	{
		LayoutBox CurrentBoxStatus { get; set; }
		int CurrentPageNumber { get; }
	}
}
