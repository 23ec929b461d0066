/*
 * Property page for a style sheet designer, showing one editor for the style sheet's source and
 * one for its value, each labelled from StyleSheetResources.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Represents the property page of a style sheet.
    /// </summary>
    internal sealed class StyleSheetPropertyPage : ItemBasePage<StyleSheetDesigner>
    {
        /// <summary>
        /// Passes only the service provider and the panel name to the base page; the editors are
        /// added later in InitializeControls.
        /// </summary>
        public StyleSheetPropertyPage(IServiceProvider sp) : base(sp, "SheetProperty_Panel")
        {

        }

        /// <summary>
        /// Initializes all controls.
        /// </summary>
        protected override void InitializeControls(ControlCollection controls, StyleSheetDesigner context)
        {
            // Editors bind to the designer's properties by name: Source first, then Value under
            // the LabelUri text.
            AddEditor(StyleSheetResources.LabelSource, context, context.SourceProperty.Name);
            AddEditor(StyleSheetResources.LabelUri, context, context.ValueProperty.Name);
        }

    }
}
