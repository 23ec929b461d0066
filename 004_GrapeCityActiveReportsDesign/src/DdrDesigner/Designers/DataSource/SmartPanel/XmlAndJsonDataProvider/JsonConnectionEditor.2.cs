/*
 * Edits a JSON connection view model through three radio-button pages: one for an external file or
 * URL, one for embedded data and one for an expression. Each page is built by its factory and kept
 * in step with the view model in both directions, with edits flowing into the view model and
 * Listen subscriptions pushing view-model changes back into the editors. Every subscription is
 * stored in _disposables, which must exist before InitializeComponents runs and is disposed with
 * the control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal partial class JsonConnectionEditor : ItemBasePage
	{
		public JsonConnectionEditor(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel)
			: base(serviceProvider, "")
		{
			// Created first because InitializeComponents and the page factories add subscriptions
			// to it.
			_disposables = new List<IDisposable>();
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			InitializeComponents();
		}

		private void InitializeComponents()
		{
			using var transaction = new SuspendLayoutTransaction(this, true);
			AutoScroll = true;
			Controls.Clear();
			_pages = new RadioButtonPages<JsonConnectionViewModel.SourceType>(ServiceProvider,
					new Dictionary<JsonConnectionViewModel.SourceType, RadioButtonPages<JsonConnectionViewModel.SourceType>.Option>
					{
						{ JsonConnectionViewModel.SourceType.External, new RadioButtonPages<JsonConnectionViewModel.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExternalType, CreateExternalPage) },
						{ JsonConnectionViewModel.SourceType.Embedded, new RadioButtonPages<JsonConnectionViewModel.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_EmbeddedType, CreateEmbededPage) },
						{ JsonConnectionViewModel.SourceType.Expression, new RadioButtonPages<JsonConnectionViewModel.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExpressionType, CreateExpressionPage)},
					})
			{
				Title = DataSourceSmartPanel.ConnectionEditor_ChooseTypeOfDataJson,
				Dock = DockStyle.Top,
				ActivePage = _viewModel.Type
			};
			_pages.ActivePageChagned += OnActivePageChanged;
			// Switching pages writes Type through OnActivePageChanged; this listener carries the
			// reverse direction and selects the page when Type changes elsewhere.
			_disposables.Add(_viewModel.Listen(x => x.Type, () => _pages.ActivePage = _viewModel.Type));
			Controls.Add(_pages);
		}

		private TypedValueEditor CreateExternalPage()
		{
			var externalEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, _viewModel, nameof(_viewModel.File));
			_disposables.Add(_viewModel.Listen(x => x.File, () => externalEditor.UpdateValue()));
			return externalEditor;
		}

		private EmbeddedEditor CreateEmbededPage()
		{
			var embeddedEditor = new EmbeddedEditor(ServiceProvider)
			{
				Dock = DockStyle.Top,
				OpenDialogTitle = CommonResources.JsonFileTypeEditor_OpenFileTitle,
				OpenDialogFilter = CommonResources.JsonFileTypeEditor_Filter,
				OpenDialogExtension = "json"
			};
			embeddedEditor.DataChanged += (sender, args) =>
			{
				_viewModel.Data = embeddedEditor.Data;
			};
			// Pushing Data back into the editor does not loop, because SetData returns on an equal
			// value and otherwise suppresses DataChanged.
			_disposables.Add(_viewModel.Listen(x => x.Data, () => embeddedEditor.Data = _viewModel.Data));
			// Fills the editor once with the current value, since the listener only reacts to
			// later changes.
			embeddedEditor.Data = _viewModel.Data;
			return embeddedEditor;
		}

		private TypedValueEditor CreateExpressionPage()
		{
			var expressionEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_TypeExpression, _viewModel, nameof(_viewModel.Expression));
			_disposables.Add(_viewModel.Listen(x => x.Expression, () => expressionEditor.Value = _viewModel.Expression));
			return expressionEditor;
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribing and disposing the listeners stops view-model changes from reaching
			// editors that are being torn down; the list is cleared so a second call does not
			// dispose them again.
			if (disposing)
			{
				_pages.ActivePageChagned -= OnActivePageChanged;
				_disposables.ForEach(b => b.Dispose());
				_disposables.Clear();
			}
			base.Dispose(disposing);
		}

		private void OnActivePageChanged(JsonConnectionViewModel.SourceType type)
		{
			_viewModel.Type = type;
		}
	}
}
