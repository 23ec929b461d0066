/*
 * Builds file-dialog options for a property editor from the FileUiTypeEditorAttribute on the
 * edited property. The dialog title and filter are looked up by resource key, and the drop-down
 * extension is copied as is.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;

internal sealed class FileUiTypeEditor : FileEditorBase
{
    protected override FileEditorOptions GetOptions(System.ComponentModel.ITypeDescriptorContext context)
    {
        var resManager = new System.Resources.ResourceManager(
            typeof(Resources.CommonResources));
        // First throws when the property has no such attribute, so each property that uses this
        // editor must carry one.
        var attribute = context.PropertyDescriptor.Attributes.OfType<FileUiTypeEditorAttribute>().First();
        return new()
        {
            OpenDialogTitle =
                resManager.GetString(attribute.OpenDialogTitleResourceKey),
            OpenDialogFilter =
                resManager.GetString(attribute.OpenDialogFilterResourceKey),
            DropDownFilesExtension = attribute.DropDownFilesExtension
        };
    }
}
