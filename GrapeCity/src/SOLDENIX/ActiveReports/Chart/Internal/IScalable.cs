/*
 * Exposes a readable and writable float Scale.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IScalable
	{
		float Scale { get; set; }
	}
}
