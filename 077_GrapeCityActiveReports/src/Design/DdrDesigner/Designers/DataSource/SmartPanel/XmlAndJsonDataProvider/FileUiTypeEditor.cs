/*
 * Lets a property declare, through an attribute, the resource keys for its open-file dialog title
 * and filter and the extension its file drop-down lists. At edit time the editor finds that
 * attribute on the property being edited and resolves the keys against the common resources to
 * build the options the base drop-down editor uses. The attribute only stores its three
 * constructor arguments, and the editor does all the lookups.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Models;
using GrapeCity.ActiveReports.Design.ReportExplorer.PropertyEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	/// <summary>
	/// Put on a property so that FileUiTypeEditor can read the settings below; the first two values
	/// are resource keys, not display text.
	/// </summary>
	internal sealed class FileUiTypeEditorAttribute : Attribute
	{
		public FileUiTypeEditorAttribute(string openDialogTitleResourceKey, string openDialogFilterResourceKey, string dropDownFilesExtension)
		{
			OpenDialogTitleResourceKey = openDialogTitleResourceKey;
			OpenDialogFilterResourceKey = openDialogFilterResourceKey;
			DropDownFilesExtension = dropDownFilesExtension;
		}

		public string OpenDialogTitleResourceKey { get; }

		public string OpenDialogFilterResourceKey { get; }

		public string DropDownFilesExtension { get; }
	}

	/// <summary>
	/// Needs FileUiTypeEditorAttribute on the edited property; First() throws
	/// InvalidOperationException when none is present.
	/// </summary>
	internal sealed class FileUiTypeEditor : FileDropDownTypeEditorBase
	{
		protected override FileEditorOptions GetOptions(ITypeDescriptorContext context)
		{
			// A new ResourceManager is built on each call, and GetString returns null for a key
			// that the resources lack.
			var resourceManager = new ResourceManager(typeof(CommonResources));
			var fileUiTypeEditorAttribute = context.PropertyDescriptor.Attributes
				.OfType<FileUiTypeEditorAttribute>().First();
			return new FileEditorOptions
			{
				OpenDialogTitle = resourceManager.GetString(fileUiTypeEditorAttribute.OpenDialogTitleResourceKey),
				OpenDialogFilter = resourceManager.GetString(fileUiTypeEditorAttribute.OpenDialogFilterResourceKey),
				DropDownFilesExtension = fileUiTypeEditorAttribute.DropDownFilesExtension,
			};
		}
	}
}
