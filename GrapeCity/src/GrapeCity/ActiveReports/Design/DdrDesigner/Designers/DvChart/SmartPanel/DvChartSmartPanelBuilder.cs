/*
 * Builds the smart-panel wizard groups that the chart designer shows for the chart itself and its
 * legends, axes, header, footer, plot, encodings, rules and overlays. Each builder creates a
 * WizardGroup tied to the chart report item's Site. It wraps one editor page per aspect in a
 * WizardStep, giving each step a title formatted from a per-element format string, a short heading
 * and a 16-pixel icon resource, then adds the steps to Steps in the order they should be listed.
 * The plot builders also show, hide and reorder steps according to the selected chart template,
 * and IsLabelsSupported is the shared rule for whether a labels step may appear. No state is kept
 * between calls, and each call returns a new group with new page instances.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using LegendType = GrapeCity.DataVisualization.Options.LegendType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Holds no fields, so builders can be called in any order and any number of times. Each one
    /// reads only the designer passed in (its ReportItem.Site, and for some builders SelectedItem
    /// or SelectedPlot) and returns a group that the caller owns.
    /// </summary>
    internal static class DvChartSmartPanelBuilder
    {
        /// <summary>
        /// Builds the five-step panel for the chart as a whole: general, filters, palette,
        /// appearance and plot area. Every title is CharGeneralPanelTitleFormat filled with that
        /// step's heading, so all five share one title pattern.
        /// </summary>
        public static WizardGroup BuildAppearancePanel(DvChartDesigner chartDesigner)
        {
            // Every builder starts this way, with the group bound to the chart report item's Site,
            // which each page can then reach through the group.
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);
            var generalStep = new WizardStep(wizard, new ChartGeneralPage(chartDesigner),
                string.Format(DvChartSmartPanel.CharGeneralPanelTitleFormat, DvChartSmartPanel.GeneralPageHeading), DvChartSmartPanel.GeneralPageHeading,
                CommonSmartPanel.Home);
            var filtersStep = new WizardStep(wizard, new ChartDataFiltersPage(chartDesigner),
                string.Format(DvChartSmartPanel.CharGeneralPanelTitleFormat,
                    ChartHomeSmartPanel.ChartFiltersLabelTitle), ChartHomeSmartPanel.ChartFiltersLabelTitle,
                CommonSmartPanel.Filters_16);
            var appearanceStep = new WizardStep(wizard, new ChartAppearancePage(chartDesigner),
                string.Format(DvChartSmartPanel.CharGeneralPanelTitleFormat, DvChartSmartPanel.AppearancePageHeading), DvChartSmartPanel.AppearancePageHeading,
                ChartHomeSmartPanel.Appearance_16);
            var plotAreaStep = new WizardStep(wizard, new ChartPlotAreaPage(chartDesigner),
                string.Format(DvChartSmartPanel.CharGeneralPanelTitleFormat, DvChartSmartPanel.PlotAreaPageHeading), DvChartSmartPanel.PlotAreaPageHeading,
                ChartAppearanceSmartPanel.Plot_Area_16);
            var paletteStep = new WizardStep(wizard, new ChartPalettePage(chartDesigner),
                string.Format(DvChartSmartPanel.CharGeneralPanelTitleFormat, DvChartSmartPanel.PalettePageHeading),
                DvChartSmartPanel.PalettePageHeading, ChartAppearanceSmartPanel.Palette_16);

            // The order of the Add calls, not the order in which the steps were built, decides the
            // list order, so palette is listed before appearance even though it is built after it.
            wizard.Steps.Add(generalStep);
            wizard.Steps.Add(filtersStep);
            wizard.Steps.Add(paletteStep);
            wizard.Steps.Add(appearanceStep);
            wizard.Steps.Add(plotAreaStep);

            return wizard;
        }

        /// <summary>
        /// Gives the chart-wizard version of the appearance panel with just the appearance and plot
        /// area steps. Their titles, headings and icons match the same two steps in
        /// BuildAppearancePanel.
        /// </summary>
        public static WizardGroup BuildChartWizardAppearancePanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);
            var appearanceStep = new WizardStep(wizard, new ChartAppearancePage(chartDesigner),
                string.Format(DvChartSmartPanel.CharGeneralPanelTitleFormat, DvChartSmartPanel.AppearancePageHeading),
                DvChartSmartPanel.AppearancePageHeading, ChartHomeSmartPanel.Appearance_16);
            var plotAreaStep = new WizardStep(wizard, new ChartPlotAreaPage(chartDesigner),
                string.Format(DvChartSmartPanel.CharGeneralPanelTitleFormat, DvChartSmartPanel.PlotAreaPageHeading),
                DvChartSmartPanel.PlotAreaPageHeading,
                ChartAppearanceSmartPanel.Plot_Area_16);

            wizard.Steps.Add(appearanceStep);
            wizard.Steps.Add(plotAreaStep);

            return wizard;
        }

        /// <summary>
        /// Builds the panel for the legend that is selected in the designer. SelectedItem must be a
        /// LegendDesigner, because the direct cast throws InvalidCastException for any other item.
        /// </summary>
        public static WizardGroup BuildLegendPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);
            var designer = (LegendDesigner)chartDesigner.SelectedItem;

            // The generic legend title format is the default and is kept for any legend type the
            // switch does not list. Color, Shape and Size each swap in their own format, and all
            // later titles in this panel use it.
            var panelTitleFormat = DvChartSmartPanel.ChartLegendPanelTitleFormat;
            switch (designer.Component.Type)
            {
                case LegendType.Color:
                    panelTitleFormat = DvChartSmartPanel.ChartColorLegendPanelTitleFormat;
                    break;
                case LegendType.Shape:
                    panelTitleFormat = DvChartSmartPanel.ChartShapeLegendPanelTitleFormat;
                    break;
                case LegendType.Size:
                    panelTitleFormat = DvChartSmartPanel.ChartSizeLegendPanelTitleFormat;
                    break;
            }

            // The two false flags passed to the appearance and layout pages mark them as
            // per-legend pages. BuildGlobalLegendPanel builds the same page types with true.
            var titleStep = new WizardStep(wizard, new ChartLegendTitlePage(chartDesigner),
                string.Format(panelTitleFormat, DvChartSmartPanel.TitlePageHeading), DvChartSmartPanel.TitlePageHeading,
                ChartAppearanceSmartPanel.Title_16);
            var appearanceStep = new WizardStep(wizard, new ChartLegendAppearancePage(chartDesigner, false),
                string.Format(panelTitleFormat, DvChartSmartPanel.AppearancePageHeading), DvChartSmartPanel.AppearancePageHeading,
                ChartHomeSmartPanel.Appearance_16);
            var layoutStep = new WizardStep(wizard, new ChartLegendLayoutPage(chartDesigner, false),
                string.Format(panelTitleFormat, DvChartSmartPanel.LayoutPageHeading), DvChartSmartPanel.LayoutPageHeading,
                TextBoxSmartPanel.Format_16);

            wizard.Steps.Add(titleStep);
            wizard.Steps.Add(appearanceStep);
            wizard.Steps.Add(layoutStep);

            // Only size legends get a fourth, ranges step, added after layout. For example, a
            // Color legend gives three steps and a Size legend gives four.
            if (designer.Component.Type == LegendType.Size)
            {
                var rangesStep = new WizardStep(wizard, new ChartLegendRangesListPage(chartDesigner),
                    string.Format(panelTitleFormat, DvChartSmartPanel.RangesPageHeading), DvChartSmartPanel.RangesPageHeading,
                    ChartDataSmartPanel.Values_16);
                wizard.Steps.Add(rangesStep);
            }

            return wizard;
        }

        /// <summary>
        /// Builds the panel for the global legend: appearance and layout only, with no title or
        /// ranges step. Both titles use ChartGlobalLegendPanelTitleFormat.
        /// </summary>
        public static WizardGroup BuildGlobalLegendPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            var appearanceStep = new WizardStep(wizard, new ChartLegendAppearancePage(chartDesigner, true),
                string.Format(DvChartSmartPanel.ChartGlobalLegendPanelTitleFormat, DvChartSmartPanel.AppearancePageHeading),
                DvChartSmartPanel.AppearancePageHeading, ChartHomeSmartPanel.Appearance_16);
            var layoutStep = new WizardStep(wizard, new ChartLegendLayoutPage(chartDesigner, true),
                string.Format(DvChartSmartPanel.ChartGlobalLegendPanelTitleFormat, DvChartSmartPanel.LayoutPageHeading),
                DvChartSmartPanel.LayoutPageHeading, TextBoxSmartPanel.Format_16);


            wizard.Steps.Add(appearanceStep);
            wizard.Steps.Add(layoutStep);

            return wizard;
        }

        /// <summary>
        /// Builds the seven-step panel for the selected axis, with every title made from
        /// CharAxisPanelTitleFormat.
        /// </summary>
        public static WizardGroup BuildAxisPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            var titleStep = new WizardStep(wizard, new ChartAxisTitlePage(chartDesigner),
                string.Format(DvChartSmartPanel.CharAxisPanelTitleFormat, DvChartSmartPanel.TitlePageHeading), DvChartSmartPanel.TitlePageHeading,
                ChartAppearanceSmartPanel.Title_16);
            var layoutStep = new WizardStep(wizard, new ChartAxisLayoutPage(chartDesigner),
                string.Format(DvChartSmartPanel.CharAxisPanelTitleFormat, DvChartSmartPanel.LayoutPageHeading), DvChartSmartPanel.LayoutPageHeading,
                TextBoxSmartPanel.Format_16);
            var labelsStep = new WizardStep(wizard, new ChartAxisLabelsPage(chartDesigner),
                string.Format(DvChartSmartPanel.CharAxisPanelTitleFormat, DvChartSmartPanel.LabelsPageHeading), DvChartSmartPanel.LabelsPageHeading,
                ChartAxesSmartPanel.Labels_16);
            var lineStep = new WizardStep(wizard, new ChartAxisLinePage(chartDesigner),
                string.Format(DvChartSmartPanel.CharAxisPanelTitleFormat, DvChartSmartPanel.LinePageHeading), DvChartSmartPanel.LinePageHeading,
                ChartAxesSmartPanel.LineStyle_16);
            // One page type serves both gridline steps. The boolean picks the kind, false for
            // minor and true for major, and the minor step is listed first.
            var minorGridlineStep = new WizardStep(wizard, new ChartAxisAxisGridLinePage(chartDesigner, false),
                string.Format(DvChartSmartPanel.CharAxisPanelTitleFormat, DvChartSmartPanel.MinorGridlinePageHeading),
                DvChartSmartPanel.MinorGridlinePageHeading, ChartAxesSmartPanel.Minor_Gridlines_16);
            var majorGridlineStep = new WizardStep(wizard, new ChartAxisAxisGridLinePage(chartDesigner, true),
                string.Format(DvChartSmartPanel.CharAxisPanelTitleFormat, DvChartSmartPanel.MajorGridlinePageHeading),
                DvChartSmartPanel.MajorGridlinePageHeading, ChartAxesSmartPanel.Major_Gridlines_16);
            var scaleStep = new WizardStep(wizard, new ChartAxisScalePage(chartDesigner),
                string.Format(DvChartSmartPanel.CharAxisPanelTitleFormat, DvChartSmartPanel.ScalePageHeading), DvChartSmartPanel.ScalePageHeading,
                ChartAxesSmartPanel.Scale_16);

            wizard.Steps.Add(titleStep);
            wizard.Steps.Add(layoutStep);
            wizard.Steps.Add(labelsStep);
            wizard.Steps.Add(lineStep);
            wizard.Steps.Add(minorGridlineStep);
            wizard.Steps.Add(majorGridlineStep);
            wizard.Steps.Add(scaleStep);

            return wizard;
        }

        /// <summary>
        /// The child panel for axis labels uses the shorter WizardStep overload that takes only a
        /// heading, with no formatted title and no icon.
        /// </summary>
        public static WizardGroup BuildAxisLabelsChildSmartPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            wizard.Steps.Add(new WizardStep(wizard, new ChartAxisLabelsGeneralPage(chartDesigner), DvChartSmartPanel.GeneralPageHeading));
            wizard.Steps.Add(new WizardStep(wizard, new ChartAxisLabelsAppearancePage(chartDesigner), DvChartSmartPanel.AppearancePageHeading));

            return wizard;
        }

        /// <summary>
        /// Header and footer panels are built alike. They differ only in the title format and in
        /// the flag given to all four pages, which is true here and false in BuildFooterPanel.
        /// </summary>
        public static WizardGroup BuildHeaderPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            var generalStep = new WizardStep(wizard, new ChartHeaderFooterGeneralPage(chartDesigner, true),
                string.Format(DvChartSmartPanel.ChartHeaderPanelTitleFormat, DvChartSmartPanel.GeneralPageHeading),
                DvChartSmartPanel.GeneralPageHeading,
                CommonSmartPanel.Home);
            var appearanceStep = new WizardStep(wizard, new ChartHeaderFooterAppearancePage(chartDesigner, true),
                string.Format(DvChartSmartPanel.ChartHeaderPanelTitleFormat, DvChartSmartPanel.AppearancePageHeading), DvChartSmartPanel.AppearancePageHeading,
                ChartHomeSmartPanel.Appearance_16);
            var fontStep = new WizardStep(wizard, new ChartHeaderFooterFontPage(chartDesigner, true),
                string.Format(DvChartSmartPanel.ChartHeaderPanelTitleFormat, DvChartSmartPanel.FontPageHeading), DvChartSmartPanel.FontPageHeading,
                TextBoxSmartPanel.Font_16);
            var alignmentStep = new WizardStep(wizard, new ChartHeaderFooterAlignmentPage(chartDesigner, true),
                string.Format(DvChartSmartPanel.ChartHeaderPanelTitleFormat, DvChartSmartPanel.AlignmentPageHeading), DvChartSmartPanel.AlignmentPageHeading,
                TextBoxSmartPanel.Format_16);

            wizard.Steps.Add(generalStep);
            wizard.Steps.Add(appearanceStep);
            wizard.Steps.Add(fontStep);
            wizard.Steps.Add(alignmentStep);

            return wizard;
        }

        /// <summary>
        /// Mirrors BuildHeaderPanel with the false flag and ChartFooterPanelTitleFormat, giving the
        /// same four steps in the same order.
        /// </summary>
        public static WizardGroup BuildFooterPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            var generalStep = new WizardStep(wizard, new ChartHeaderFooterGeneralPage(chartDesigner, false),
                string.Format(DvChartSmartPanel.ChartFooterPanelTitleFormat, DvChartSmartPanel.GeneralPageHeading),
                DvChartSmartPanel.GeneralPageHeading,
                CommonSmartPanel.Home);
            var appearanceStep = new WizardStep(wizard, new ChartHeaderFooterAppearancePage(chartDesigner, false),
                string.Format(DvChartSmartPanel.ChartFooterPanelTitleFormat, DvChartSmartPanel.AppearancePageHeading), DvChartSmartPanel.AppearancePageHeading,
                ChartHomeSmartPanel.Appearance_16);
            var fontStep = new WizardStep(wizard, new ChartHeaderFooterFontPage(chartDesigner, false),
                string.Format(DvChartSmartPanel.ChartFooterPanelTitleFormat, DvChartSmartPanel.FontPageHeading), DvChartSmartPanel.FontPageHeading,
                TextBoxSmartPanel.Font_16);
            var alignmentStep = new WizardStep(wizard, new ChartHeaderFooterAlignmentPage(chartDesigner, false),
                string.Format(DvChartSmartPanel.ChartFooterPanelTitleFormat, DvChartSmartPanel.AlignmentPageHeading), DvChartSmartPanel.AlignmentPageHeading,
                TextBoxSmartPanel.Format_16);

            wizard.Steps.Add(generalStep);
            wizard.Steps.Add(appearanceStep);
            wizard.Steps.Add(fontStep);
            wizard.Steps.Add(alignmentStep);

            return wizard;
        }

        /// <summary>
        /// Builds the plot panel. It holds both the non-gauge steps (data fields, categories,
        /// encodings, overlays, labels) and the gauge steps (pointers, ranges, custom labels), and
        /// it switches between the two sets when the plot template changes.
        /// </summary>
        public static WizardGroup BuildPlotPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            // This callback takes a template type. It looks up the labels step in the group's
            // current Steps list when it runs, not when the panel is built. If the labels step has
            // been dropped from the list by a template change, the lookup fails and nothing
            // happens.
            var generalPage = new ChartPlotGeneralPage(chartDesigner, (t) =>
            {
                if (wizard.Steps.TryFindByPageType<ChartPlotLabelsPage>(out WizardStep step))
                {
                    step.Visible = IsLabelsSupported(t);
                }
                return;
            });
            // The template is resolved once, here, and it only drives the first visibility pass
            // below. Later changes come through PlotTemplateChanged.
            var chartType = TemplateManager.ResolveCurrentTemplateType(chartDesigner);

            var general = new WizardStep(wizard, generalPage,
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.GeneralPageHeading), DvChartSmartPanel.GeneralPageHeading,
                CommonSmartPanel.Home);
            // Each step is added right after it is created, so every step starts in the list. The
            // visibility pass below then hides the set that does not apply.
            wizard.Steps.Add(general);

            var appearance = new WizardStep(wizard, new ChartPlotAppearancePage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.AppearancePageHeading), DvChartSmartPanel.AppearancePageHeading,
                ChartHomeSmartPanel.Appearance_16);
            wizard.Steps.Add(appearance);

            var dataFields = new WizardStep(wizard, new ChartPlotDataFieldsListPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotDataFieldsPageHeading), DvChartSmartPanel.PlotDataFieldsPageHeading,
                ChartHomeSmartPanel.Data_16);
            wizard.Steps.Add(dataFields);

            var encodings = new WizardStep(wizard, new ChartPlotEncodingsPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotEncodingsPageHeading), DvChartSmartPanel.PlotEncodingsPageHeading,
                ChartLegendSmartPanel.Style_16);
            wizard.Steps.Add(encodings);

            var categories = new WizardStep(wizard, new ChartPlotCategoriesListPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotCategoriesPageHeading), DvChartSmartPanel.PlotCategoriesPageHeading,
                ChartDataSmartPanel.CategoryGroups_16);
            wizard.Steps.Add(categories);

            var pointers = new WizardStep(wizard, new ChartPlotPointersListPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotDataFieldsPageHeading), DvChartSmartPanel.PlotDataFieldsPageHeading,
                ChartHomeSmartPanel.Data_16);
            wizard.Steps.Add(pointers);

            var ranges = new WizardStep(wizard, new ChartPlotDataFieldsListPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.RangesPageHeading), DvChartSmartPanel.RangesPageHeading,
                ChartHomeSmartPanel.Ranges_16);
            wizard.Steps.Add(ranges);

            var customLabels = new WizardStep(wizard, new ChartPlotGaugeLabelsListPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.LabelsPageHeading), DvChartSmartPanel.LabelsPageHeading,
                ChartDataSmartPanel.Values_PointLabels_16);
            wizard.Steps.Add(customLabels);

            var rules = new WizardStep(wizard, new ChartPlotRulesListPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotRulesPageHeading), DvChartSmartPanel.PlotRulesPageHeading,
                ChartLegendSmartPanel.Legend_16);
            wizard.Steps.Add(rules);

            var overlays = new WizardStep(wizard, new ChartPlotOverlaysListPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotOverlaysPageHeading), DvChartSmartPanel.PlotOverlaysPageHeading,
                ChartDataSmartPanel.Values_Style_16);
            wizard.Steps.Add(overlays);

            var action = new WizardStep(wizard, new ChartPlotActionPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotActionPageHeading), DvChartSmartPanel.PlotActionPageHeading,
                TextBoxSmartPanel.Navigation_16);
            wizard.Steps.Add(action);

            var labels = new WizardStep(wizard, new ChartPlotLabelsPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.LabelsPageHeading), DvChartSmartPanel.LabelsPageHeading,
                ChartDataSmartPanel.Values_PointLabels_16);
            wizard.Steps.Add(labels);

            // First pass for a gauge: the non-gauge steps are hidden and the gauge steps keep the
            // visibility they were built with. General, appearance, rules and action are not
            // touched in either branch.
            if (chartType == DvChartTemplateType.Gauge)
            {
                dataFields.Visible = false;
                categories.Visible = false;
                encodings.Visible = false;
                overlays.Visible = false;
                labels.Visible = false;
            }
            else
            {
                // For other templates the gauge steps are hidden. Labels is only set visible when
                // IsLabelsSupported allows it. Otherwise it keeps the visibility it was built
                // with, so this pass alone does not hide it for Pie, Doughnut or Bar.
                pointers.Visible = false;
                ranges.Visible = false;
                customLabels.Visible = false;
                if (IsLabelsSupported(chartType))
                {
                    labels.Visible = true;
                }
            }

            // On a template change the Steps list is cleared and rebuilt from the step objects
            // captured by this closure. Steps left out of the list stay alive and can be added
            // again on a later change.
            generalPage.PlotTemplateChanged += (sender, e) =>
            {
                // The gauge set becomes seven steps in this order: general, appearance, pointers,
                // ranges, custom labels, rules, action. The steps that stay in the list are then
                // set visible. General is never hidden, so it is not set again.
                if (e.SelectedTemplate == DvChartTemplateType.Gauge)
                {
                    dataFields.Visible = false;
                    categories.Visible = false;
                    encodings.Visible = false;
                    overlays.Visible = false;
                    labels.Visible = false;
                    rules.Visible = false;
                    action.Visible = false;

                    wizard.Steps.Clear();
                    wizard.Steps.Add(general);
                    wizard.Steps.Add(appearance);
                    wizard.Steps.Add(pointers);
                    wizard.Steps.Add(ranges);
                    wizard.Steps.Add(customLabels);
                    wizard.Steps.Add(rules);
                    wizard.Steps.Add(action);

                    appearance.Visible = true;
                    pointers.Visible = true;
                    ranges.Visible = true;
                    customLabels.Visible = true;
                    rules.Visible = true;
                    action.Visible = true;
                }
                else
                {
                    // For other templates all optional steps, gauge ones included, are hidden
                    // before the rebuild. That way pointers, ranges and custom labels stay hidden
                    // until a later change back to Gauge turns them on again.
                    dataFields.Visible = false;
                    categories.Visible = false;
                    encodings.Visible = false;
                    overlays.Visible = false;
                    labels.Visible = false;
                    rules.Visible = false;
                    action.Visible = false;

                    pointers.Visible = false;
                    ranges.Visible = false;
                    customLabels.Visible = false;

                    wizard.Steps.Clear();
                    wizard.Steps.Add(general);
                    wizard.Steps.Add(appearance);
                    wizard.Steps.Add(dataFields);
                    wizard.Steps.Add(categories);
                    wizard.Steps.Add(encodings);
                    wizard.Steps.Add(rules);
                    wizard.Steps.Add(overlays);
                    wizard.Steps.Add(action);

                    // Labels is appended as a ninth step only for templates that support it. For
                    // example, switching to Pie leaves eight steps, because IsLabelsSupported(Pie)
                    // is false. Labels is still set visible below even when it is not in the list.
                    if (IsLabelsSupported(e.SelectedTemplate))
                    {
                        wizard.Steps.Add(labels);
                    }

                    appearance.Visible = true;
                    dataFields.Visible = true;
                    categories.Visible = true;
                    encodings.Visible = true;
                    rules.Visible = true;
                    overlays.Visible = true;
                    action.Visible = true;
                    labels.Visible = true;
                }
            };

            return wizard;
        }

        /// <summary>
        /// Gives just the chart filters step, with the same title, heading and icon as the filters
        /// step in BuildAppearancePanel.
        /// </summary>
        public static WizardGroup BuildFiltersPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);
            var filtersStep = new WizardStep(wizard, new ChartDataFiltersPage(chartDesigner),
                string.Format(DvChartSmartPanel.CharGeneralPanelTitleFormat,
                    ChartHomeSmartPanel.ChartFiltersLabelTitle), ChartHomeSmartPanel.ChartFiltersLabelTitle,
                CommonSmartPanel.Filters_16);
            wizard.Steps.Add(filtersStep);
            return wizard;
        }

        public static WizardGroup BuildPlotActionPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);
            // In both single-step action panels the heading argument is the full formatted title,
            // not the bare heading.
            var step = new WizardStep(wizard, new ChartPlotActionPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotActionPageHeading), string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotActionPageHeading),
                TextBoxSmartPanel.Navigation_16);
            wizard.Steps.Add(step);
            return wizard;
        }

        /// <summary>
        /// Builds the action panel for one encoding kind. The legend type is passed to the page and
        /// is also the first format argument of the title. String.Format renders an enum argument
        /// by its name, such as Color.
        /// </summary>
        public static WizardGroup BuildEncodingActionPanel(DvChartDesigner chartDesigner, LegendType type)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);
            var step = new WizardStep(wizard, new ChartPlotEncodingActionPage(chartDesigner, type),
                string.Format(DvChartSmartPanel.PlotEncodingPanelTitleFormat, type, DvChartSmartPanel.PlotActionPageHeading), string.Format(DvChartSmartPanel.PlotEncodingPanelTitleFormat, type, DvChartSmartPanel.PlotActionPageHeading),
                TextBoxSmartPanel.Navigation_16);
            wizard.Steps.Add(step);
            return wizard;
        }

        /// <summary>
        /// Builds the chart-wizard version of the plot panel: appearance, rules, overlays and
        /// action, plus a labels step only when the template supports labels.
        /// </summary>
        public static WizardGroup BuildChartWizardPlotPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);
            var generalPage = new ChartPlotGeneralPage(chartDesigner, (t) =>
            {
                if (wizard.Steps.TryFindByPageType<ChartPlotLabelsPage>(out WizardStep step))
                {
                    step.Visible = IsLabelsSupported(t);
                }
                return;
            });
            var chartType = TemplateManager.ResolveCurrentTemplateType(chartDesigner);
            var appearance = new WizardStep(wizard, new ChartPlotAppearancePage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.AppearancePageHeading), DvChartSmartPanel.AppearancePageHeading,
                ChartHomeSmartPanel.Appearance_16);
            wizard.Steps.Add(appearance);

            // The step held in ranges wraps the rules list page under the rules heading and icon.
            var ranges = new WizardStep(wizard, new ChartPlotRulesListPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotRulesPageHeading), DvChartSmartPanel.PlotRulesPageHeading,
                ChartLegendSmartPanel.Legend_16);
            wizard.Steps.Add(ranges);

            var overlays = new WizardStep(wizard, new ChartPlotOverlaysListPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotOverlaysPageHeading), DvChartSmartPanel.PlotOverlaysPageHeading,
                ChartDataSmartPanel.Values_Style_16);
            wizard.Steps.Add(overlays);

            var action = new WizardStep(wizard, new ChartPlotActionPage(chartDesigner),
                string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.PlotActionPageHeading), DvChartSmartPanel.PlotActionPageHeading,
                TextBoxSmartPanel.Navigation_16);
            wizard.Steps.Add(action);

            // A labels step is created only when IsLabelsSupported is true and the template is not
            // Gauge. The second check is needed because IsLabelsSupported returns true for Gauge.
            // For example, Pie gives four steps, and so does Gauge.
            if (IsLabelsSupported(TemplateManager.ResolveCurrentTemplateType(chartDesigner)) && chartType != DvChartTemplateType.Gauge)
            {
                var labels = new ChartPlotLabelsPage(chartDesigner);
                var labelsStep = new WizardStep(wizard, labels,
                    string.Format(DvChartSmartPanel.ChartPlotPanelTitleFormat, DvChartSmartPanel.LabelsPageHeading), DvChartSmartPanel.LabelsPageHeading,
                    ChartDataSmartPanel.Values_PointLabels_16);
                wizard.Steps.Add(labelsStep);
            }

            // Unlike BuildPlotPanel, overlays visibility is set in both branches here: hidden for
            // Gauge, shown otherwise. Nothing here reacts to later template changes.
            if (chartType == DvChartTemplateType.Gauge)
            {
                overlays.Visible = false;
            }
            else
            {
                overlays.Visible = true;
            }

            return wizard;
        }

        /// <summary>
        /// Child panel for one data field of the list page. Both pages get plotPage, so they can
        /// work with the field that list page holds.
        /// </summary>
        public static WizardGroup BuildPlotChildSmartPanel(ChartPlotDataFieldsListPage plotPage, DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            wizard.Steps.Add(new WizardStep(wizard, new ChartDataFieldEditPage(chartDesigner, plotPage), DvChartSmartPanel.GeneralTabLabel));
            wizard.Steps.Add(new WizardStep(wizard, new ChartDataFieldValuesPage(chartDesigner, plotPage), DvChartSmartPanel.ValuesTabLabel));

            return wizard;
        }

        /// <summary>
        /// Child panel for one rule: a general page and a rule-properties list page, both tied to
        /// rulesPage.
        /// </summary>
        public static WizardGroup BuildRuleChildSmartPanel(ChartPlotRulesListPage rulesPage, DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            wizard.Steps.Add(new WizardStep(wizard, new ChartRuleGeneralPage(chartDesigner, rulesPage), DvChartSmartPanel.GeneralTabLabel));
            wizard.Steps.Add(new WizardStep(wizard, new ChartRulePropertiesListPage(chartDesigner, rulesPage), DvChartSmartPanel.RulePropertiesTabLabel));

            return wizard;
        }

        /// <summary>
        /// Child panel for one overlay: general, appearance and config pages, each tied to
        /// overlaysPage. The appearance tab reuses the appearance page heading as its label.
        /// </summary>
        public static WizardGroup BuildOverlayChildSmartPanel(ChartPlotOverlaysListPage overlaysPage, DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotOverlayGeneralPage(chartDesigner, overlaysPage), DvChartSmartPanel.GeneralTabLabel));
            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotOverlayAppearancePage(chartDesigner, overlaysPage), DvChartSmartPanel.AppearancePageHeading));
            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotOverlayConfigPage(chartDesigner, overlaysPage), DvChartSmartPanel.ConfigTabLabel));

            return wizard;
        }

        /// <summary>
        /// Child panel for the selected plot's encodings. SelectedPlot must be set, because its
        /// Encodings is read right away and a null plot would throw NullReferenceException.
        /// </summary>
        public static WizardGroup BuildEncodingChildSmartPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);
            var encodings = chartDesigner.SelectedPlot.Encodings;

            // Detail and text encodings each have their own page type. Color, shape and size share
            // ChartPlotEncodingListPage and differ only in the encoding collection, the
            // EncodingType and the panel name string passed in. The five tabs are listed detail,
            // text, color, shape, size.
            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotEncodingDetailListPage(chartDesigner), DvChartSmartPanel.DetailTabLabel));
            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotEncodingTextsListPage(chartDesigner), DvChartSmartPanel.TextTabLabel));
            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotEncodingListPage(chartDesigner, encodings.Color, EncodingType.Color, "ColorEncoding_Panel"), DvChartSmartPanel.ColorTabLabel));
            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotEncodingListPage(chartDesigner, encodings.Shape, EncodingType.Shape, "ShapeEncoding_Panel"), DvChartSmartPanel.ShapeTabLabel));
            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotEncodingListPage(chartDesigner, encodings.Size, EncodingType.Size, "SizeEncoding_Panel"), DvChartSmartPanel.SizeTabLabel));

            return wizard;
        }

        /// <summary>
        /// Child panel for plot labels: general and appearance pages, using the heading-only
        /// WizardStep overload like the axis labels child panel.
        /// </summary>
        public static WizardGroup BuildPlotLabelsChildSmartPanel(DvChartDesigner chartDesigner)
        {
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);

            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotLabelsGeneralPage(chartDesigner), DvChartSmartPanel.GeneralPageHeading));
            wizard.Steps.Add(new WizardStep(wizard, new ChartPlotLabelsAppearancePage(chartDesigner), DvChartSmartPanel.AppearancePageHeading));

            return wizard;
        }

        /// <summary>
        /// Builds the three-page chart creation wizard from a ChartWizardContext instead of a
        /// designer. The Site comes from the context's ChartDesigner, and every page gets the
        /// context itself.
        /// </summary>
        public static WizardGroup BuildWizardPanel(global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.ChartWizardContext wizardContext)
        {
            var wizard = new WizardGroup(null, null, wizardContext.ChartDesigner.ReportItem.Site);
            // The wizard steps pass an empty heading and a null icon. Only the formatted title
            // separates them, and the general and data fields steps share the same title.
            var generalStep = new WizardStep(wizard, new ChartWizardGeneralPage(wizardContext),
                string.Format(DvChartSmartPanel.CharWizardGeneralPanelTitleFormat, DvChartSmartPanel.CharWizardGeneralPageHeading), string.Empty,
                null);
            var dataFieldsStep = new WizardStep(wizard, new ChartWizardDataFieldsListPage(wizardContext),
                string.Format(DvChartSmartPanel.CharWizardGeneralPanelTitleFormat,
                    DvChartSmartPanel.CharWizardGeneralPageHeading), string.Empty,
                null);
            var chartPreview = new WizardStep(wizard, new ChartWizardPreviewPage(wizardContext),
                string.Format(DvChartSmartPanel.CharWizardGeneralPanelTitleFormat, DvChartSmartPanel.CharWizardPreviewPageHeading),
                string.Empty,
                null);
            // The steps are listed general, data fields, preview, in the order they are added.
            wizard.Steps.Add(generalStep);
            wizard.Steps.Add(dataFieldsStep);
            wizard.Steps.Add(chartPreview);
            return wizard;
        }

        /// <summary>
        /// Only Doughnut, Pie and Bar lack labels. Every other template type, Gauge included,
        /// returns true, so callers that must exclude gauges check for Gauge themselves.
        /// </summary>
        internal static bool IsLabelsSupported(DvChartTemplateType type)
        {
            switch (type)
            {
                case DvChartTemplateType.Doughnut:
                case DvChartTemplateType.Pie:
                case DvChartTemplateType.Bar:
                    return false;
            }

            return true;
        }
    }
}
