/*
 * Designer for the cross-section box; it inherits its property filtering from the cross-section
 * base designer.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Defines the designer for <see cref="CrossSectionBox"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CrossSectionBoxDesigner : CrossSectionControlDesigner
	{
		/// <summary>
		/// Returns the box wizard, which is created with this designer as its argument.
		/// </summary>
		internal override IWizardNavigator CreateWizardCore()
		{
			return CrossSectionBoxWizard.CreateWizard(this);
		}
	}
}
