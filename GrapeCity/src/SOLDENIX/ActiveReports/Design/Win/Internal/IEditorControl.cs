/*
 * Editor control contract exposing its text box, a label, a path label and a size update call.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IEditorControl : IControlSurface
	{
		void UpdateSize();
		TextBox EditBox { get; }
		Label Label { get; }
		Label PathLabel { get; }
	}
}
