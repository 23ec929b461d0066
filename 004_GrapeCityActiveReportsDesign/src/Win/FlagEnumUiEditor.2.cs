/*
 * Design-side flag enum editor that reuses the viewer's editor and hands it this assembly's common
 * resource manager for its text.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class FlagEnumUiEditor : Viewer.Win.FlagEnumUiEditor
	{
		public FlagEnumUiEditor()
			: base(CommonResources.ResourceManager)
		{
		}
	}
}
