/*
 * Wires the flags-enum editor from the viewer library to this assembly's shared resource manager.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class FlagEnumUiEditor : GrapeCity.ActiveReports.Viewer.Win.FlagEnumUiEditor
	{
		public FlagEnumUiEditor()
			: base(CommonResources.ResourceManager)
		{
		}
	}
}
