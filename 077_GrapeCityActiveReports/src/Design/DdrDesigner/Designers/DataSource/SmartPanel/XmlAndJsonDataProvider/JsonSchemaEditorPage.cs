/*
 * Builds the panel where the user picks the JSON schema source: automatic generation, an external
 * file or URL, or embedded text. All three editors are created before the radio pages, and each
 * factory lambda returns the same prebuilt instance. Radio selection writes SchemaType. Listeners
 * push SchemaType, SchemaFile, SchemaData and IsSchemaConfigEnabled from the view model back into
 * the controls. IsSchemaConfigEnabled enables or disables the whole radio group, and the listener
 * subscriptions are disposed with the page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class JsonSchemaEditorPage : ItemBasePage
	{
		private readonly JsonConnectionViewModel _viewModel;
		private RadioButtonPages<JsonConnectionViewModel.SchemaTypes> _pages;
		/// <summary>
		/// Collects the Listen subscriptions created in InitializeComponents; Dispose disposes
		/// them.
		/// </summary>
		private readonly List<IDisposable> _disposables = new List<IDisposable>();

		public JsonSchemaEditorPage(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel)
			: base(serviceProvider)
		{
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			InitializeComponents();
		}

		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this))
			{
				AutoScroll = true;
				Controls.Clear();
				// Built eagerly, so any repeated call to a factory returns this same control
				// rather than a new one.
				var schemaAutoEditor = new JsonSchemaAutoEditor(ServiceProvider, _viewModel);
				var externalEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, _viewModel, nameof(JsonConnectionViewModel.SchemaFile));
				// The editor is bound by name to SchemaFile and re-reads it through UpdateValue
				// when the model changes.
				_disposables.Add(_viewModel.Listen(x => x.SchemaFile, () => externalEditor.UpdateValue()));
				var embeddedEditor = new EmbeddedEditor(ServiceProvider)
				{
					Dock = DockStyle.Top
				};
				embeddedEditor.OpenDialogTitle = CommonResources.JsonFileTypeEditor_OpenFileTitle;
				embeddedEditor.OpenDialogFilter = CommonResources.JsonFileTypeEditor_Filter;
				embeddedEditor.OpenDialogExtension = "json";
				// Edited schema text flows into SchemaData, and the Listen below carries model
				// changes back into the editor.
				embeddedEditor.DataChanged += (_, __) =>
				{
					_viewModel.SchemaData = embeddedEditor.Data;
				};
				// Seeds the editor with the current SchemaData before the listener is attached.
				embeddedEditor.Data = _viewModel.SchemaData;
				_disposables.Add(_viewModel.Listen(x => x.SchemaData, () =>
				{
					embeddedEditor.Data = _viewModel.SchemaData;
				}));
				_pages = new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>(ServiceProvider, new Dictionary<JsonConnectionViewModel.SchemaTypes, RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option>
				{
					{ JsonConnectionViewModel.SchemaTypes.Auto, new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option(DataSourceSmartPanel.ConnectionEditor_AutoType, ()=> schemaAutoEditor) },
					{ JsonConnectionViewModel.SchemaTypes.External, new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option(DataSourceSmartPanel.ConnectionEditor_ExternalType, ()=> externalEditor) },
					{ JsonConnectionViewModel.SchemaTypes.Embedded, new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option(DataSourceSmartPanel.ConnectionEditor_EmbeddedType, ()=> embeddedEditor) },
				})
				{
					Title = DataSourceSmartPanel.JsonSchemaEditor_ChooseType,
					Dock = DockStyle.Top,
					ActivePage = _viewModel.SchemaType,
					HelpMessage = CommonResources.JsonSchemaHelpMessage,
				};
				// A radio pick writes SchemaType; the SchemaType listener below moves the
				// selection when the model changes.
				_pages.ActivePageChagned += sourceType =>
				{
					_viewModel.SchemaType = sourceType;
				};

				_disposables.Add(_viewModel.Listen(x => x.SchemaType, () =>
				{
					_pages.ActivePage = _viewModel.SchemaType;
				}));
				// Enables or disables the whole radio group, with every schema choice in it, as
				// IsSchemaConfigEnabled changes.
				_disposables.Add(_viewModel.Listen(x => x.IsSchemaConfigEnabled, () =>
				{
					_pages.Enabled = _viewModel.IsSchemaConfigEnabled;
				}));
				// Applies the current enabled state right away, because the listener reacts only
				// to later changes.
				_pages.Enabled = _viewModel.IsSchemaConfigEnabled;
				Controls.Add(_pages);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposing the subscriptions stops the view model from calling back into these
				// controls after disposal.
				_disposables.ForEach(x => x.Dispose());
			}
			base.Dispose(disposing);
		}

	}
}
