/*
 * Wizard page for a StyleSheetDesigner that shows two editors, one for Source and one for Value
 * under the URI label, each bound through the descriptor names the designer exposes.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    sealed class StyleSheetPropertyPage : ItemBasePage<StyleSheetDesigner>
    {
        public StyleSheetPropertyPage(IServiceProvider serviceProvider)
            : base(serviceProvider, "SheetProperty_Panel")
        {
        }

        protected override void InitializeControls(Control.ControlCollection controls, StyleSheetDesigner designer)
        {
            AddEditor(StyleSheetResources.LabelSource, designer, designer.SourceProperty.Name);
            AddEditor(StyleSheetResources.LabelUri, designer, designer.ValueProperty.Name);
        }
    }
}
