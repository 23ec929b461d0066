using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Provides a design-time experience for GrapeCity.ActiveReports.Parameter.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ParameterDesigner : ComponentDesigner
	{
	}
}
