/*
 * Property editor for any component type T that runs the edit-filters command through the shared
 * smart panel base editor.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	/// <summary>
	/// The grid's instance must be a T, because the base editor casts it before running the
	/// command.
	/// </summary>
	internal class FiltersUiTypeEditor<T> : SmartPanelUiTypeEditor<T> where T : System.ComponentModel.IComponent
	{
		public FiltersUiTypeEditor() :
			base(GrapeCity.ActiveReports.Design.Win.Internal.ComponentCommand.EditFilters)
		{
		}
	}
}
