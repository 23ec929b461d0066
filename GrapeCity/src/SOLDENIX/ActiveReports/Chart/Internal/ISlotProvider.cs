/*
 * Returns the StyleSlot for an integer index.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface ISlotProvider
	{
		StyleSlot GetSlot(int index);
	}
}
