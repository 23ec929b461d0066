/*
 * Combines this object with another and returns the merged result as an object.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

internal interface IMergeable
{
	object Merge(object mergeWith);
}
