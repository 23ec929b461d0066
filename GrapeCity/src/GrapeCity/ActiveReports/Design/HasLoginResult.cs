/*
 * Three-valued answer that adds NotSupported alongside True and False.
 */
namespace GrapeCity.ActiveReports.Design
{
	internal enum HasLoginResult
	{
		NotSupported,
		True,
		False
	}
}
