using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    /// <summary>
    /// Supplies the file dialog options by reading them from the EmbeddedEditor whose FileToEmbed
    /// is being edited.
    /// </summary>
    internal sealed class EmbedUiTypeEditor : FileDropDownTypeEditorBase
    {
        /// <summary>Gets the user interface (UI) options for a specific editor's instance.</summary>
        /// <returns>A <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.FileDropDownTypeEditorBase.FileEditorOptions" /> instance that contains all of the UIEditor's options.</returns>
        /// <param name="context">Describes the context of a property within a component.</param>
        protected override FileDropDownTypeEditorBase.FileEditorOptions GetOptions(ITypeDescriptorContext context)
        {
            // Any instance that is not an EmbeddedEditor, including null, throws. A null context
            // fails earlier with NullReferenceException.
            if (context.Instance is EmbeddedEditor embedSettings)
            {
                return new FileDropDownTypeEditorBase.FileEditorOptions
                {
                    OpenDialogTitle = embedSettings.OpenDialogTitle,
                    OpenDialogFilter = embedSettings.OpenDialogFilter,
                    DropDownFilesExtension = embedSettings.OpenDialogExtension
                };
            }
            throw new ArgumentOutOfRangeException(nameof(context));
        }
    }
}
