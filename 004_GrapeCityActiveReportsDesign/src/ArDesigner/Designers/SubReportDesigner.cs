/*
 * Adds design-time behaviour to the SubReport control: the property grid edits ReportName with a
 * dedicated type editor, and the designer's wizard is the subreport wizard.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Design-time support for the SubReport control.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[CLSCompliant(false)]
	public sealed class SubReportDesigner : ReportControlDesigner
	{
		/// <summary>
		/// The base filtering runs first; only after it is ReportName's UI editor replaced in the
		/// property dictionary.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			base.PreFilterProperties (properties);
			SetUiEditor(properties, "ReportName", new SectionSubreportReportNameTypeEditor());
		}

		/// <summary>
		/// Creates the root wizard for the subreport.
		/// </summary>
		/// <returns>The root subreport wizard.</returns>
		internal override IWizardNavigator CreateWizardCore()
		{
			// Passes this designer to the wizard factory, so the wizard works on this control's
			// designer.
			return GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.SubReportWizard.CreateWizard(this);
		}
	}
}
