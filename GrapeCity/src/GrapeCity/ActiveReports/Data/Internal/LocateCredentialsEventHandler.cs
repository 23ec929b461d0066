/*
 * Handler signature for events carrying LocateCredentialsEventArgs, hidden from editor browsing.
 */
namespace GrapeCity.ActiveReports.Data.Internal
{
	using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void LocateCredentialsEventHandler(object sender, LocateCredentialsEventArgs args);
}
