/*
 * Supplies file dialog settings for a file-list property editor by copying the title, filter and
 * extension from the EmbeddedEditor being edited.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	/// <summary>
	/// Open dialog UI type editor.
	/// </summary>
	internal sealed class EmbedUiTypeEditor : FileListTypeEditor
	{
		protected override FileEditorOptions GetOptions(ITypeDescriptorContext context)
		{
			EmbeddedEditor owner = context.Instance as EmbeddedEditor;
			if (owner != null)
			{
				return new FileEditorOptions
				{
					OpenDialogTitle = owner.OpenDialogTitle,
					OpenDialogFilter = owner.OpenDialogFilter,
					DropDownFilesExtension = owner.OpenDialogExtension
				};
			}
			// Any instance that is not an EmbeddedEditor, including a null one, is rejected here.
			throw new ArgumentOutOfRangeException("context");
		}
	}
}
