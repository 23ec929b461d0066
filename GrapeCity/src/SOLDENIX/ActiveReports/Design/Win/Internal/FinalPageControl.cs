/*
 * Builds the last page of a data source wizard as a scrolling vertical stack of bold headers and
 * text labels that sum up what the wizard will create. The text comes from the wizard model and
 * settings: report type, project type, data source type, top-level data sets and parameters. It is
 * filled from the resource strings. Each section method returns its controls in display order, or
 * an empty array when the section does not apply. Where a label has clickable ranges, they are
 * found by searching its finished text for a resource substring, and every click opens the URL
 * stored on that range.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Wizard page shown when there is no further step; all content is built once in the
    /// constructor and is not refreshed if the model changes later.
    /// </summary>
    internal class FinalPageControl : BindingPanelBase
    {
        /// <summary>
        /// Source of the model, settings and parameter list; it must be set before
        /// InitializeComponent runs, because every section reads it.
        /// </summary>
        private readonly DataSourceWizard _viewModel;

        // Creates a new instance of the class.
        public FinalPageControl(DataSourceWizard.WizardStepFactory.NoNextStep proxy, ControlFactory parentView) : base(parentView)
        {
            _viewModel = proxy.ViewModel;
            // Runs after _viewModel is assigned, since the section builders read it immediately.
            InitializeComponent();
        }

        // Handles stuff that the VS designer handles.
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new SizeF(96f, 96f);

            var allControls = new List<Control>();
            allControls.Add(ControlFactory.Header(FinalPageResources.PageHeader));
            allControls.AddRange(GetFinalSection());
            allControls.AddRange(GetDataSourceSection());
            allControls.AddRange(GetVisibleParametersSection());
            allControls.AddRange(GetHiddenParametersSection());
            allControls.AddRange(GetDefaultValuesSection());
            allControls.AddRange(GetСustomizeSection());

            var thePanel = ControlFactory.VStack(allControls.ToArray());
            thePanel.AutoScroll = true;
            thePanel.Height = allControls.ToArray().Sum(a => a.Height);
            this.Controls.Add(thePanel);

            this.ResumeLayout(true);
        }

        // Helper method to simplify creating the LinkLabel's, just to minimize 
        // the repeating lines of code. There is no command links in VS2017. 
        // We ceate ordinary LinkLabel instead.
        private LinkLabel CreateLabel(string text, FontStyle fontStyle = FontStyle.Regular)
        {
            var theLabel = new LinkLabel
            {
                Font = new Font(DefaultFontFactory.ApplicationDefaultFont.FontFamily, 9f, fontStyle),
                Text = text,
                TextAlign = ContentAlignment.TopLeft,
                Dock = DockStyle.Top,
                Margin = Padding.Empty,
                AutoSize = true
            };
            // A LinkLabel starts with a link over its whole text; clearing it means only the
            // ranges callers add are clickable, and a label with none added reads as plain text.
            theLabel.Links.Clear();
            return theLabel;
        }

        private Control[] GetFinalSection()
        {
            string lblHeaderText = FinalPageResources.FinalActionHeader;
            // The resource key is the enum name of the report type, so each report type needs a
            // matching resource entry.
            string reportType = FinalPageResources.ResourceManager.GetString(_viewModel.Model.ReportType.ToString());

            LinkLabel lblMain;
            // The project-specific sentence is used only when a project type name is present; an
            // empty or null name falls back to the sentence that names only the report type.
            if (!string.IsNullOrEmpty(_viewModel.Model.ProjectType))
            {
                lblMain = CreateLabel(string.Format(FinalPageResources.FinalActionProjectText, _viewModel.Model.ProjectType, reportType)
                    .NewLine().NewLine(), FontStyle.Regular);
            }
            else
            {
                lblMain = CreateLabel(string.Format(FinalPageResources.FinalActionText, reportType)
                    .NewLine().NewLine(), FontStyle.Regular);
            }

            return new Control[]
            {
                CreateLabel(lblHeaderText, FontStyle.Bold),
                lblMain,
            };
        }

        private Control[] GetDataSourceSection()
        {
            var lblHeader = CreateLabel(FinalPageResources.DataSourceHeader, FontStyle.Bold);

            // The key is built from the enum name, e.g. "DataSourceType_" followed by the data
            // source type name.
            string srcName = FinalPageResources.ResourceManager.GetString("DataSourceType_" + _viewModel.Model.DataSource.Type.ToString());
            string sTextWithLabel = string.Empty;
            string sObjectDataSourceTextLink0Label = FinalPageResources.ObjectDataSourceTextLink0Label;
            // Object sources get a sentence with an embedded link label instead of the plain
            // "source is X" line; the link range is attached further down.
            if (_viewModel.Model.DataSource.Type != DataSources.Object)
            {
                sTextWithLabel = (FinalPageResources.DataSourceText + " " + srcName).NewLine();
            }
            else
            {
                sTextWithLabel = string.Format(FinalPageResources.ObjectDataSourceText, sObjectDataSourceTextLink0Label);
            }
            sTextWithLabel += FinalPageResources.IncludeDataSets.NewLine();
            foreach (var ds in _viewModel.Model.DataSets)
            {
                // Only top-level data sets are listed; data sets with a parent are skipped.
                if (ds.Parent == null)
                {
                    sTextWithLabel += string.Format(FinalPageResources.ListItemMarker, ds.DataSetName).NewLine();
                }
            }
            string sNugetLabel = "";
            // The package note is added only when hosted in Visual Studio and only for these four
            // source types, all of which have an "…NugetLinkLabel" and "…NugetLink" resource pair.
            if (_viewModel.Settings.VSHosted)
            {
                if (_viewModel.Model.DataSource.Type == DataSources.PostgreSQL
                    || _viewModel.Model.DataSource.Type == DataSources.SQLite
                    || _viewModel.Model.DataSource.Type == DataSources.MySQL
                    || _viewModel.Model.DataSource.Type == DataSources.XLS)
                {
                    sNugetLabel = FinalPageResources.ResourceManager.GetString(_viewModel.Model.DataSource.Type.ToString() + "NugetLinkLabel");
                    sTextWithLabel += string.Format(FinalPageResources.NugetPackageNote, srcName, sNugetLabel).NewLine();
                }
            }
            // The extra line break leaves a blank line before the next section's header.
            var theLabel = CreateLabel(sTextWithLabel.NewLine(), FontStyle.Regular);

            if (_viewModel.Model.DataSource.Type == DataSources.Object)
            {
                // IndexOf finds the first occurrence, which is the label placed into the sentence
                // near the top of the text.
                int iStart = theLabel.Text.IndexOf(sObjectDataSourceTextLink0Label);
                int iLength = sObjectDataSourceTextLink0Label.Length;
                theLabel.Links.Add(iStart, iLength, FinalPageResources.ObjectDataSourceTextLink0Url);
                // The object-link and package-link branches cover different source types, so at
                // most one handler is attached here.
                theLabel.LinkClicked += LinkClicked;
            }
            if (!string.IsNullOrEmpty(sNugetLabel))
            {
                // LastIndexOf is used because the package note is the last text appended; the same
                // words appearing earlier, for example in the source name or a data set name, must
                // not be linked.
                int iStart = theLabel.Text.LastIndexOf(sNugetLabel);
                int iLength = sNugetLabel.Length;
                string sNugetLinkURL = FinalPageResources.ResourceManager.GetString(_viewModel.Model.DataSource.Type.ToString() + "NugetLink");
                // A URL template with a placeholder gets the fixed product segment; other URLs are
                // used as stored.
                if (sNugetLinkURL.Contains("{0}"))
                {
                    sNugetLinkURL = string.Format(sNugetLinkURL, "SOLDENIX");
                }
                theLabel.Links.Add(iStart, iLength, sNugetLinkURL);
                theLabel.LinkClicked += LinkClicked;
            }
            return new Control[]
            {
                lblHeader,
                theLabel,
            };
        }

        private Control[] GetVisibleParametersSection()
        {
            // Only parameters whose input source is Interactive are listed; a null or empty
            // parameter list hides the whole section.
            var interactiveParameters = _viewModel.Parameters.Items?
                .Where(a => a.InputSource == InputSource.Interactive).ToList();
            if (interactiveParameters == null || interactiveParameters.Count == 0)
                return System.Array.Empty<Control>();

            //Header 
            var lblHeader = CreateLabel(FinalPageResources.InteractiveParametersHeader, FontStyle.Bold);
            // Body content linked label
            string sInteractiveLabel = FinalPageResources.InteractiveParametersText.NewLine();
            foreach (var parameter in interactiveParameters)
            {
                sInteractiveLabel += string.Format(FinalPageResources.ListItemMarker, parameter.Name).NewLine();
            }
            string InteractiveParametersFooterLink0Label = FinalPageResources.InteractiveParametersFooterLink0Label;
            string InteractiveParametersFooterLink1Label = FinalPageResources.InteractiveParametersFooterLink1Label;
            // The footer carries two link labels; their ranges are located below in the finished
            // text.
            sInteractiveLabel += (string.Format(FinalPageResources.InteractiveParametersFooter, InteractiveParametersFooterLink0Label, InteractiveParametersFooterLink1Label) + "").NewLine().NewLine();
            var interactiveLabel = CreateLabel(sInteractiveLabel, FontStyle.Regular);

            // Both searches take the first match, so a parameter name listed above that contains a
            // footer link label would receive the link instead of the footer.
            int start0 = interactiveLabel.Text.IndexOf(InteractiveParametersFooterLink0Label);
            int length0 = InteractiveParametersFooterLink0Label.Length;
            interactiveLabel.Links.Add(start0, length0, FinalPageResources.InteractiveParametersFooterLink0URL);

            int start1 = interactiveLabel.Text.IndexOf(InteractiveParametersFooterLink1Label);
            int length1 = InteractiveParametersFooterLink1Label.Length;
            interactiveLabel.Links.Add(start1, length1, FinalPageResources.InteractiveParametersFooterLink1URL);

            interactiveLabel.LinkClicked += LinkClicked;

            return new Control[]
            {
                lblHeader,
                interactiveLabel
            };
        }

        /// <summary>
        /// Lists only parameters supplied in code (Programmatic); it has no links and needs no
        /// click handler.
        /// </summary>
        private Control[] GetHiddenParametersSection()
        {
            var nonInteractiveParameters = _viewModel.Parameters.Items?
                .Where(a => a.InputSource == InputSource.Programmatic).ToList();
            if (nonInteractiveParameters == null || nonInteractiveParameters.Count == 0)
                return System.Array.Empty<Control>();

            // Header 
            string nonInteractiveHeaderText = FinalPageResources.NonInteractiveParametersHeader;
            var nonInteractiveHeaderLabel = CreateLabel(nonInteractiveHeaderText, FontStyle.Bold);

            // Body content linked label
            string sNonInteractiveLabel = FinalPageResources.NonInteractiveParametersText.NewLine();
            foreach (var parameter in nonInteractiveParameters)
            {
                sNonInteractiveLabel += string.Format(FinalPageResources.ListItemMarker, parameter.Name).NewLine();
            }
            sNonInteractiveLabel += (FinalPageResources.NonInteractiveParametersFooter).NewLine().NewLine();
            var nonInteractiveLabel = CreateLabel(sNonInteractiveLabel, FontStyle.Regular);

            return new Control[]
            {
                nonInteractiveHeaderLabel,
                nonInteractiveLabel
            };
        }

        private Control[] GetDefaultValuesSection()
        {
            // An empty parameter list hides the section; with one or more parameters of any input
            // source it is shown.
            if (!_viewModel.Parameters.Items?.Any() == true)
                return System.Array.Empty<Control>();

            // Header 
            var defaultValuesHeader = CreateLabel(FinalPageResources.DefaultParameterValuesHeader, FontStyle.Bold);

            // content 
            string sDefaultValues = FinalPageResources.DefaultParameterValuesLinkLabel;
            // The line breaks are appended to the format string before the link label is inserted,
            // so the label lands wherever the resource text places "{0}".
            var defaultValuesLink = CreateLabel(string.Format(FinalPageResources.DefaultParameterValuesText.NewLine().NewLine(), sDefaultValues), FontStyle.Regular);

            int start = defaultValuesLink.Text.IndexOf(sDefaultValues);
            int length = sDefaultValues.Length;
            defaultValuesLink.Links.Add(start, length, FinalPageResources.DefaultParameterValuesLinkURL);

            defaultValuesLink.LinkClicked += LinkClicked;

            return new Control[]
            {
                defaultValuesHeader,
                defaultValuesLink
            };
        }

        /// <summary>
        /// Always shown, whatever the model holds; it is the last section in the stack.
        /// </summary>
        private Control[] GetСustomizeSection()
        {
            string linkHeaderText = FinalPageResources.CustomizeReportHeader;
            var linkHeader = CreateLabel(linkHeaderText, FontStyle.Bold);

            // Body content linked label
            string sLabel0 = FinalPageResources.CustomizeReportTextLink0Label;
            string bodyText = string.Format(FinalPageResources.CustomizeReportText, sLabel0);
            var linkBody = CreateLabel(bodyText, FontStyle.Regular);

            int start = linkBody.Text.IndexOf(sLabel0);
            int length = sLabel0.Length;
            linkBody.Links.Add(start, length, FinalPageResources.CustomizeReportTextLink0URL);
            linkBody.LinkClicked += LinkClicked;
            return new Control[]
            {
                linkHeader,
                linkBody,
            };
        }

        // Handles clicking on a lnik.
        private void LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Link data is the URL string stored when the range was added; it is passed as-is to
            // Process.Start.
            Process.Start(e.Link.LinkData.ToString());
        }
    }

    // extension methods to make adding parameter descriptions more easy
    internal static class StringExtensions2
    {
        /// <summary>
        /// Appends a CRLF and returns the new string, e.g. "Header".NewLine().NewLine() gives
        /// "Header\r\n\r\n", which leaves one blank line under the text.
        /// </summary>
        public static string NewLine(this string input)
        {
            return input = input + "\r\n";
        }
    }
}
