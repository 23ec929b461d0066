/*
 * Builds the wizard page that StyleSheetDesigner.AddStep attaches to a designer, with one editor
 * for the designer's style sheet source and one for its value.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Wizard page with one editor for the style sheet source and one for its value.
	/// </summary>
	internal sealed class StyleSheetPropertyPage : ItemBasePage<StyleSheetDesigner>
	{
		public StyleSheetPropertyPage(IServiceProvider serviceProvider)
			: base(serviceProvider, "SheetProperty_Panel")
		{
		}

		/// <summary>
		/// Each editor is located by the name on the designer's descriptor rather than a literal
		/// string, so it follows whatever property that descriptor was built for.
		/// </summary>
		protected override void InitializeControls(Control.ControlCollection controls, StyleSheetDesigner component)
		{
			AddEditor(StyleSheetResources.LabelSource, component, component.SourceProperty.Name);
			AddEditor(StyleSheetResources.LabelUri, component, component.ValueProperty.Name);
		}
	}
}
