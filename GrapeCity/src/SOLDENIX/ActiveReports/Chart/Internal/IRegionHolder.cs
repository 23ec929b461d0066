/*
 * Exposes a readable and writable IRegionLayout through Source.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IRegionHolder
	{
		IRegionLayout Source { get; set; }
	}
}
