/*
 * Adds nothing to ComponentDesigner; the attribute hides it from IntelliSense.
 */
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ParameterDesigner : ComponentDesigner
	{
	}
}
