/*
 * Designer for the cross-section box: inherits the base's rewritten layout properties and creates
 * the cross-section box wizard as its wizard.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CrossSectionBoxDesigner : ActiveReports.Design.ArDesigner.Designers.CrossSectionControlDesigner
	{
		internal override ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			return SmartDialog.CrossSectionBoxWizard.CreateWizard(this);
		}
	}
}
