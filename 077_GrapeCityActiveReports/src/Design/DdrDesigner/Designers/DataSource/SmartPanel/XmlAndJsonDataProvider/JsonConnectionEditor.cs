/*
 * Builds the panel where the user picks how JSON data is supplied: an external file or URL,
 * embedded text, or an expression. Each choice has its own editor, kept in two-way sync with one
 * shared JsonConnectionViewModel. Picking a radio option writes _viewModel.Type, and changes to
 * the view model are pushed back into the controls. Pages come from factory lambdas, so their
 * Listen subscriptions are added to _disposables only when RadioButtonPages invokes a factory. All
 * subscriptions are released together in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class JsonConnectionEditor : ItemBasePage
	{
		private readonly JsonConnectionViewModel _viewModel;
		private RadioButtonPages<JsonConnectionViewModel.SourceType> _pages;
		/// <summary>
		/// Holds every Listen subscription, including those added later by the page factories.
		/// Dispose disposes them all, then empties the list.
		/// </summary>
		private readonly List<IDisposable> _disposables = new List<IDisposable>();

		public JsonConnectionEditor(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel)
			: base(serviceProvider)
		{
			// A null view model is rejected up front because every page and listener reads from
			// it.
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			InitializeComponents();
		}

		private void InitializeComponents()
		{
			// Layout stays suspended while the panel is cleared and rebuilt, so it is laid out
			// once at the end.
			using (new SuspendLayoutTransaction(this))
			{
				AutoScroll = true;
				Controls.Clear();
				// Maps each source type to its localized label and to a factory that builds that
				// type's editor.
				_pages = new RadioButtonPages<JsonConnectionViewModel.SourceType>(ServiceProvider, new Dictionary<JsonConnectionViewModel.SourceType, RadioButtonPages<JsonConnectionViewModel.SourceType>.Option>
				{
					{ JsonConnectionViewModel.SourceType.External, new RadioButtonPages<JsonConnectionViewModel.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExternalType, ()=> CreateExternalPage()) },
					{ JsonConnectionViewModel.SourceType.Embedded, new RadioButtonPages<JsonConnectionViewModel.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_EmbeddedType, ()=> CreateEmbededPage()) },
					{ JsonConnectionViewModel.SourceType.Expression, new RadioButtonPages<JsonConnectionViewModel.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExpressionType, ()=> CreateExpressionPage()) },
				})
				{
					Title = DataSourceSmartPanel.ConnectionEditor_ChooseTypeOfDataJson,
					Dock = DockStyle.Top,
					ActivePage = _viewModel.Type
				};
				// The radio selection and _viewModel.Type follow each other: user picks update the
				// model, and model changes move the selection.
				_pages.ActivePageChagned += OnActivePageChanged;
				_disposables.Add(_viewModel.Listen(x => x.Type, () =>
				{
					_pages.ActivePage = _viewModel.Type;
				}));
				Controls.Add(_pages);
			}
		}

		private TypedValueEditor CreateExternalPage()
		{
			// Bound by property name to File; the listener below calls UpdateValue so the editor
			// re-reads File after outside changes.
			var externalEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, _viewModel, nameof(JsonConnectionViewModel.File));
			_disposables.Add(_viewModel.Listen(x => x.File, () =>
			{
				externalEditor.UpdateValue();
			}));
			return externalEditor;
		}

		private EmbeddedEditor CreateEmbededPage()
		{
			EmbeddedEditor textEditController = new EmbeddedEditor(ServiceProvider)
			{
				Dock = DockStyle.Top
			};
			textEditController.OpenDialogTitle = CommonResources.JsonFileTypeEditor_OpenFileTitle;
			textEditController.OpenDialogFilter = CommonResources.JsonFileTypeEditor_Filter;
			textEditController.OpenDialogExtension = "json";
			// Pushes edited text into Data. The Listen below pushes model changes back into the
			// editor.
			textEditController.DataChanged += (_, __) =>
			{
				_viewModel.Data = textEditController.Data;
			};
			_disposables.Add(_viewModel.Listen(x => x.Data, () =>
			{
				textEditController.Data = _viewModel.Data;
			}));
			// Seeds the editor with the current Data so it does not start empty until the next
			// change notification.
			textEditController.Data = _viewModel.Data;
			return textEditController;
		}

		private TypedValueEditor CreateExpressionPage()
		{
			// Bound by name to Expression; unlike the external page, the listener assigns the
			// value directly instead of calling UpdateValue.
			var expressionEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_TypeExpression, _viewModel, nameof(JsonConnectionViewModel.Expression));
			_disposables.Add(_viewModel.Listen(x => x.Expression, () =>
			{
				expressionEditor.Value = _viewModel.Expression;
			}));
			return expressionEditor;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaching the handler and disposing the listeners stops the view model and the
				// pages from calling into this disposed panel. Clearing the list keeps a second
				// Dispose from disposing them again.
				_pages.ActivePageChagned -= OnActivePageChanged;
				_disposables.ForEach(x => x.Dispose());
				_disposables.Clear();
			}
			base.Dispose(disposing);
		}

		private void OnActivePageChanged(JsonConnectionViewModel.SourceType sourceType)
		{
			_viewModel.Type = sourceType;
		}
	}
}
