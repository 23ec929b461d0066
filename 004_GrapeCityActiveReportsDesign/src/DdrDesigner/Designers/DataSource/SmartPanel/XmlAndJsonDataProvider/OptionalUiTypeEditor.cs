/*
 * Supplies the options for a text-box type editor. Each option is read from the
 * OptionalUiTypeEditorOptionsAttribute on the edited property. The dialog title and filter are
 * resource keys looked up in CommonResources, and the drop-down file extension is passed through
 * unchanged.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using TextBoxTypeEditor = GrapeCity.ActiveReports.Design.Win.Internal.adc;
using TextBoxTypeEditorUIOostions = GrapeCity.ActiveReports.Design.Win.Internal.adc.ade;
using ResManager = System.Resources.ResourceManager;
using DesignResources = GrapeCity.ActiveReports.Design.Resources;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    internal sealed class OptionalUiTypeEditor : TextBoxTypeEditor
    {
        protected override TextBoxTypeEditorUIOostions GetOptions(ITypeDescriptorContext context)
        {
            var res = new ResManager(typeof(DesignResources.CommonResources));
            // First() throws InvalidOperationException when the property has no such attribute.
            // Context and its PropertyDescriptor must also be non-null.
            var attr = context.PropertyDescriptor.Attributes.OfType<OptionalUiTypeEditorOptionsAttribute>().First();

            return new TextBoxTypeEditorUIOostions
            {
                OpenDialogTitle = res.GetString(attr.OpenDialogTitleResourceKey),
                OpenDialogFilter = res.GetString(attr.OpenDialogFilterResourceKey),
                DropDownFilesExtension = attr.DropDownFilesExtension
            };
        }
    }
}
