/*
 * Builds a page where the schema for a JSON connection is chosen: generated automatically, read
 * from a file or URL, or typed into an embedded editor. A RadioButtonPages control switches among
 * the three editors by SchemaTypes value. The editors, the selected page and the enabled state are
 * bound to the view model in both directions. Control events write into the model, and Listen
 * subscriptions push model changes back into the controls. Those subscriptions are collected so
 * that Dispose can end them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	class JsonSchemaEditorPage : ItemBasePage
	{
		private readonly JsonConnectionViewModel _viewModel;
		private RadioButtonPages<JsonConnectionViewModel.SchemaTypes> _pages;
		private readonly List<IDisposable> _disposables = new List<IDisposable>();

		public JsonSchemaEditorPage(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel)
			: base(serviceProvider)
		{
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			InitializeComponents();
		}
		private void InitializeComponents()
		{
			// Controls.Clear removes any earlier children before the three editors are created.
			using (new Controls.SuspendLayoutTransaction(this))
			{
				AutoScroll = true;
				Controls.Clear();
				var schemaAutoEditor = new JsonSchemaAutoEditor(ServiceProvider, _viewModel);
				var externalEditor = CreateEditor(Resources.SmartPanels.DataSource.ConnectionEditor_SelectFileOrUrl, _viewModel, nameof(JsonConnectionViewModel.SchemaFile));
				// The file editor refreshes only when told to, so SchemaFile changes made
				// elsewhere are pushed in here.
				_disposables.Add(_viewModel.Listen(x => x.SchemaFile, () => externalEditor.UpdateValue()));
				var embeddedEditor = new EmbeddedEditor(ServiceProvider)
				{
					Dock = DockStyle.Fill,
					OpenDialogTitle = CommonResources.JsonFileTypeEditor_OpenFileTitle,
					OpenDialogFilter = CommonResources.JsonFileTypeEditor_Filter,
					OpenDialogExtension = "json"
				};
				embeddedEditor.DataChanged += (sender, e) => _viewModel.SchemaData = embeddedEditor.Data;
				// Seeds the editor from the model, and the subscription below carries later model
				// changes into it.
				embeddedEditor.Data = _viewModel.SchemaData;
				_disposables.Add(_viewModel.Listen(x => x.SchemaData, () => embeddedEditor.Data = _viewModel.SchemaData));
				// Each factory lambda returns an editor built above, so every call gives back the
				// same instance.
				_pages = new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>(ServiceProvider, new Dictionary<JsonConnectionViewModel.SchemaTypes, RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option>
				{
					{ JsonConnectionViewModel.SchemaTypes.Auto, new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option(Resources.SmartPanels.DataSource.ConnectionEditor_AutoType, () => schemaAutoEditor) },
					{ JsonConnectionViewModel.SchemaTypes.External, new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option(Resources.SmartPanels.DataSource.ConnectionEditor_ExternalType, () => externalEditor) },
					{ JsonConnectionViewModel.SchemaTypes.Embedded, new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option(Resources.SmartPanels.DataSource.ConnectionEditor_EmbeddedType, () => embeddedEditor) }
				})
				{
					Title = Resources.SmartPanels.DataSource.JsonSchemaEditor_ChooseType,
					Dock = DockStyle.Fill,
					ActivePage = _viewModel.SchemaType,
					HelpMessage = CommonResources.JsonSchemaHelpMessage
				};
				// Switching pages writes the chosen type into the model, and the subscription
				// below moves the page when the model's type changes.
				_pages.ActivePageChagned += page => _viewModel.SchemaType = page;
				_disposables.Add(_viewModel.Listen(x => x.SchemaType, () => _pages.ActivePage = _viewModel.SchemaType));
				_disposables.Add(_viewModel.Listen(x => x.IsSchemaConfigEnabled, () => _pages.Enabled = _viewModel.IsSchemaConfigEnabled));
				// Sets the starting enabled state, and the subscription above covers later
				// changes.
				_pages.Enabled = _viewModel.IsSchemaConfigEnabled;
				Controls.Add(_pages);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposes every collected Listen subscription, but only when called with
				// disposing set to true.
				_disposables.ForEach(x => x.Dispose());
			}
			base.Dispose(disposing);
		}
	}
}
