/*
 * Connection states; Unknown is zero, so new values start out unknown.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum ConnectionState
	{
		Unknown,
		Connected,
		InProgress,
		Error
	}
}
