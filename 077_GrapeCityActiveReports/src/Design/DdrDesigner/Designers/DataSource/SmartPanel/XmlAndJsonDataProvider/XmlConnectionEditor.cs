/*
 * Lets the user configure an XML data source as an external file, embedded data or an expression.
 * A radio-button page control has one page factory per source type, and its active page is tied in
 * both directions to the view model's `Type`. Each page binds its editors to view model properties
 * and registers `Listen` subscriptions in `_disposables`, so view model changes reach the
 * controls. `Dispose` releases these subscriptions and unhooks the page event.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    using StackLayoutPanel = GrapeCity.ActiveReports.Design.Win.Internal.VerticalStackPanel;
    class XmlConnectionEditor : ItemBasePage
    {
        private readonly XmlConnectionViewModel _viewModel;
        /// <summary>
        /// Holds every view model subscription made here and in the page factories, so they can all
        /// be released together in `Dispose`.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private RadioButtonPages<XmlConnectionViewModel.SourceType> _pages;
        public XmlConnectionEditor(IServiceProvider serviceProvider, XmlConnectionViewModel viewModel) : base(serviceProvider, "")
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            // Layout stays suspended while the content is rebuilt, and previous controls are
            // cleared first.
            using (new SuspendLayoutTransaction(this, true))
            {
                AutoScroll = true;
                Controls.Clear();

                // Each source type maps to a caption and a factory delegate that builds that
                // type's page.
                _pages = new RadioButtonPages<XmlConnectionViewModel.SourceType>(ServiceProvider, new Dictionary<XmlConnectionViewModel.SourceType, RadioButtonPages<XmlConnectionViewModel.SourceType>.Option>
                {
                    {
                        XmlConnectionViewModel.SourceType.External,
                        new RadioButtonPages<XmlConnectionViewModel.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExternalType,
                            () => CreateExternalPage())
                    },
                    {
                        XmlConnectionViewModel.SourceType.Embedded,
                        new RadioButtonPages<XmlConnectionViewModel.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_EmbeddedType,
                            () => CreateEmbededPage())
                    },
                    {
                        XmlConnectionViewModel.SourceType.Expression,
                        new RadioButtonPages<XmlConnectionViewModel.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExpressionType,
                            () =>CreateExpressionPage())
                        
                    }
                    ,
                })
                {
                    Title = DataSourceSmartPanel.ConnectionEditor_ChooseTypeOfDataXML,
                    Dock = DockStyle.Top,
                    ActivePage = _viewModel.Type,
                };
                // Page selection writes back to the view model, and the `Type` listener moves the
                // selection when the view model changes, which keeps the two in step.
                _pages.ActivePageChagned += OnActivePageChanged;
                _disposables.Add(_viewModel.Listen(x => x.Type, () => { _pages.ActivePage = _viewModel.Type; }));
                Controls.Add(_pages);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooking first stops page changes from reaching the view model while teardown
                // runs.
                _pages.ActivePageChagned -= OnActivePageChanged;
                _disposables.ForEach(b => b.Dispose());
                _disposables.Clear();
            }

            base.Dispose(disposing);
        }

        private StackLayoutPanel CreateExternalPage()
        {
            var externalEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileOrUrl, _viewModel, nameof(XmlConnectionViewModel.File));
            // The file editor re-reads its bound value whenever the view model's `File` changes.
            _disposables.Add(_viewModel.Listen(x => x.File, () => { externalEditor.UpdateValue(); }));
            var externalPageTransformEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectXsltFileOrUrl, _viewModel, nameof(XmlConnectionViewModel.TransformationFile));
            _disposables.Add(_viewModel.Listen(x => x.TransformationFile, () => { externalPageTransformEditor.UpdateValue(); }));
            return Stack(new Control[] { externalEditor, externalPageTransformEditor });
        }
        private StackLayoutPanel CreateEmbededPage()
        {
            var embededEditor = new ActiveReports.Design.Win.Internal.EmbeddedEditor(ServiceProvider)
            {
                Dock = DockStyle.Top,
            };
            embededEditor.OpenDialogTitle = CommonResources.XmlFileTypeEditor_OpenFileTitle;
            embededEditor.OpenDialogFilter = CommonResources.XmlFileTypeEditor_Filter;
            embededEditor.OpenDialogExtension = "xml";
            // Edits in the embedded editor are copied into the view model's `Data`, and the `Data`
            // listener copies view model changes back into the editor.
            embededEditor.DataChanged += (_, __) =>
            {
                _viewModel.Data = embededEditor.Data;
            };
            _disposables.Add(_viewModel.Listen(x => x.Data, () =>
            {
                embededEditor.Data = _viewModel.Data;
            }));
            // Initial data is loaded only when the current type is Embedded. Otherwise the editor
            // stays empty until `Data` changes.
            if (_viewModel.Type == XmlConnectionViewModel.SourceType.Embedded)
            {
                embededEditor.Data = _viewModel.Data;
            }

            // This transform editor has no `TransformationFile` listener, unlike the one on the
            // external page.
            var embededTransformEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectXsltFileOrUrl, _viewModel, nameof(XmlConnectionViewModel.TransformationFile));
            return Stack(new Control[] { embededEditor, embededTransformEditor });
        }
        private TypedValueEditor CreateExpressionPage()
        {
            var expressionEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_TypeExpression, _viewModel, nameof(XmlConnectionViewModel.Expression));
            // Here the listener assigns `Expression` directly instead of calling `UpdateValue`.
            _disposables.Add(_viewModel.Listen(x => x.Expression, () => { expressionEditor.Value = _viewModel.Expression; }));
            return expressionEditor;
        }
        /// <summary>
        /// Called when the user switches pages, and it stores the chosen source type on the view
        /// model.
        /// </summary>
        private void OnActivePageChanged(XmlConnectionViewModel.SourceType type)
        {
            _viewModel.Type = type;
        }
    }
}
