/*
 * Lets an object hold a replaceable ICustomBorderDrawer2 for its border.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface ICustomBorderHost
	{
		ICustomBorderDrawer2 CustomBorderDrawer { get;set;}
	}


}
