using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Defines the Field designer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class FieldDesigner : ComponentDesigner
	{
	}
}
