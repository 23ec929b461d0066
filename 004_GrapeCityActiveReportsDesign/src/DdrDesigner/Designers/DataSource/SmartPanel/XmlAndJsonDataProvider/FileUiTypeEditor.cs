/*
 * Turns the FileUiTypeEditorAttribute on the edited property into file-picker options: the title
 * and filter are resource keys resolved through CommonResources, and the drop-down extension is
 * copied as is.
 */
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	sealed class FileUiTypeEditor : FileUiEditorBase
	{
		protected override FileUiEditorBase.FileEditorOptions GetOptions(ITypeDescriptorContext context)
		{
			var rs = new System.Resources.ResourceManager(typeof(CommonResources));
			// First() throws when the property has no such attribute.
			var attribute = context.PropertyDescriptor.Attributes.OfType<FileUiTypeEditorAttribute>().First();
			return new FileUiEditorBase.FileEditorOptions
			{
				OpenDialogTitle = rs.GetString(attribute.OpenDialogTitleResourceKey),
				OpenDialogFilter = rs.GetString(attribute.OpenDialogFilterResourceKey),
				DropDownFilesExtension = attribute.DropDownFilesExtension
			};
		}
	}
}
