/*
 * Builds a scrolling WinForms page where the user picks where JSON data comes from (an external
 * file or URL, embedded content, or an expression), and keeps the editor for that choice in
 * two-way sync with a JsonConnectionViewModel. A RadioButtonPages control holds one factory per
 * source type. Switching pages writes the view model's Type, and a change to Type switches the
 * active page. Each Listen subscription, including those made inside the page factories, is
 * collected in _disposables and released on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using static GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSource;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
  internal class JsonConnectionEditor : ItemBasePage
  {
    private readonly JsonConnectionViewModel _viewModel;
    /// <summary>
    /// Holds the view-model subscriptions so Dispose can end them; the page factories also add
    /// entries to it.
    /// </summary>
    private readonly List<IDisposable> _disposables = new List<IDisposable>();
    private RadioButtonPages<JsonConnectionViewModel.SourceType> _pages;

    public JsonConnectionEditor(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel)
      : base(serviceProvider, "")
    {
      // Checked before InitializeComponents, which reads _viewModel.Type to choose the starting
      // page.
      _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
      InitializeComponents();
    }

    private void InitializeComponents()
    {
      using (new SuspendLayoutTransaction(this, true))
      {
        AutoScroll = true;
        // Removes any existing controls so the pages control is the only child.
        Controls.Clear();
        _pages = new RadioButtonPages<JsonConnectionViewModel.SourceType>(ServiceProvider, new Dictionary<JsonConnectionViewModel.SourceType, RadioButtonPages<JsonConnectionViewModel.SourceType>.Option>
        {
          { JsonConnectionViewModel.SourceType.External, new RadioButtonPages<JsonConnectionViewModel.SourceType>.Option(ConnectionEditor_ExternalType, () => CreateExternalPage()) },
          { JsonConnectionViewModel.SourceType.Embedded, new RadioButtonPages<JsonConnectionViewModel.SourceType>.Option(ConnectionEditor_EmbeddedType, () => CreateEmbededPage()) },
          { JsonConnectionViewModel.SourceType.Expression, new RadioButtonPages<JsonConnectionViewModel.SourceType>.Option(ConnectionEditor_ExpressionType, () => CreateExpressionPage()) },
        })
        {
          Title = ConnectionEditor_ChooseTypeOfDataJson,
          Dock = DockStyle.Fill,
          ActivePage = _viewModel.Type
        };
        // The subscriptions below link both directions: a page switch sets Type, and a Type change
        // sets ActivePage.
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
      // Bound to the File property by name; the Listen below refreshes the editor when File
      // changes elsewhere.
      var externalEditor = CreateEditor(ConnectionEditor_SelectFileOrUrl, _viewModel, nameof(JsonConnectionViewModel.File));
      _disposables.Add(_viewModel.Listen(x => x.File, () =>
      {
        externalEditor.UpdateValue();
      }));
      return externalEditor;
    }

    private EmbeddedEditor CreateEmbededPage()
    {
      var embeddedEditor = new EmbeddedEditor(ServiceProvider) { Dock = DockStyle.Fill };
      embeddedEditor.OpenDialogTitle = CommonResources.JsonFileTypeEditor_OpenFileTitle;
      embeddedEditor.OpenDialogFilter = CommonResources.JsonFileTypeEditor_Filter;
      embeddedEditor.OpenDialogExtension = "json";
      // Embedded content syncs both ways: user edits are copied to the view model, and view-model
      // changes are copied back.
      embeddedEditor.DataChanged += (sender, e) => _viewModel.Data = embeddedEditor.Data;
      _disposables.Add(_viewModel.Listen(x => x.Data, () => embeddedEditor.Data = _viewModel.Data));
      // Seeds the editor with the current data after the subscription is in place.
      embeddedEditor.Data = _viewModel.Data;
      return embeddedEditor;
    }

    private TypedValueEditor CreateExpressionPage()
    {
      var expressionEditor = CreateEditor(ConnectionEditor_TypeExpression, _viewModel, nameof(JsonConnectionViewModel.Expression));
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
        // Unhooks the page event first, so no page switch can write to the view model during
        // teardown.
        _pages.ActivePageChagned -= OnActivePageChanged;
        _disposables.ForEach(d => d.Dispose());
        // Clearing the list means a second Dispose call does not dispose the same subscriptions
        // again.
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
