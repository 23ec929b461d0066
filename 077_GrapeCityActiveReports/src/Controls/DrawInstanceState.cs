/*
 * Lists drawing progress states; explicit values 0 through 5 fix each number regardless of
 * declaration order.
 */
namespace GrapeCity.ActiveReports.Controls
{
	using GrapeCity.ActiveReports.Core.Drawing;

	internal enum DrawInstanceState
	{
		NotInitialized= 0x00,
		Started 	  = 0x01,
		Complete 	  = 0x02,
		UnFinished	  = 0x03,
		JustFinished  = 0x04,
		Continued	  = 0x05
	}
}
