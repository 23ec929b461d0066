/*
 * Builds a scrollable page where the user picks how a JSON connection gets its schema:
 * automatically, from an external file or URL, or as embedded data. Each choice has its own
 * editor, shown by a radio-button page switcher. The switcher, the embedded editor and the
 * external editor are bound to the view model in both directions: control events write into the
 * view model, and Listen subscriptions push view-model changes back into the controls. Those
 * subscriptions are kept in a list and disposed when the page is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;
using LongFormConverters = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Converters.LongForm;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class JsonSchemaEditorPage : ItemBasePage
	{
		/// <summary>
		/// Holds the handles returned by each Listen call; they are disposed only when Dispose runs
		/// with disposing set to true.
		/// </summary>
		private readonly List<IDisposable> _disposables = new List<IDisposable>();
		private readonly JsonConnectionViewModel _viewModel;
		private RadioButtonPages<JsonConnectionViewModel.SchemaTypes> _pages;

		public JsonSchemaEditorPage(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel)
			: base(serviceProvider, "")
		{
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			InitializeComponents();
		}

		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				AutoScroll = true;
				// Clearing first means the page always starts with only the switcher added at the
				// end of this method.
				Controls.Clear();

				var schemaAutoEditor = new JsonSchemaAutoEditor(ServiceProvider, _viewModel);
				var externalEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, _viewModel, nameof(_viewModel.SchemaFile));
				// CreateEditor binds to SchemaFile by name, and this subscription makes the editor
				// re-read its value whenever SchemaFile changes in the view model.
				_disposables.Add(_viewModel.Listen(x => x.SchemaFile, () => externalEditor.UpdateValue()));


				var embeddedEditor = new EmbeddedEditor(ServiceProvider)
				{
					Dock = DockStyle.Fill,
					OpenDialogTitle		= CommonResources.JsonFileTypeEditor_OpenFileTitle,
					OpenDialogFilter	= CommonResources.JsonFileTypeEditor_Filter,
					OpenDialogExtension = "json",
				};
				// Edits in the embedded editor go to the view model, and the subscription two
				// lines below sends view-model changes back, keeping SchemaData and the editor in
				// step.
				embeddedEditor.DataChanged += (sender, args) => _viewModel.SchemaData = embeddedEditor.Data;
				embeddedEditor.Data = _viewModel.SchemaData;
				_disposables.Add(_viewModel.Listen(x => x.SchemaData, () => embeddedEditor.Data = _viewModel.SchemaData));

				// Each schema type maps to a caption and a lambda returning an editor built above,
				// so switching pages shows the same editor instances.
				_pages = new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>(ServiceProvider, new Dictionary<JsonConnectionViewModel.SchemaTypes, RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option>
				{
					{ JsonConnectionViewModel.SchemaTypes.Auto,   new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option(DataSourceSmartPanel.ConnectionEditor_AutoType, () => schemaAutoEditor) },
					{ JsonConnectionViewModel.SchemaTypes.External,   new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option(DataSourceSmartPanel.ConnectionEditor_ExternalType, () => externalEditor) },
					{ JsonConnectionViewModel.SchemaTypes.Embedded, new RadioButtonPages<JsonConnectionViewModel.SchemaTypes>.Option(DataSourceSmartPanel.ConnectionEditor_EmbeddedType, () => embeddedEditor) },
				})
				{
					Title = DataSourceSmartPanel.JsonSchemaEditor_ChooseType,
					Dock = DockStyle.Fill,
					ActivePage  = _viewModel.SchemaType,
					HelpMessage = CommonResources.JsonSchemaHelpMessage,
				};
				// The event and the subscription below form a two-way link between the selected
				// page and SchemaType.
				_pages.ActivePageChagned += p => _viewModel.SchemaType = p;
				_disposables.Add(_viewModel.Listen(x => x.SchemaType, () => _pages.ActivePage = _viewModel.SchemaType));
				_disposables.Add(_viewModel.Listen(x => x.IsSchemaConfigEnabled, () => _pages.Enabled = _viewModel.IsSchemaConfigEnabled));
				// Applies the current value at construction, and the subscription above handles
				// later changes.
				_pages.Enabled = _viewModel.IsSchemaConfigEnabled;

				Controls.Add(_pages);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Subscriptions are released before base.Dispose disposes the child controls.
				_disposables.ForEach(disposable => disposable.Dispose());
			}

			base.Dispose(disposing);
		}
	}
}
