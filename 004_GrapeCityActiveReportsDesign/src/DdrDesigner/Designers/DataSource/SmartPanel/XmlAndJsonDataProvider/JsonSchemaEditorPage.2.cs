/*
 * Builds a page where the user picks how a JSON connection gets its schema: generated
 * automatically, loaded from a file or URL, or entered as embedded data. Each option's editor is
 * created once and handed to a radio-button page switcher, and each one is bound both ways to the
 * JSON connection view model. The subscriptions returned by Listen are kept in a list and disposed
 * with the page, so the view model stops calling back into disposed controls.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Resources = GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    using GrapeCity.ActiveReports.Design.Resources.SmartPanels;

    internal class JsonSchemaEditorPage : ItemBasePage
    {
        private readonly JsonConnectionViewModel _viewModel;
        /// <summary>
        /// Holds the subscriptions returned by Listen, and Dispose(true) releases every one of
        /// them.
        /// </summary>
        private readonly List<IDisposable> _disposables = new();
        private RadioButtonPages<JsonConnectionViewModel.SchemaTypes> _pages;

        public JsonSchemaEditorPage(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel)
            : base(serviceProvider, string.Empty)
        {
            // A null view model fails here at construction rather than at the first binding.
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            // Layout stays suspended while the controls are built, and the using block resumes it
            // even if construction throws.
            using (new Controls.SuspendLayoutTransaction(this, true))
            {
                AutoScroll = true;
                Controls.Clear();
                var schemaAutoEditor = new JsonSchemaAutoEditor(ServiceProvider, _viewModel);
                var externalEditor = CreateEditor(DataSource.ConnectionEditor_SelectFileOrUrl,
                    _viewModel, nameof(JsonConnectionViewModel.SchemaFile));
                // Refreshes the external editor when SchemaFile is changed elsewhere through the
                // view model.
                _disposables.Add(_viewModel.Listen(x => x.SchemaFile, () => externalEditor.UpdateValue()));
                var embeddedEditor = new EmbeddedEditor(ServiceProvider) { Dock = DockStyle.Top };
                embeddedEditor.OpenDialogTitle =
                    Resources.CommonResources.JsonFileTypeEditor_OpenFileTitle;
                embeddedEditor.OpenDialogFilter =
                    Resources.CommonResources.JsonFileTypeEditor_Filter;
                embeddedEditor.OpenDialogExtension = "json";
                // User edits flow to the view model here, and the listener two lines down pushes
                // view-model changes back into the editor.
                embeddedEditor.DataChanged += (sender, e) => _viewModel.SchemaData = embeddedEditor.Data;
                embeddedEditor.Data = _viewModel.SchemaData;
                _disposables.Add(_viewModel.Listen(x => x.SchemaData, () => embeddedEditor.Data = _viewModel.SchemaData));

                // Each factory returns an instance built above, so switching between options
                // reuses the same editor and keeps what was entered in it.
                _pages = new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>(ServiceProvider,
                    new Dictionary<JsonConnectionViewModel.SchemaTypes, RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option>
                    {
                        { JsonConnectionViewModel.SchemaTypes.Auto,
                            new(DataSource.ConnectionEditor_AutoType, () => schemaAutoEditor) },
                        { JsonConnectionViewModel.SchemaTypes.External,
                            new(DataSource.ConnectionEditor_ExternalType, () => externalEditor) },
                        { JsonConnectionViewModel.SchemaTypes.Embedded,
                            new(DataSource.ConnectionEditor_EmbeddedType, () => embeddedEditor) }
                    })
                {
                    Title = DataSource.JsonSchemaEditor_ChooseType,
                    Dock = DockStyle.Top,
                    ActivePage = _viewModel.SchemaType,
                    HelpMessage = Resources.CommonResources.JsonSchemaHelpMessage
                };
                // Picking a radio option writes SchemaType to the view model, and the next
                // listener mirrors view-model changes back to the selection.
                _pages.ActivePageChagned += page => _viewModel.SchemaType = page;
                _disposables.Add(_viewModel.Listen(x => x.SchemaType, () => _pages.ActivePage = _viewModel.SchemaType));
                _disposables.Add(_viewModel.Listen(x => x.IsSchemaConfigEnabled,
                    () => _pages.Enabled = _viewModel.IsSchemaConfigEnabled));
                // Applies the current enabled state now, and the listener above follows later
                // changes.
                _pages.Enabled = _viewModel.IsSchemaConfigEnabled;
                Controls.Add(_pages);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Subscriptions are released only on explicit disposal, not on a finalizer pass.
            if (disposing)
            {
                _disposables.ForEach(x => x.Dispose());
            }

            base.Dispose(disposing);
        }
    }
}
