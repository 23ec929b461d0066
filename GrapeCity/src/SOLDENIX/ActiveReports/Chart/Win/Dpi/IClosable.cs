/*
 * A single OnClose callback with no arguments and no result.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	internal interface IClosable
	{
		void OnClose();
	}
}
