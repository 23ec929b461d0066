/*
 * Control that lets the user choose how XML data is supplied (external file, embedded data or
 * expression) and edit it, kept in step with an XmlConnectionViewModel. A RadioButtonPages control
 * maps each SourceType to a factory that builds the page for that option. The active page and the
 * view model's Type follow each other in both directions. Page editors are made through
 * CreateEditor with the view model and a property name, and Listen subscriptions push later view
 * model changes back into them. All subscriptions collect in _disposables and are released in
 * Dispose, along with the page change handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Properties;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility.Rdl.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using Resources_SmartPanels_DataSource = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSource;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    internal class XmlConnectionEditor : ItemBasePage
    {
        private readonly XmlConnectionViewModel _viewModel;
        private RadioButtonPages<XmlConnectionViewModel.SourceType> _pages;
        /// <summary>
        /// Holds the Listen subscriptions made during setup and by each page factory call; every
        /// call adds more entries.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        public XmlConnectionEditor(IServiceProvider serviceProvider, XmlConnectionViewModel viewModel)
            : base(serviceProvider, "")
        {
            // A null view model is rejected at once, because every page and subscription reads it.
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                AutoScroll = true;
                // Controls are cleared first so this control holds only the radio pages.
                Controls.Clear();
                _pages = new RadioButtonPages<XmlConnectionViewModel.SourceType>(
                    ServiceProvider,
                    new Dictionary<XmlConnectionViewModel.SourceType, RadioButtonPages<XmlConnectionViewModel.SourceType>.Option>()
                    {
                        { XmlConnectionViewModel.SourceType.External, new RadioButtonPages<XmlConnectionViewModel.SourceType>.Option(Resources_SmartPanels_DataSource.ConnectionEditor_ExternalType, CreateExternalPage) },
                        { XmlConnectionViewModel.SourceType.Embedded, new RadioButtonPages<XmlConnectionViewModel.SourceType>.Option(Resources_SmartPanels_DataSource.ConnectionEditor_EmbeddedType, CreateEmbededPage) },
                        { XmlConnectionViewModel.SourceType.Expression, new RadioButtonPages<XmlConnectionViewModel.SourceType>.Option(Resources_SmartPanels_DataSource.ConnectionEditor_ExpressionType, CreateExpressionPage) },
                    })
                {
                    Title = Resources_SmartPanels_DataSource.ConnectionEditor_ChooseTypeOfDataXML,
                    Dock = DockStyle.Top,
                    ActivePage = _viewModel.Type,
                };
                // When the user switches page, OnActivePageChanged copies the choice into the view
                // model's Type.
                _pages.ActivePageChagned += OnActivePageChanged;
                // This is the reverse direction: a Type change in the view model selects the
                // matching page.
                _disposables.Add(_viewModel.Listen(x => x.Type, () => _pages.ActivePage = _viewModel.Type));
                Controls.Add(_pages);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing and disposing the listeners stops view model changes from reaching
                // editors that are being disposed.
                _pages.ActivePageChagned -= OnActivePageChanged;
                _disposables.ForEach(x => x.Dispose());
                _disposables.Clear();
            }
            base.Dispose(disposing);
        }
        private VerticalStackPanel CreateExternalPage()
        {
            var externalEditor = CreateEditor(Resources_SmartPanels_DataSource.ConnectionEditor_SelectFileOrUrl, _viewModel, "File");
            // Refreshes the file editor whenever File changes in the view model.
            _disposables.Add(_viewModel.Listen(x => x.File, () => externalEditor.UpdateValue()));

            var externalPageTransformEditor = CreateEditor(Resources_SmartPanels_DataSource.ConnectionEditor_SelectXsltFileOrUrl, _viewModel, "TransformationFile");
            _disposables.Add(_viewModel.Listen(x => x.TransformationFile, () => externalPageTransformEditor.UpdateValue()));
            return this.Stack(externalEditor, externalPageTransformEditor);
        }

        private VerticalStackPanel CreateEmbededPage()
        {
            EmbeddedEditor embeddedEditor = new(ServiceProvider) { Dock = DockStyle.Top };
            embeddedEditor.OpenDialogTitle = CommonResources.XmlFileTypeEditor_OpenFileTitle;
            embeddedEditor.OpenDialogFilter = CommonResources.XmlFileTypeEditor_Filter;
            embeddedEditor.OpenDialogExtension = "xml";
            // Edits flow from editor to model through DataChanged, and from model to editor
            // through the listener registered next.
            embeddedEditor.DataChanged += (sender, e) => _viewModel.Data = embeddedEditor.Data;
            _disposables.Add(_viewModel.Listen(x => x.Data, () => embeddedEditor.Data = _viewModel.Data));
            // Data is copied in at creation only when Embedded is the current type.
            if (_viewModel.Type == XmlConnectionViewModel.SourceType.Embedded)
            {
                embeddedEditor.Data = _viewModel.Data; // on page opening when data are necessary
            }
            var transformEmebedsdEditor = CreateEditor(Resources_SmartPanels_DataSource.ConnectionEditor_SelectXsltFileOrUrl, _viewModel, "TransformationFile");
            return this.Stack(embeddedEditor, transformEmebedsdEditor);
        }


        private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor CreateExpressionPage()
        {
            var expressionEditor = CreateEditor(
                Resources_SmartPanels_DataSource.ConnectionEditor_TypeExpression,
                _viewModel,
                "Expression");
            // Expression changes in the view model are written into the editor's Value.
            _disposables.Add(_viewModel.Listen(x => x.Expression, () => expressionEditor.Value = _viewModel.Expression));
            return expressionEditor;
        }

        private void OnActivePageChanged(XmlConnectionViewModel.SourceType type)
        {
            // This is the only handler that turns a page switch into a view model change.
            _viewModel.Type = type;
        }
    }
}
