/*
 * Builds the property panel for a document map designer under the panel key "DocumentMap_Panel".
 * When the base page calls InitializeControls with the selected designer, it adds two editors to
 * it: one for the source property and one for the numbering style property.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class DocumentMapPropertyPage : ItemBasePage<DocumentMapDesigner>
    {
        #region Constructors (1) 

        public DocumentMapPropertyPage(IServiceProvider serviceProvider)
            : base(serviceProvider, "DocumentMap_Panel")
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        // Protected Methods (1) 

        protected override void InitializeControls(Control.ControlCollection controls,
            DocumentMapDesigner selectedComponent)
        {
            // Each editor is bound by the name read from the designer's property object, not by a
            // literal string.
            AddEditor(DocumentMapResources.LabelSource, selectedComponent, selectedComponent.SourceProperty.Name);
            AddEditor(DocumentMapResources.LabelNumberingStyle, selectedComponent,
                selectedComponent.NumberingStyleProperty.Name);
        }

        #endregion Methods 
    }
}
