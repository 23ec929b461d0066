/*
 * Pairs a tree node name with its separator string; both fields are null in a default struct.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

internal struct TreeNodeInfo
{
	public string Name;

	public string Separator;
}
