/*
 * Builds the smart panel wizards for the chart designer. Each public Build method creates a
 * WizardGroup tied to the chart report item's site. It then creates page objects for the given
 * designer, wraps each in a WizardStep with resource text and usually an icon, and adds the steps
 * in display order. Several builders read the designer's current selection (SelectedItem,
 * SelectedPlot) or the resolved template type to choose their steps, so they must be called while
 * that selection is in place. The plot panel is the only one that rebuilds its step list later,
 * when its general page reports a template change. The child-panel builders receive the list page
 * that hosts them and pass it to every page they create. Two predicates at the end give fixed
 * yes/no answers per template type.
 */
using System;
using System.Drawing;
using DesignerActions = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using Resources = GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Stateless builders: each call creates a new WizardGroup and new page instances, so no group,
    /// step or page is shared between two calls.
    /// </summary>
    internal static class DvChartSmartPanelBuilder
    {
        /// <summary>
        /// A static constructor runs once, before the first call to any member of the class. That
        /// guarantees the seven resource classes are handed to EmbeddedResourceManager.InjectTo
        /// before any step below reads a string or image from them.
        /// </summary>
        static DvChartSmartPanelBuilder()
        {
            //__________Injecting external resources to EmbeddedResourceManager.
            EmbeddedResourceManager.InjectTo(
                typeof(Resources.DvChartSmartPanel),
                typeof(Resources.DvChartHomeSmartPanel),
                typeof(Resources.DvChartAppearanceSmartPanel),
                typeof(Resources.DvChartDataSmartPanel),
                typeof(Resources.DvChartAxesSmartPanel),
                typeof(Resources.CommonSmartPanel),
                typeof(Resources.TextBoxSmartPanel));
        }
        
        /// <summary>
        /// The current build method creates the designs panel.
        /// </summary>
        /// <param name="designer">DvChartDesigner</param>
        /// <returns   >DesignerActions.WizardGroup</returns>
        public static DesignerActions.WizardGroup BuildAppearancePanel(DvChartDesigner designer)
        {
            // Every builder passes the chart report item's site as the third argument and null for
            // the first two. Each step is handed this group as its owner, but the Add calls
            // further down decide the order in which steps are listed.
            DesignerActions.WizardGroup codeWizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            // The title is CharGeneralPanelTitleFormat with the heading filled in, so the heading
            // text appears both inside the formatted title and as the step's own label. For
            // example, GeneralPageHeading goes into the format and is also passed on its own with
            // the Home icon.
            DesignerActions.WizardStep generalDetailsWizardStep = new DesignerActions.WizardStep(codeWizardGroup, new ChartGeneralPage(designer),
                string.Format(Resources.DvChartSmartPanel.CharGeneralPanelTitleFormat, Resources.DvChartSmartPanel.GeneralPageHeading),
                Resources.DvChartSmartPanel.GeneralPageHeading, Resources.CommonSmartPanel.Home);

            // The same filters page and text are built by BuildFiltersPanel, where this step
            // stands alone in its own group.
            DesignerActions.WizardStep userFiltersWizardStep = new DesignerActions.WizardStep(codeWizardGroup, new ChartDataFiltersPage(designer),
                string.Format(Resources.DvChartSmartPanel.CharGeneralPanelTitleFormat, Resources.DvChartHomeSmartPanel.ChartFiltersLabelTitle),
                Resources.DvChartHomeSmartPanel.ChartFiltersLabelTitle, Resources.CommonSmartPanel.Filters_16);

            // appendedTextWizardStep holds the appearance page, and the next two variables hold
            // the plot area and palette pages. Each one uses the same general title format.
            DesignerActions.WizardStep appendedTextWizardStep = new DesignerActions.WizardStep(codeWizardGroup, new ChartAppearancePage(designer),
                string.Format(Resources.DvChartSmartPanel.CharGeneralPanelTitleFormat, Resources.DvChartSmartPanel.AppearancePageHeading),
                Resources.DvChartSmartPanel.AppearancePageHeading, Resources.DvChartHomeSmartPanel.Appearance_16);

            DesignerActions.WizardStep positionWizardStep = new DesignerActions.WizardStep(codeWizardGroup, new ChartPlotAreaPage(designer),
                string.Format(Resources.DvChartSmartPanel.CharGeneralPanelTitleFormat, Resources.DvChartSmartPanel.PlotAreaPageHeading),
                Resources.DvChartSmartPanel.PlotAreaPageHeading, Resources.DvChartAppearanceSmartPanel.Plot_Area_16);

            DesignerActions.WizardStep placeholdersWizardStep = new DesignerActions.WizardStep(codeWizardGroup, new ChartPalettePage(designer),
                string.Format(Resources.DvChartSmartPanel.CharGeneralPanelTitleFormat, Resources.DvChartSmartPanel.PalettePageHeading),
                Resources.DvChartSmartPanel.PalettePageHeading, Resources.DvChartAppearanceSmartPanel.Palette_16);

            // The steps were created in the order general, filters, appearance, plot area,
            // palette, but they are added in the order general, filters, palette, appearance, plot
            // area. To reorder the panel, move these Add calls, not the constructions above.
            codeWizardGroup.Steps.Add(generalDetailsWizardStep);
            codeWizardGroup.Steps.Add(userFiltersWizardStep);
            // placeholdersWizardStep is the palette step, so the palette page is listed third.
            codeWizardGroup.Steps.Add(placeholdersWizardStep);
            codeWizardGroup.Steps.Add(appendedTextWizardStep);
            codeWizardGroup.Steps.Add(positionWizardStep);

            return codeWizardGroup;
        }

        /// <summary>
        /// Maps a legend type to the series title used as the general step's title in
        /// BuildLegendSeriesSmartPanel. Color, Size and Shape each have their own resource string.
        /// </summary>
        private static string GetLegendSeriesStepName(LegendType type)
        {
            switch(type)
            {
                case LegendType.Color:
                    return Resources.DvChartDataSmartPanel.ChartSmartPanelColorSeriesTitle;
                case LegendType.Size:
                    return Resources.DvChartDataSmartPanel.ChartSmartPanelSizeSeriesTitle;
                case LegendType.Shape:
                    return Resources.DvChartDataSmartPanel.ChartSmartPanelShapeSeriesTitle;
                // Any other LegendType value yields an empty string, which then becomes the
                // general step's title unchanged.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The current build method creates the designs panel.
        /// </summary>
        /// <param name="designer">DvChartDesigner</param>
        /// <returns   >DesignerActions.WizardGroup</returns>
        public static DesignerActions.WizardGroup BuildLegendSeriesSmartPanel(DvChartDesigner designer)
        {
            // Builds the panel for a selected legend. It shows general, title, appearance and
            // layout steps, plus a ranges step only for size legends.
            DesignerActions.WizardGroup wizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);
            // Precondition: designer.SelectedItem must be a LegendSeriesDesigner. The as-cast
            // gives null for any other selection, and the next line reads a property from the
            // result.
            LegendSeriesDesigner legend = designer.SelectedItem as LegendSeriesDesigner;
            LegendType legendType = legend.LegendType;

            // The general step's title comes straight from GetLegendSeriesStepName and is not
            // passed through a format string. The page gets false as its third argument, whereas
            // BuildPlotPanel creates the same page type with true.
            DesignerActions.WizardStep general = new DesignerActions.WizardStep(wizardGroup, new ChartLegendSeriesGeneralPage(designer, legend, false), GetLegendSeriesStepName(legendType),
                Resources.DvChartSmartPanel.GeneralPageHeading, Resources.CommonSmartPanel.Home);
            wizardGroup.Steps.Add(general);

            // This is the fallback format, kept for any legend type that the switch below does not
            // list.
            var titleFormat = Resources.DvChartSmartPanel.ChartLegendPanelTitleFormat;

            // Picks a type-specific title format that the title, appearance, layout and ranges
            // steps all share. For example, a Shape legend uses ChartShapeLegendPanelTitleFormat
            // filled with TitlePageHeading for its title step.
            switch (legendType)
            {
                case LegendType.Color:
                    titleFormat = Resources.DvChartSmartPanel.ChartColorLegendPanelTitleFormat;
                    break;
                case LegendType.Shape:
                    titleFormat = Resources.DvChartSmartPanel.ChartShapeLegendPanelTitleFormat;
                    break;
                case LegendType.Size:
                    titleFormat = Resources.DvChartSmartPanel.ChartSizeLegendPanelTitleFormat;
                    break;
            }

            // The title page is created from the designer alone, not from the legend variable. It
            // therefore works on whatever the designer itself exposes.
            DesignerActions.WizardStep title = new DesignerActions.WizardStep(wizardGroup, new ChartLegendTitlePage(designer),
                string.Format(titleFormat, Resources.DvChartSmartPanel.TitlePageHeading),
                Resources.DvChartSmartPanel.TitlePageHeading, Resources.DvChartAppearanceSmartPanel.Title_16);
            wizardGroup.Steps.Add(title);

            DesignerActions.WizardStep appearance = new DesignerActions.WizardStep(wizardGroup, new ChartLegendAppearancePage(designer),
                string.Format(titleFormat, Resources.DvChartSmartPanel.AppearancePageHeading), Resources.DvChartSmartPanel.AppearancePageHeading, Resources.DvChartHomeSmartPanel.Appearance_16);
            wizardGroup.Steps.Add(appearance);

            // The variable named position holds the layout page. It uses the Format_16 icon, the
            // same one used by the axis layout step.
            DesignerActions.WizardStep position = new DesignerActions.WizardStep(wizardGroup, new ChartLegendLayoutPage(designer),
                string.Format(titleFormat, Resources.DvChartSmartPanel.LayoutPageHeading),
                Resources.DvChartSmartPanel.LayoutPageHeading, Resources.TextBoxSmartPanel.Format_16);
            wizardGroup.Steps.Add(position);
            // This check reads the type from legend.Component, while the switch above used
            // legend.LegendType. Color and Shape legends end with four steps; a Size legend gets a
            // fifth.
            if (legend.Component.LegendType == LegendType.Size)
            {
                DesignerActions.WizardStep ranges = new DesignerActions.WizardStep(wizardGroup, new ChartLegendRangesListPage(designer),
                    string.Format(titleFormat, Resources.DvChartSmartPanel.RangesPageHeading),
                    Resources.DvChartSmartPanel.RangesPageHeading, Resources.DvChartDataSmartPanel.Values_16);
                wizardGroup.Steps.Add(ranges);
            }

            return wizardGroup;
        }

        /// <summary>
        /// The current build method creates the designs panel.
        /// </summary>
        /// <param name="designer">DvChartDesigner</param>
        /// <returns   >DesignerActions.WizardGroup</returns>
        public static DesignerActions.WizardGroup BuildAxisPanel(DvChartDesigner designer)
        {
            // Builds the axis panel: seven steps, each with its title built from
            // CharAxisPanelTitleFormat and its own heading.
            DesignerActions.WizardGroup codeWizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            DesignerActions.WizardStep title = new DesignerActions.WizardStep(codeWizardGroup, new ChartAxisTitlePage(designer),
                string.Format(Resources.DvChartSmartPanel.CharAxisPanelTitleFormat, Resources.DvChartSmartPanel.TitlePageHeading),
                Resources.DvChartSmartPanel.TitlePageHeading, Resources.DvChartAppearanceSmartPanel.Title_16);

            DesignerActions.WizardStep layout = new DesignerActions.WizardStep(codeWizardGroup, new ChartAxisLayoutPage(designer),
                string.Format(Resources.DvChartSmartPanel.CharAxisPanelTitleFormat, Resources.DvChartSmartPanel.LayoutPageHeading),
                Resources.DvChartSmartPanel.LayoutPageHeading, Resources.TextBoxSmartPanel.Format_16);

            DesignerActions.WizardStep labels = new DesignerActions.WizardStep(codeWizardGroup, new ChartAxisLabelsPage(designer),
                string.Format(Resources.DvChartSmartPanel.CharAxisPanelTitleFormat, Resources.DvChartSmartPanel.LabelsPageHeading),
                Resources.DvChartSmartPanel.LabelsPageHeading, Resources.DvChartAxesSmartPanel.Labels_16);

            DesignerActions.WizardStep line = new DesignerActions.WizardStep(codeWizardGroup, new ChartAxisLinePage(designer),
                string.Format(Resources.DvChartSmartPanel.CharAxisPanelTitleFormat, Resources.DvChartSmartPanel.LinePageHeading),
                Resources.DvChartSmartPanel.LinePageHeading, Resources.DvChartAxesSmartPanel.LineStyle_16);

            // Minor and major gridlines share one page class. The boolean flag, false here and
            // true in the next step, is the only difference in how the page is created.
            DesignerActions.WizardStep minorGridLine = new DesignerActions.WizardStep(codeWizardGroup, new ChartAxisAxisGridLinePage(designer, false),
                string.Format(Resources.DvChartSmartPanel.CharAxisPanelTitleFormat, Resources.DvChartSmartPanel.MinorGridlinePageHeading),
                Resources.DvChartSmartPanel.MinorGridlinePageHeading, Resources.DvChartAxesSmartPanel.Minor_Gridlines_16);

            DesignerActions.WizardStep majorGridLine = new DesignerActions.WizardStep(codeWizardGroup, new ChartAxisAxisGridLinePage(designer, true),
                string.Format(Resources.DvChartSmartPanel.CharAxisPanelTitleFormat, Resources.DvChartSmartPanel.MajorGridlinePageHeading),
                Resources.DvChartSmartPanel.MajorGridlinePageHeading, Resources.DvChartAxesSmartPanel.Major_Gridlines_16);

            DesignerActions.WizardStep scale = new DesignerActions.WizardStep(codeWizardGroup, new ChartAxisScalePage(designer),
                string.Format(Resources.DvChartSmartPanel.CharAxisPanelTitleFormat, Resources.DvChartSmartPanel.ScalePageHeading),
                Resources.DvChartSmartPanel.ScalePageHeading, Resources.DvChartAxesSmartPanel.Scale_16);

            // These steps are added in the same order they were created: title, layout, labels,
            // line, minor gridlines, major gridlines, scale.
            codeWizardGroup.Steps.Add(title);
            codeWizardGroup.Steps.Add(layout);
            codeWizardGroup.Steps.Add(labels);
            codeWizardGroup.Steps.Add(line);
            codeWizardGroup.Steps.Add(minorGridLine);
            codeWizardGroup.Steps.Add(majorGridLine);
            codeWizardGroup.Steps.Add(scale);

            return codeWizardGroup;
        }

        /// <summary>
        /// The two steps here use the shorter WizardStep constructor, which takes only a heading.
        /// No formatted title or icon is passed, unlike the top-level axis panel.
        /// </summary>
        public static DesignerActions.WizardGroup BuildAxisLabelsChildSmartPanel(DvChartDesigner designer)
        {
            DesignerActions.WizardGroup codeWizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            codeWizardGroup.Steps.Add(new DesignerActions.WizardStep(codeWizardGroup, new ChartAxisLabelsGeneralPage(designer), Resources.DvChartSmartPanel.GeneralPageHeading));

            codeWizardGroup.Steps.Add(new DesignerActions.WizardStep(codeWizardGroup, new ChartAxisLabelsAppearancePage(designer), Resources.DvChartSmartPanel.AppearancePageHeading));

            return codeWizardGroup;
        }

        /// <summary>
        /// The current build method creates the designs panel.
        /// </summary>
        /// <param name="designer">DvChartDesigner</param>
        /// <returns   >DesignerActions.WizardGroup</returns>
        public static DesignerActions.WizardGroup BuildHeaderPanel(DvChartDesigner designer)
        {
            // Builds the header panel. Every page gets true as its second argument, and every
            // title uses ChartHeaderPanelTitleFormat.
            DesignerActions.WizardGroup codeWizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            DesignerActions.WizardStep general = new DesignerActions.WizardStep(codeWizardGroup, new ChartHeaderFooterGeneralPage(designer, true),
                string.Format(Resources.DvChartSmartPanel.ChartHeaderPanelTitleFormat, Resources.DvChartSmartPanel.GeneralPageHeading),
                Resources.DvChartSmartPanel.GeneralPageHeading, Resources.CommonSmartPanel.Home);

            DesignerActions.WizardStep appearance = new DesignerActions.WizardStep(codeWizardGroup, new ChartHeaderFooterAppearancePage(designer, true),
                string.Format(Resources.DvChartSmartPanel.ChartHeaderPanelTitleFormat, Resources.DvChartSmartPanel.AppearancePageHeading),
                Resources.DvChartSmartPanel.AppearancePageHeading, Resources.DvChartHomeSmartPanel.Appearance_16);

            DesignerActions.WizardStep font = new DesignerActions.WizardStep(codeWizardGroup, new ChartHeaderFooterFontPage(designer, true),
                string.Format(Resources.DvChartSmartPanel.ChartHeaderPanelTitleFormat, Resources.DvChartSmartPanel.FontPageHeading),
                Resources.DvChartSmartPanel.FontPageHeading, Resources.TextBoxSmartPanel.Font_16);

            // The variable named border holds the alignment page, which has the Format_16 icon.
            DesignerActions.WizardStep border = new DesignerActions.WizardStep(codeWizardGroup, new ChartHeaderFooterAlignmentPage(designer, true),
                string.Format(Resources.DvChartSmartPanel.ChartHeaderPanelTitleFormat, Resources.DvChartSmartPanel.AlignmentPageHeading),
                Resources.DvChartSmartPanel.AlignmentPageHeading, Resources.TextBoxSmartPanel.Format_16);

            // Steps are added in creation order: general, appearance, font, alignment.
            codeWizardGroup.Steps.Add(general);
            codeWizardGroup.Steps.Add(appearance);
            codeWizardGroup.Steps.Add(font);
            codeWizardGroup.Steps.Add(border);

            return codeWizardGroup;
        }

        /// <summary>
        /// The current build method creates the designs panel.
        /// </summary>
        /// <param name="designer">DvChartDesigner</param>
        /// <returns   >DesignerActions.WizardGroup</returns>
        public static DesignerActions.WizardGroup BuildFooterPanel(DvChartDesigner designer)
        {
            // Builds the footer panel. It is identical to BuildHeaderPanel except that every page
            // gets false and the titles use ChartFooterPanelTitleFormat.
            DesignerActions.WizardGroup codeWizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            DesignerActions.WizardStep general = new DesignerActions.WizardStep(codeWizardGroup, new ChartHeaderFooterGeneralPage(designer, false),
                string.Format(Resources.DvChartSmartPanel.ChartFooterPanelTitleFormat, Resources.DvChartSmartPanel.GeneralPageHeading),
                Resources.DvChartSmartPanel.GeneralPageHeading, Resources.CommonSmartPanel.Home);

            DesignerActions.WizardStep appearance = new DesignerActions.WizardStep(codeWizardGroup, new ChartHeaderFooterAppearancePage(designer, false),
                string.Format(Resources.DvChartSmartPanel.ChartFooterPanelTitleFormat, Resources.DvChartSmartPanel.AppearancePageHeading),
                Resources.DvChartSmartPanel.AppearancePageHeading, Resources.DvChartHomeSmartPanel.Appearance_16);

            DesignerActions.WizardStep font = new DesignerActions.WizardStep(codeWizardGroup, new ChartHeaderFooterFontPage(designer, false),
                string.Format(Resources.DvChartSmartPanel.ChartFooterPanelTitleFormat, Resources.DvChartSmartPanel.FontPageHeading),
                Resources.DvChartSmartPanel.FontPageHeading, Resources.TextBoxSmartPanel.Font_16);

            DesignerActions.WizardStep border = new DesignerActions.WizardStep(codeWizardGroup, new ChartHeaderFooterAlignmentPage(designer, false),
                string.Format(Resources.DvChartSmartPanel.ChartFooterPanelTitleFormat, Resources.DvChartSmartPanel.AlignmentPageHeading),
                Resources.DvChartSmartPanel.AlignmentPageHeading, Resources.TextBoxSmartPanel.Format_16);

            codeWizardGroup.Steps.Add(general);
            codeWizardGroup.Steps.Add(appearance);
            codeWizardGroup.Steps.Add(font);
            codeWizardGroup.Steps.Add(border);

            return codeWizardGroup;
        }

        /// <summary>
        /// The current build method creates the designs panel.
        /// </summary>
        /// <param name="designer">DvChartDesigner</param>
        /// <returns   >DesignerActions.WizardGroup</returns>
        public static DesignerActions.WizardGroup BuildPlotPanel(DvChartDesigner designer)
        {
            // Builds the plot panel. Every candidate step is created once up front, and the
            // visibilityConverter below chooses which of them the group lists for a template type.
            DesignerActions.WizardGroup group = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);
            // The general page is kept in a local variable because its PlotTemplateChanged event
            // is subscribed below to refresh the step list.
            ChartPlotGeneralPage plotPage = new ChartPlotGeneralPage(designer);
            // The template type is resolved once here, and only to fill the initial list. Later
            // changes arrive through the event.
            DvChartTemplateType templateType = TemplateManager.ResolveCurrentTemplateType(designer);
            DesignerActions.WizardStep general = new DesignerActions.WizardStep(group, plotPage,
                string.Format(Resources.DvChartSmartPanel.ChartPlotPanelTitleFormat, Resources.DvChartSmartPanel.GeneralPageHeading), Resources.DvChartSmartPanel.GeneralPageHeading, Resources.CommonSmartPanel.Home);
            // dataSeries and ranges each get their own ChartPlotDataSeriesListPage instance and
            // share the same formatted title, but they differ in heading and icon.
            DesignerActions.WizardStep dataSeries = new DesignerActions.WizardStep(group, new ChartPlotDataSeriesListPage(designer),
                string.Format(Resources.DvChartDataSmartPanel.ChartSmartPanelDataTitle, Resources.DvChartDataSmartPanel.ChartSmartPanelDataSeriesTitle),
                Resources.DvChartDataSmartPanel.ChartSmartPanelDataSeriesTitle, Resources.DvChartDataSmartPanel.Values_16);
            // Only the Gauge case lists ranges, and the Gauge case omits dataSeries, so the two
            // list pages are never shown together.
            DesignerActions.WizardStep ranges = new DesignerActions.WizardStep(group, new ChartPlotDataSeriesListPage(designer),
                string.Format(Resources.DvChartDataSmartPanel.ChartSmartPanelDataTitle, Resources.DvChartDataSmartPanel.ChartSmartPanelDataSeriesTitle),
                Resources.DvChartSmartPanel.RangesPageHeading, Resources.DvChartHomeSmartPanel.Ranges_16);
            DesignerActions.WizardStep categoryGrouping = new DesignerActions.WizardStep(group, new ChartCategoryGroupingListPage(designer),
                string.Format(Resources.DvChartDataSmartPanel.ChartSmartPanelDataTitle, Resources.DvChartDataSmartPanel.ChartCategoryGroupsLabelTitle),
                Resources.DvChartDataSmartPanel.ChartCategoryGroupsLabelTitle, Resources.DvChartDataSmartPanel.CategoryGroups_16);
            DesignerActions.WizardStep seriesGrouping = new DesignerActions.WizardStep(group, new ChartSeriesGroupingListPage(designer),
                string.Format(Resources.DvChartDataSmartPanel.ChartSmartPanelDataTitle, Resources.DvChartDataSmartPanel.ChartSeriesGroupsLabelTitle),
                Resources.DvChartDataSmartPanel.ChartSeriesGroupsLabelTitle, Resources.DvChartDataSmartPanel.SeriesGroups_16);
            // designer.SelectedPlot must be non-null here. The three legend steps pass its Color,
            // Shape and Size legend designers, with true as the page flag.
            DesignerActions.WizardStep colorSeries = new DesignerActions.WizardStep(group, new ChartLegendSeriesGeneralPage(designer, designer.SelectedPlot.ColorLegendDesigner, true),
                Resources.DvChartDataSmartPanel.ChartSmartPanelColorSeriesTitle,
                Resources.DvChartDataSmartPanel.ChartSmartPanelColorSeriesTitle, Resources.DvChartDataSmartPanel.SeriesGroups_16);
            DesignerActions.WizardStep shapeSeries = new DesignerActions.WizardStep(group, new ChartLegendSeriesGeneralPage(designer, designer.SelectedPlot.ShapeLegendDesigner, true),
                Resources.DvChartDataSmartPanel.ChartSmartPanelShapeSeriesTitle,
                Resources.DvChartDataSmartPanel.ChartSmartPanelShapeSeriesTitle, Resources.DvChartDataSmartPanel.SeriesGroups_16);
            DesignerActions.WizardStep sizeSeries = new DesignerActions.WizardStep(group, new ChartLegendSeriesGeneralPage(designer, designer.SelectedPlot.SizeLegendDesigner, true),
                Resources.DvChartDataSmartPanel.ChartSmartPanelSizeSeriesTitle,
                Resources.DvChartDataSmartPanel.ChartSmartPanelSizeSeriesTitle, Resources.DvChartDataSmartPanel.SeriesGroups_16);
            // The appearance step is listed for every template type that the converter handles.
            DesignerActions.WizardStep appearance = new DesignerActions.WizardStep(group, new ChartPlotAppearancePage(designer),
                string.Format(Resources.DvChartSmartPanel.ChartPlotPanelTitleFormat, Resources.DvChartSmartPanel.AppearancePageHeading),
                Resources.DvChartSmartPanel.AppearancePageHeading, Resources.DvChartHomeSmartPanel.Appearance_16);
            // The pointers and customLabels steps are listed only in the Gauge case.
            DesignerActions.WizardStep pointers = new DesignerActions.WizardStep(group, new ChartPlotPointersListPage(designer),
                string.Format(Resources.DvChartSmartPanel.ChartPlotPanelTitleFormat, Resources.DvChartSmartPanel.PlotDataFieldsPageHeading),
                Resources.DvChartSmartPanel.PlotDataFieldsPageHeading, Resources.DvChartHomeSmartPanel.Data_16);
            DesignerActions.WizardStep customLabels = new DesignerActions.WizardStep(group, new ChartPlotGaugeLabelsListPage(designer),
                string.Format(Resources.DvChartSmartPanel.ChartPlotPanelTitleFormat, Resources.DvChartSmartPanel.LabelsPageHeading),
                Resources.DvChartSmartPanel.LabelsPageHeading, Resources.DvChartDataSmartPanel.Values_PointLabels_16);
            DesignerActions.WizardStep overlays = new DesignerActions.WizardStep(group, new ChartPlotOverlaysListPage(designer),
                string.Format(Resources.DvChartSmartPanel.ChartPlotPanelTitleFormat, Resources.DvChartSmartPanel.PlotOverlaysPageHeading),
                Resources.DvChartSmartPanel.PlotOverlaysPageHeading, Resources.DvChartDataSmartPanel.Values_Style_16);

            // The lambda captures group and all the steps created above. Each case clears the list
            // and re-adds its subset, with general always first and appearance and overlays near
            // the end, so the list always reflects the latest template.
            Action<DvChartTemplateType> visibilityConverter = e =>
            {
                switch (e)
                {
                    // The line family lists all three legend steps, nine steps in total.
                    case DvChartTemplateType.Line:
                    case DvChartTemplateType.LineSmooth:
                    case DvChartTemplateType.RadarLine:
                        group.Steps.Clear();
                        group.Steps.Add(general);
                        group.Steps.Add(dataSeries);
                        group.Steps.Add(categoryGrouping);
                        group.Steps.Add(seriesGrouping);
                        group.Steps.Add(colorSeries);
                        group.Steps.Add(shapeSeries);
                        group.Steps.Add(sizeSeries);
                        group.Steps.Add(appearance);
                        group.Steps.Add(overlays);
                        break;
                    // Scatter types get color and shape steps but no size step, which gives eight
                    // steps.
                    case DvChartTemplateType.Scatter:
                    case DvChartTemplateType.RadarScatter:
                        group.Steps.Clear();
                        group.Steps.Add(general);
                        group.Steps.Add(dataSeries);
                        group.Steps.Add(categoryGrouping);
                        group.Steps.Add(seriesGrouping);
                        group.Steps.Add(colorSeries);
                        group.Steps.Add(shapeSeries);
                        group.Steps.Add(appearance);
                        group.Steps.Add(overlays);
                        break;
                    // These financial types drop series grouping and all legend steps, leaving
                    // five: general, data series, category grouping, appearance, overlays.
                    case DvChartTemplateType.Candlestick:
                    case DvChartTemplateType.HighLowClose:
                    case DvChartTemplateType.HighLowOpenClose:
                        group.Steps.Clear();
                        group.Steps.Add(general);
                        group.Steps.Add(dataSeries);
                        group.Steps.Add(categoryGrouping);
                        group.Steps.Add(appearance);
                        group.Steps.Add(overlays);
                        break;
                    // These types get the color legend step only, seven steps in total.
                    case DvChartTemplateType.Bar:
                    case DvChartTemplateType.BarPercent:
                    case DvChartTemplateType.BarStacked:
                    case DvChartTemplateType.Funnel:
                    case DvChartTemplateType.FunnelStacked:
                    case DvChartTemplateType.Gantt:
                    case DvChartTemplateType.Area:
                    case DvChartTemplateType.AreaPercent:
                    case DvChartTemplateType.AreaStacked:
                    case DvChartTemplateType.RadarArea:
                    case DvChartTemplateType.RangeArea:
                    case DvChartTemplateType.RangeBar:
                    case DvChartTemplateType.RangeColumn:
                    case DvChartTemplateType.Pie:
                    case DvChartTemplateType.PieStacked:
                    case DvChartTemplateType.Pyramid:
                    case DvChartTemplateType.PyramidStacked:
                    case DvChartTemplateType.Doughnut:
                    case DvChartTemplateType.DoughnutStacked:
                    case DvChartTemplateType.Column:
                    case DvChartTemplateType.ColumnPercent:
                    case DvChartTemplateType.ColumnStacked:
                    case DvChartTemplateType.Polar:
                    case DvChartTemplateType.PolarPercent:
                    case DvChartTemplateType.PolarStacked:
                    case DvChartTemplateType.Spiral:
                    case DvChartTemplateType.SpiralPercent:
                    case DvChartTemplateType.SpiralStacked:
                        group.Steps.Clear();
                        group.Steps.Add(general);
                        group.Steps.Add(dataSeries);
                        group.Steps.Add(categoryGrouping);
                        group.Steps.Add(seriesGrouping);
                        group.Steps.Add(colorSeries);
                        group.Steps.Add(appearance);
                        group.Steps.Add(overlays);
                        break;
                    // Bubble types get color and size steps but no shape step, which gives eight
                    // steps.
                    case DvChartTemplateType.Bubble:
                    case DvChartTemplateType.RadarBubble:
                        group.Steps.Clear();
                        group.Steps.Add(general);
                        group.Steps.Add(dataSeries);
                        group.Steps.Add(categoryGrouping);
                        group.Steps.Add(seriesGrouping);
                        group.Steps.Add(colorSeries);
                        group.Steps.Add(sizeSeries);
                        group.Steps.Add(appearance);
                        group.Steps.Add(overlays);
                        break;
                    // Gauge has its own set: general, ranges, appearance, pointers, custom labels
                    // and overlays, six steps with no grouping or legend steps.
                    case DvChartTemplateType.Gauge:
                        group.Steps.Clear();
                        group.Steps.Add(general);
                        group.Steps.Add(ranges);
                        group.Steps.Add(appearance);
                        group.Steps.Add(pointers);
                        group.Steps.Add(customLabels);
                        group.Steps.Add(overlays);
                        break;
                    // No Clear happens here. On the first call nothing has been added yet, so the
                    // group stays as its constructor made it; after a later template change, the
                    // previous template's steps stay listed.
                    default:
                        break;
                }
            };

            // The list is filled before the group is returned, so the caller receives the subset
            // for the current template.
            visibilityConverter(templateType);

            // Choosing another template on the general page rebuilds the step list in place on
            // this same group. The handler keeps the group and every step created above reachable
            // through the closure.
            plotPage.PlotTemplateChanged += (f, e) => visibilityConverter(e.SelectedTemplate);

            return group;
        }

        /// <summary>
        /// The current build method creates the designs panel.
        /// </summary>
        /// <param name="designer">DvChartDesigner</param>
        /// <returns   >DesignerActions.WizardGroup</returns>
        public static DesignerActions.WizardGroup BuildFiltersPanel(DvChartDesigner designer)
        {
            // Builds a panel with the filters step alone. Its title, heading and icon are the same
            // as those of the second step in BuildAppearancePanel.
            DesignerActions.WizardGroup wizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            DesignerActions.WizardStep userFiltersWizardStep = new DesignerActions.WizardStep(wizardGroup, new ChartDataFiltersPage(designer),
                string.Format(Resources.DvChartSmartPanel.CharGeneralPanelTitleFormat, Resources.DvChartHomeSmartPanel.ChartFiltersLabelTitle),
                Resources.DvChartHomeSmartPanel.ChartFiltersLabelTitle, Resources.CommonSmartPanel.Filters_16);

            wizardGroup.Steps.Add(userFiltersWizardStep);

            return wizardGroup;
        }

        /// <summary>
        /// The current build method creates the designs panel.
        /// </summary>
        /// <param name="designer">DvChartDesigner</param>
        /// <returns   >DesignerActions.WizardGroup</returns>
        public static DesignerActions.WizardGroup BuildPlotActionPanel(DvChartDesigner designer)
        {
            DesignerActions.WizardGroup wizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            // Precondition: designer.SelectedItem must be a DataSeriesDesigner, because the next
            // statement reads Component.Action from the cast result.
            DataSeriesDesigner dataSeries = designer.SelectedItem as DataSeriesDesigner;

            // This step uses the four-argument constructor: a single series-action title plus an
            // icon.
            DesignerActions.WizardStep navigation = new DesignerActions.WizardStep(wizardGroup, new ChartDataSeriesActionPage(designer, dataSeries.Component.Action),
                Resources.DvChartDataSmartPanel.ChartSmartPanelSeriesValuesActionTitle, Resources.CommonSmartPanel.Action_16);
            wizardGroup.Steps.Add(navigation);
            return wizardGroup;
        }

        /// <summary>
        /// Builds an action panel for one legend encoding. The type is passed in by the caller
        /// rather than read from the selection.
        /// </summary>
        public static DesignerActions.WizardGroup BuildEncodingActionPanel(DvChartDesigner designer, LegendType type)
        {
            DesignerActions.WizardGroup wizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            // The text is built by interpolation, not from a format resource, and the enum name is
            // written into it. For example, LegendType.Size gives "Chart Size Series - " followed
            // by PlotActionPageHeading, and the same text is passed twice.
            DesignerActions.WizardStep navigation = new DesignerActions.WizardStep(wizardGroup, new ChartPlotLegendActionPage(designer, type), $"Chart {type} Series - {Resources.DvChartSmartPanel.PlotActionPageHeading}",
                $"Chart {type} Series - {Resources.DvChartSmartPanel.PlotActionPageHeading}", Resources.TextBoxSmartPanel.Navigation_16);
            wizardGroup.Steps.Add(navigation);
            return wizardGroup;
        }

        /// <summary>
        /// The current build method creates the designs panel.
        /// </summary>
        /// <param name="designer">DvChartDesigner</param>
        /// <returns   >DesignerActions.WizardGroup</returns>
        public static DesignerActions.WizardGroup BuildOverlayChildSmartPanel(ChartPlotOverlaysListPage dataSmartPart, DvChartDesigner designer)
        {
            // Builds the child panel for one overlay in the overlays list page.
            DesignerActions.WizardGroup overlaysGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            // All three pages get the same dataSmartPart list page. The general and config steps
            // use tab labels, while the appearance step uses the page heading.
            overlaysGroup.Steps.Add(new DesignerActions.WizardStep(overlaysGroup, new ChartPlotOverlayGeneralPage(designer, dataSmartPart), Resources.DvChartSmartPanel.GeneralTabLabel));
            overlaysGroup.Steps.Add(new DesignerActions.WizardStep(overlaysGroup, new ChartPlotOverlayAppearancePage(designer, dataSmartPart), Resources.DvChartSmartPanel.AppearancePageHeading));
            overlaysGroup.Steps.Add(new DesignerActions.WizardStep(overlaysGroup, new ChartPlotOverlayConfigPage(designer, dataSmartPart), Resources.DvChartSmartPanel.ConfigTabLabel));

            return overlaysGroup;
        }

        /// <summary>
        /// Builds a one-step panel whose step has the same page type, title, heading and icon as
        /// the category grouping step in BuildPlotPanel.
        /// </summary>
        public static DesignerActions.WizardGroup BuildCategoryGroupingSmartPanel(DvChartDesigner designer)
        {
            DesignerActions.WizardGroup codeGroupingsWizardGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            codeGroupingsWizardGroup.Steps.Add(new DesignerActions.WizardStep(codeGroupingsWizardGroup, new ChartCategoryGroupingListPage(designer),
                string.Format(Resources.DvChartDataSmartPanel.ChartSmartPanelDataTitle, Resources.DvChartDataSmartPanel.ChartCategoryGroupsLabelTitle),
                Resources.DvChartDataSmartPanel.ChartCategoryGroupsLabelTitle, Resources.DvChartDataSmartPanel.CategoryGroups_16));

            return codeGroupingsWizardGroup;
        }

        /// <summary>
        /// Builds a one-step panel matching the series grouping step in BuildPlotPanel.
        /// </summary>
        public static DesignerActions.WizardGroup BuildSeriesGroupingSmartPanel(DvChartDesigner designer)
        {
            DesignerActions.WizardGroup seriesGroupingGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            seriesGroupingGroup.Steps.Add(new DesignerActions.WizardStep(seriesGroupingGroup, new ChartSeriesGroupingListPage(designer),
                string.Format(Resources.DvChartDataSmartPanel.ChartSmartPanelDataTitle, Resources.DvChartDataSmartPanel.ChartSeriesGroupsLabelTitle),
                Resources.DvChartDataSmartPanel.ChartSeriesGroupsLabelTitle, Resources.DvChartDataSmartPanel.SeriesGroups_16));

            return seriesGroupingGroup;
        }

        /// <summary>
        /// Builds the child panel for a category group: general, filters, sorting and data output.
        /// All four pages share the category list page that was passed in.
        /// </summary>
        public static DesignerActions.WizardGroup BuildCategoryGroupingChildSmartPanel(ChartCategoryGroupingListPage groupsSmartPart, DvChartDesigner designer)
        {
            DesignerActions.WizardGroup groupsCategoryGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            // The general step has the CategoryGroups_16 icon; the series child panel uses
            // SeriesGroups_16 for the same page class.
            groupsCategoryGroup.Steps.Add(new DesignerActions.WizardStep(groupsCategoryGroup, new ChartGroupsGeneralPage(designer, groupsSmartPart),
                Resources.DvChartDataSmartPanel.GeneralLabelTitle, Resources.DvChartDataSmartPanel.CategoryGroups_16));

            groupsCategoryGroup.Steps.Add(new DesignerActions.WizardStep(groupsCategoryGroup, new ChartGroupsFiltersPage(designer, groupsSmartPart),
                Resources.DvChartDataSmartPanel.ChartCategoryGroupsFiltersLabelTitle, Resources.CommonSmartPanel.Filters_16));

            groupsCategoryGroup.Steps.Add(new DesignerActions.WizardStep(groupsCategoryGroup, new ChartGroupsSortingPage(designer, groupsSmartPart),
                Resources.DvChartDataSmartPanel.ChartCategoryGroupsSortingLabelTitle, Resources.CommonSmartPanel.Sorting_16));

            groupsCategoryGroup.Steps.Add(new DesignerActions.WizardStep(groupsCategoryGroup, new ChartGroupsDataOutputPage(designer, groupsSmartPart),
                Resources.DvChartDataSmartPanel.ChartCategoryGroupsDataOutputLabelTitle, Resources.CommonSmartPanel.Data_Output_16));

            return groupsCategoryGroup;
        }

        /// <summary>
        /// Uses the same four page classes as the category child panel. Only the list page type,
        /// the label resources and the general step's icon differ.
        /// </summary>
        public static DesignerActions.WizardGroup BuildSeriesGroupingChildSmartPanel(ChartSeriesGroupingListPage groupsSmartPart, DvChartDesigner designer)
        {
            DesignerActions.WizardGroup groupsSeriesGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            groupsSeriesGroup.Steps.Add(new DesignerActions.WizardStep(groupsSeriesGroup, new ChartGroupsGeneralPage(designer, groupsSmartPart),
                Resources.DvChartDataSmartPanel.GeneralLabelTitle, Resources.DvChartDataSmartPanel.SeriesGroups_16));

            groupsSeriesGroup.Steps.Add(new DesignerActions.WizardStep(groupsSeriesGroup, new ChartGroupsFiltersPage(designer, groupsSmartPart),
                Resources.DvChartDataSmartPanel.ChartSeriesGroupsFiltersLabelTitle, Resources.CommonSmartPanel.Filters_16));

            groupsSeriesGroup.Steps.Add(new DesignerActions.WizardStep(groupsSeriesGroup, new ChartGroupsSortingPage(designer, groupsSmartPart),
                Resources.DvChartDataSmartPanel.ChartSeriesGroupsSortingLabelTitle, Resources.CommonSmartPanel.Sorting_16));

            groupsSeriesGroup.Steps.Add(new DesignerActions.WizardStep(groupsSeriesGroup, new ChartGroupsDataOutputPage(designer, groupsSmartPart),
                Resources.DvChartDataSmartPanel.ChartSeriesGroupsDataOutputLabelTitle, Resources.CommonSmartPanel.Data_Output_16));

            return groupsSeriesGroup;
        }

        /// <summary>
        /// Returns false only for Candlestick, HighLowClose and HighLowOpenClose. Every other
        /// value, including any not listed, returns true.
        /// </summary>
        internal static bool IsLabelsSupported(DvChartTemplateType templateType)
        {
            switch (templateType)
            {
                case DvChartTemplateType.Candlestick:
                case DvChartTemplateType.HighLowClose:
                case DvChartTemplateType.HighLowOpenClose:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only for these seven types. They are exactly the types for which
        /// BuildPlotPanel lists a shape or size legend step.
        /// </summary>
        internal static bool IsMarkersSupported(DvChartTemplateType templateType)
        {
            switch (templateType)
            {
                case DvChartTemplateType.Bubble:
                case DvChartTemplateType.Scatter:
                case DvChartTemplateType.Line:
                case DvChartTemplateType.LineSmooth:
                case DvChartTemplateType.RadarBubble:
                case DvChartTemplateType.RadarLine:
                case DvChartTemplateType.RadarScatter:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a single list step whose wording depends on whether the selected plot is a gauge.
        /// </summary>
        public static DesignerActions.WizardGroup BuildDataSeriesSmartPanel(DvChartDesigner designer)
        {
            DesignerActions.WizardGroup seriesSeriesGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);
            // The gauge check reads SelectedPlot.Component.Type, a PlotType, not the resolved
            // template type. The chosen title fills ChartSmartPanelDataTitle and also labels the
            // step, for example RangesPageHeading with the Ranges_16 icon for a gauge.
            var title = designer.SelectedPlot.Component.Type == PlotType.Gauge ? Resources.DvChartSmartPanel.RangesPageHeading : Resources.DvChartDataSmartPanel.ChartSmartPanelSeriesValuesTitle;
            var bitmap = designer.SelectedPlot.Component.Type == PlotType.Gauge ? Resources.DvChartHomeSmartPanel.Ranges_16 : Resources.DvChartDataSmartPanel.Values_16;

            seriesSeriesGroup.Steps.Add(new DesignerActions.WizardStep(seriesSeriesGroup, new ChartPlotDataSeriesListPage(designer),
                string.Format(Resources.DvChartDataSmartPanel.ChartSmartPanelDataTitle, title), title, bitmap));

            return seriesSeriesGroup;
        }

        /// <summary>
        /// Builds the child panel for one data series. The values and style steps always come
        /// first, then optional markers and labels, then action and data output.
        /// </summary>
        public static DesignerActions.WizardGroup BuildSeriesValuesChildSmartPanel(ChartPlotDataSeriesListPage seriesSmartPart, DvChartDesigner designer)
        {
            DesignerActions.WizardGroup seriesValuesGroup = new DesignerActions.WizardGroup(null, null, designer.ReportItem.Site);

            seriesValuesGroup.Steps.Add(new DesignerActions.WizardStep(seriesValuesGroup, new ChartDataSeriesValuesPage(designer, seriesSmartPart),
                Resources.DvChartDataSmartPanel.ChartSmartPanelSeriesValuesValuesTitle, Resources.DvChartDataSmartPanel.Values_16));

            seriesValuesGroup.Steps.Add(new DesignerActions.WizardStep(seriesValuesGroup, new ChartDataSeriesValuesStylePage(designer, seriesSmartPart),
                Resources.DvChartDataSmartPanel.ChartSmartPanelSeriesValuesStyleTitle, Resources.DvChartDataSmartPanel.Values_Style_16));

            // The template is resolved once, when the panel is built, and nothing here subscribes
            // to template changes. The optional steps therefore match the template at the time of
            // the call.
            DvChartTemplateType templateType = TemplateManager.ResolveCurrentTemplateType(designer);

            // Markers are added only for the seven types accepted by IsMarkersSupported.
            if (DvChartSmartPanelBuilder.IsMarkersSupported(templateType))
            {
                seriesValuesGroup.Steps.Add(new DesignerActions.WizardStep(seriesValuesGroup, new ChartDataSeriesMarkersPage(designer, seriesSmartPart),
                    Resources.DvChartDataSmartPanel.ChartSmartPanelSeriesValuesMarkersTitle, Resources.DvChartDataSmartPanel.Values_DataMarkers_16));
            }

            // Only Gauge skips the labels step. Worked counts: Column gives five steps (values,
            // style, labels, action, data output), Line gives six, and Gauge gives four.
            if (templateType != DvChartTemplateType.Gauge)
            {
                seriesValuesGroup.Steps.Add(new DesignerActions.WizardStep(seriesValuesGroup, new ChartDataSeriesLabelsPage(designer, seriesSmartPart),
                    Resources.DvChartDataSmartPanel.ChartSmartPanelSeriesValuesLablesTitle, Resources.DvChartDataSmartPanel.Values_PointLabels_16));
            }

            // The action and data output steps are added for every template and always come last.
            seriesValuesGroup.Steps.Add(new DesignerActions.WizardStep(seriesValuesGroup, new ChartPlotDataSeriesValuesActionPage(designer, seriesSmartPart),
                Resources.DvChartDataSmartPanel.ChartSmartPanelSeriesValuesActionTitle, Resources.CommonSmartPanel.Action_16));

            seriesValuesGroup.Steps.Add(new DesignerActions.WizardStep(seriesValuesGroup, new ChartDataSeriesDataOutputPage(designer, seriesSmartPart),
                Resources.DvChartDataSmartPanel.ChartSmartPanelSeriesValuesDataOutputTitle, Resources.CommonSmartPanel.Data_Output_16));

            return seriesValuesGroup;
        }
    }
}
