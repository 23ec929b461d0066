/*
 * Builds a scrollable editor for an XML data connection around a radio-button page set with three
 * source options (external file or URL, embedded data, expression), each with its own page
 * factory. Control and data flow both ways: picking a radio button writes the source type into the
 * view model, and listeners on the view model push its changes back into the active page and the
 * field editors. Every listener subscription goes into one shared list, which Dispose releases
 * together with the page-change handler.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal partial class XmlConnectionEditor : ItemBasePage
	{
		public XmlConnectionEditor(IServiceProvider serviceProvider, XmlConnectionViewModel viewModel) : base(serviceProvider, "")
		{
			// The list must exist before InitializeComponents runs, because it and the page
			// factories add subscriptions to it.
			_disposables = new List<IDisposable>();
			// A null view model throws here, before InitializeComponents reads its Type for the
			// initial page.
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			InitializeComponents();
		}

		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				AutoScroll = true;
				// Clearing first leaves the radio page set as this page's only child control.
				Controls.Clear();

				_pages = new RadioButtonPages<XmlConnectionViewModel.SourceType>(
					ServiceProvider,
					new Dictionary<XmlConnectionViewModel.SourceType, RadioButtonPages<XmlConnectionViewModel.SourceType>.Option>
					{
						[XmlConnectionViewModel.SourceType.External] = new RadioButtonPages<XmlConnectionViewModel.SourceType>.Option(
							DataSourceSmartPanel.ConnectionEditor_ExternalType, CreateExternalPage),
						[XmlConnectionViewModel.SourceType.Embedded] = new RadioButtonPages<XmlConnectionViewModel.SourceType>.Option(
							DataSourceSmartPanel.ConnectionEditor_EmbeddedType, CreateEmbededPage),
						[XmlConnectionViewModel.SourceType.Expression] = new RadioButtonPages<XmlConnectionViewModel.SourceType>.Option(
							DataSourceSmartPanel.ConnectionEditor_ExpressionType, CreateExpressionPage),
					})
				{ Title = DataSourceSmartPanel.ConnectionEditor_ChooseTypeOfDataXML, Dock = DockStyle.Top, ActivePage = _viewModel.Type};
				// Selection-to-model direction; the next line covers model-to-selection, so a Type
				// change made elsewhere also switches the visible page.
				_pages.ActivePageChagned += OnActivePageChanged;
				_disposables.Add(_viewModel.Listen(x => x.Type, () => { _pages.ActivePage = _viewModel.Type; }));
				Controls.Add(_pages);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detached before the listeners are disposed, so a page change during teardown no
				// longer writes into the view model.
				_pages.ActivePageChagned -= OnActivePageChanged;
				_disposables.ForEach(disposable => disposable.Dispose());
				_disposables.Clear();
			}

			base.Dispose(disposing);
		}

		private Win.Internal.StackPanel CreateExternalPage()
		{
			// The editor is bound to the view model by the property name "File"; the listener
			// below refreshes it when File changes from outside this editor.
			var externalEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, _viewModel, "File");
			_disposables.Add(_viewModel.Listen(x => x.File, () => { externalEditor.UpdateValue(); }));

			var externalPageTransformEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectXsltFileOrUrl, _viewModel, "TransformationFile");
			_disposables.Add(_viewModel.Listen(x => x.TransformationFile, () => { externalPageTransformEditor.UpdateValue(); }));

			return Stack(externalEditor, externalPageTransformEditor);
		}

		private Win.Internal.StackPanel CreateEmbededPage()
		{
			var embeddedEditor = new EmbeddedEditor(ServiceProvider) { Dock = DockStyle.Top };
			embeddedEditor.OpenDialogTitle = CommonResources.XmlFileTypeEditor_OpenFileTitle;
			embeddedEditor.OpenDialogFilter = CommonResources.XmlFileTypeEditor_Filter;
			embeddedEditor.OpenDialogExtension = "xml";
			// Each edit in the embedded editor is copied into the view model's Data, while the
			// listener below copies Data changes back into the editor.
			embeddedEditor.DataChanged += (a, b) => _viewModel.Data = embeddedEditor.Data;
			_disposables.Add(_viewModel.Listen(x => x.Data, () => { embeddedEditor.Data = _viewModel.Data; }));
			// Existing data is loaded into the editor only when Embedded is the current source
			// type.
			if (_viewModel.Type == XmlConnectionViewModel.SourceType.Embedded)
				embeddedEditor.Data = _viewModel.Data;

			// This transformation editor, unlike the one on the external page, gets no listener.
			var transform = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectXsltFileOrUrl, _viewModel, "TransformationFile");

			return Stack(embeddedEditor, transform);
		}

		private TypedValueEditor CreateExpressionPage()
		{
			var expressionEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_TypeExpression, _viewModel, "Expression");
			// The expression listener assigns Value directly instead of calling UpdateValue.
			_disposables.Add(_viewModel.Listen(x => x.Expression, () => { expressionEditor.Value = _viewModel.Expression; }));

			return expressionEditor;
		}

		private void OnActivePageChanged(XmlConnectionViewModel.SourceType activePage) =>
		_viewModel.Type = activePage;
	}
}
