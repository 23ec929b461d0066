/*
 * Declares two events, one for locating a data source and one for credentials; implementers raise
 * them and consumers subscribe.
 */
using  System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IDataSourceLocator
	{
		event LocateDataSourceEventHandler LocateDataSource;
		event LocateCredentialsEventHandler LocateCredentials;
	}
}
