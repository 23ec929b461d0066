/*
 * Builds the final summary page of the data binding wizard as a scrollable vertical stack of
 * section pairs, each a bold header label followed by a body label. The sections cover the
 * finishing action, the data source and its data sets, interactive parameters, programmatic
 * parameters, default values and customizing the report. Each body text is put together from
 * resource format strings. After the text is final, link spans are found by searching it for the
 * link label text, and each span carries its URL as link data. Every clickable label routes to
 * LinkClicked, which opens that URL. Sections with nothing to report return an empty array and so
 * drop out of the stack.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class FinalPagePanel : BindingPanelBase
  {
    public FinalPagePanel(DataBindingWizardViewModel.Steps.PageContext page, BindingContext factory)
      : base(factory)
    {
      // The view model has to be stored before InitializeComponent runs, because every section
      // builder reads it.
      _viewModel = page.ViewModel;
      InitializeComponent();
    }

    /// <summary>
    /// Sections are stacked in the order they are added. The stack height is set to the sum of its
    /// children's heights, and AutoScroll lets the user scroll when the page is smaller than that.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.AutoScaleDimensions = new SizeF(96f, 96f);
      List<Control> controlsList = new List<Control>();

      controlsList.Add(Ui.Header(FinalPageResources.PageHeader));

      controlsList.AddRange(GetFinalSection());
      controlsList.AddRange(GetDataSourceSection());
      controlsList.AddRange(GetVisibleParametersSection());
      controlsList.AddRange(GetHiddenParametersSection());
      controlsList.AddRange(GetDefaultValuesSection());
      controlsList.AddRange(GetСustomizeSection());

      var panel = Ui.VStack(controlsList.ToArray());
      panel.AutoScroll = true;
      panel.Height = controlsList.ToArray().Sum(a => { return a.Height; });

      this.Controls.Add(panel);

      this.ResumeLayout(true);
    }

    /// <summary>
    /// A LinkLabel is used for every piece of text so that any section can add links. Clearing
    /// Links removes the default link that covers the whole text, so only spans added explicitly
    /// are clickable.
    /// </summary>
    private LinkLabel CreateLabel(string a, FontStyle fontStyle = FontStyle.Regular)
    {
      var label = new LinkLabel();
      label.Font = new Font(GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont.FontFamily, 9f, fontStyle);
      label.Text = a;
      label.TextAlign = ContentAlignment.TopLeft;
      label.Dock = DockStyle.Top;
      label.Margin = Padding.Empty;
      label.AutoSize = true;
      label.Links.Clear();
      return label;
    }

    private Control[] GetFinalSection()
    {
      var finalText = CreateLabel(FinalPageResources.FinalActionHeader, FontStyle.Bold);

      // The report type is shown by looking up a resource whose key is the enum value's name.
      string reportTypeString = FinalPageResources.ResourceManager.GetString(this._viewModel.Model.ReportType.ToString());
      LinkLabel finalActionText;

      // When a project type is set, the message names both the project type and the report type.
      // Otherwise only the report type is named.
      if (!string.IsNullOrEmpty(_viewModel.Model.ProjectType))
      {
        finalActionText = CreateLabel(
          (string.Format(
            FinalPageResources.FinalActionProjectText,
            _viewModel.Model.ProjectType,
            reportTypeString)).NewLine().NewLine(),
          FontStyle.Regular);
      }
      else
      {
        finalActionText = CreateLabel(
           (string.Format(
             FinalPageResources.FinalActionText,
             reportTypeString).NewLine().NewLine()),
           FontStyle.Regular);
      }

      return new Control[]
        { finalText, finalActionText };
    }

    private Control[] GetDataSourceSection()
    {
      var header = CreateLabel(FinalPageResources.DataSourceHeader, FontStyle.Bold);
      // The display name comes from a resource key built from the type name, for example
      // DataSourceType_SQLite for DataSources.SQLite.
      string dataSourceType = FinalPageResources.ResourceManager.GetString($"DataSourceType_{_viewModel.Model.DataSource.Type.ToString()}");
      string text = string.Empty;
      string objectDataSourceLabel = FinalPageResources.ObjectDataSourceTextLink0Label;
      // Object data sources get a sentence with an embedded link label instead of the plain type
      // name.
      if (_viewModel.Model.DataSource.Type != DataSources.Object)
      {
        text = $"{FinalPageResources.DataSourceText} {dataSourceType}".NewLine();
      }
      else
      {
        text = string.Format(FinalPageResources.ObjectDataSourceText, objectDataSourceLabel);
      }
      text += FinalPageResources.IncludeDataSets.NewLine();
      foreach (var dataSet in _viewModel.Model.DataSets)
      {
        // Only top-level data sets are listed; those with a parent are left out.
        if (dataSet.Parent == null)
          text += string.Format(FinalPageResources.ListItemMarker, dataSet.DataSetName).NewLine();
      }

      string NugetPackageLinkLabel = "";
      // The package note is added only when the designer runs hosted in Visual Studio and the data
      // source is one of these four types, whose resources hold a package link label and URL.
      if (_viewModel.Settings.VSHosted)
      {
        if (_viewModel.Model.DataSource.Type == DataSources.PostgreSQL ||
                  _viewModel.Model.DataSource.Type == DataSources.SQLite ||
                  _viewModel.Model.DataSource.Type == DataSources.MySQL ||
                  _viewModel.Model.DataSource.Type == DataSources.XLS)
        {
          NugetPackageLinkLabel = FinalPageResources.ResourceManager.GetString($"{_viewModel.Model.DataSource.Type.ToString()}NugetLinkLabel");
          text += string.Format(FinalPageResources.NugetPackageNote, dataSourceType, NugetPackageLinkLabel).NewLine();
        }
      }
      var body = CreateLabel(text.NewLine());

      // The link position is searched in the label's final text, so it stays correct whatever text
      // comes before the link label.
      if (_viewModel.Model.DataSource.Type == DataSources.Object)
      {
        int startIndex = body.Text.IndexOf(objectDataSourceLabel);
        int length = objectDataSourceLabel.Length;
        body.Links.Add(startIndex, length, FinalPageResources.ObjectDataSourceTextLink0Url);
        body.LinkClicked += LinkClicked;
      }

      if (!string.IsNullOrEmpty(NugetPackageLinkLabel))
      {
        // LastIndexOf is used because the package note is the last text appended, so the last
        // occurrence of the label belongs to that note.
        int startIndex = body.Text.LastIndexOf(NugetPackageLinkLabel);
        int length = NugetPackageLinkLabel.Length;
        var nugetPackageUrl = FinalPageResources.ResourceManager.GetString($"{_viewModel.Model.DataSource.Type.ToString()}NugetLink");
        // Some package URLs contain a {0} placeholder that is filled with "SOLDENIX". URLs without
        // it are used unchanged.
        if (nugetPackageUrl.Contains("{0}"))
        {
          nugetPackageUrl = string.Format(nugetPackageUrl, "SOLDENIX");
        }

        body.Links.Add(startIndex, length, nugetPackageUrl);
        body.LinkClicked += LinkClicked;
      }

      return new Control[] { header, body };
    }

    private Control[] GetVisibleParametersSection()
    {
      // A null parameter list and a list with no interactive parameters both leave the section
      // out.
      var interactiveParamList = _viewModel.Parameters.Items?.Where(a => a.InputSource == InputSource.Interactive).ToList();
      if (interactiveParamList == null || interactiveParamList.Count == 0)
        return Array.Empty<Control>();

      var header = CreateLabel(FinalPageResources.InteractiveParametersHeader, FontStyle.Bold);
      var interactiveParam = FinalPageResources.InteractiveParametersText.NewLine();
      foreach (var item in interactiveParamList)
      {
        interactiveParam += string.Format(FinalPageResources.ListItemMarker, item.Name).NewLine();
      }

      string link0Label = FinalPageResources.InteractiveParametersFooterLink0Label;
      string link1Label = FinalPageResources.InteractiveParametersFooterLink1Label;
      interactiveParam += string.Format(FinalPageResources.InteractiveParametersFooter, link0Label, link1Label)
        .NewLine()
        .NewLine();

      var body = CreateLabel(interactiveParam);

      // The footer holds two separately linked phrases, and each one is located in the finished
      // text.
      int pos1 = body.Text.IndexOf(link0Label);
      int len1 = link0Label.Length;
      body.Links.Add(pos1, len1, FinalPageResources.InteractiveParametersFooterLink0URL);

      int pos2 = body.Text.IndexOf(link1Label);
      int len2 = link1Label.Length;
      body.Links.Add(pos2, len2, FinalPageResources.InteractiveParametersFooterLink1URL);

      body.LinkClicked += LinkClicked;

      return new Control[] { header, body };
    }

    private Control[] GetHiddenParametersSection()
    {
      // Programmatic parameters get a list and a footer but no links, so no click handler is
      // attached.
      var noninteractiveParamList = _viewModel.Parameters.Items?.Where(a => a.InputSource == InputSource.Programmatic).ToList();
      if (noninteractiveParamList == null || noninteractiveParamList.Count == 0)
        return Array.Empty<Control>();

      string headerText = FinalPageResources.NonInteractiveParametersHeader;
      Label header = CreateLabel(headerText, FontStyle.Bold);
      string noninteractiveParam = FinalPageResources.NonInteractiveParametersText.NewLine();

      foreach (var item in noninteractiveParamList)
      {
        noninteractiveParam += string.Format(FinalPageResources.ListItemMarker, item.Name).NewLine();
      }
      noninteractiveParam += FinalPageResources.NonInteractiveParametersFooter
        .NewLine()
        .NewLine();

      var noninteractiveParamTexr = CreateLabel(noninteractiveParam);

      return new Control[] { header, noninteractiveParamTexr };
    }

    private Control[] GetDefaultValuesSection()
    {
      // When the parameter list is empty there are no defaults to describe, so the section is
      // skipped.
      if (!(_viewModel.Parameters.Items?.Any() ?? true))
        return Array.Empty<Control>();

      var header = CreateLabel(FinalPageResources.DefaultParameterValuesHeader, FontStyle.Bold);

      string linkLabel = FinalPageResources.DefaultParameterValuesLinkLabel;
      // The line breaks are added to the format string before formatting, so they come after the
      // text that has the link label inserted.
      var label = CreateLabel(string.Format(
        FinalPageResources
          .DefaultParameterValuesText
          .NewLine()
          .NewLine()
          , linkLabel),
        FontStyle.Regular);

      int startIndex = label.Text.IndexOf(linkLabel);
      int length = linkLabel.Length;
      label.Links.Add(startIndex, length, FinalPageResources.DefaultParameterValuesLinkURL);
      label.LinkClicked += LinkClicked;

      return new Control[] { header, label };
    }

    private Control[] GetСustomizeSection()
    {
      var header = CreateLabel(FinalPageResources.CustomizeReportHeader, FontStyle.Bold);

      string link0Label = FinalPageResources.CustomizeReportTextLink0Label;
      string text = string.Format(
        FinalPageResources.CustomizeReportText,
        link0Label);

      var body = CreateLabel(text, FontStyle.Regular);

      int startIndex0 = body.Text.IndexOf(link0Label);
      int length0 = link0Label.Length;
      body.Links.Add(startIndex0, length0, FinalPageResources.CustomizeReportTextLink0URL);

      body.LinkClicked += LinkClicked;

      return new Control[] { header, body };
    }

    /// <summary>
    /// The clicked link's data is its URL. UseShellExecute is needed so the URL opens in the
    /// default browser instead of being run as an executable path.
    /// </summary>
    private void LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      Process.Start(new ProcessStartInfo(e.Link.LinkData.ToString()) { UseShellExecute = true });
    }
  }
}
