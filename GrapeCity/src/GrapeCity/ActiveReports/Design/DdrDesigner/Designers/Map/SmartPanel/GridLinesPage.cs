/*
 * Builds the page for one kind of viewport grid line, meridians or parallels, as chosen when the
 * page is constructed. Most editors target either the grid-lines designer's own properties or its
 * Style object through shared style keys. The font editor is built directly on that Style. The
 * controls are stacked with the line settings and the font settings each grouped under a captioned
 * category.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    internal static partial class ViewportPages
    {
        public class GridLinesPage : ItemBasePage<ViewportDesigner.GridLinesDesigner>
        {
            /// <summary>
            /// Fixed for the page's lifetime; it only decides the wording of the hide checkbox, not
            /// which property it edits.
            /// </summary>
            private readonly GridLineTypes _gridLineType;

            public GridLinesPage(IServiceProvider serviceProvider, GridLineTypes gridLineType) : base(serviceProvider, "GridLines_Panel")
            {
                _gridLineType = gridLineType;
            }

            protected override void InitializeControls(Control.ControlCollection container, ViewportDesigner.GridLinesDesigner designer)
            {
                // Only Meridians picks the meridians text; any other value, including Paralells,
                // shows the parallels text.
                string hiddenPropertyLabel = _gridLineType == GridLineTypes.Meridians ? Resources.MapSmartPanel.ViewportGridlinesHideMeridiansLabel : Resources.MapSmartPanel.ViewportGridlinesHideParallelsLabel;
                TypedValueEditor hiddenEditor = CreateEditor(hiddenPropertyLabel, designer, designer.HiddenProperty.Name);
                TypedValueEditor intervalEditor = CreateEditor(Resources.MapSmartPanel.ViewportGridlinesIntervalLabel, designer, designer.IntervalProperty.Name);
                // Line style, width and color are edited as border style entries, so they go
                // through the Style object by style key rather than through designer properties.
                TypedValueEditor lineStyleEditor = CreateEditor(Resources.MapSmartPanel.ViewportGridlinesLineStyleLabel, designer.Style, Styles.BorderStyle);
                TypedValueEditor lineWidthEditor = CreateEditor(Resources.MapSmartPanel.ViewportGridlinesLineWidthLabel, designer.Style, Styles.BorderWidth);
                TypedValueEditor lineColorEditor = CreateEditor(Resources.MapSmartPanel.ViewportGridlinesLineColorLabel, designer.Style, Styles.BorderColor);
                TypedValueEditor showLabelsEditor = CreateEditor(Resources.MapSmartPanel.ViewportGridlinesShowLabelsLabel, designer, designer.ShowLabelsProperty.Name);
                TypedValueEditor labelFormatEditor = CreateEditor(Resources.MapSmartPanel.ViewportGridlinesLabelsFormatLabel, designer.Style, Styles.Format);
                TypedValueEditor labelPositionEditor = CreateEditor(Resources.MapSmartPanel.ViewportGridlinesLabelsPositionLabel, designer, designer.LabelPositionProperty.Name);
                // The font editor is created directly rather than through CreateEditor, and it
                // edits the whole Style object instead of one named property.
                StyleFontEditor labelFontEditor = new StyleFontEditor(ServiceProvider, designer.Style);
                var stack = Stack(
                    hiddenEditor,
                    intervalEditor,
                    Category(
                        Resources.MapSmartPanel.ViewportGridlinesLineGroup,
                        Grid(new[,]
                        {
                            { lineStyleEditor, lineWidthEditor }
                        }, false),
                        lineColorEditor
                    ),
                    showLabelsEditor,
                    Grid(new[,]
                    {
                        { labelFormatEditor, labelPositionEditor }
                    }, false),
                    Category(
                        Resources.MapSmartPanel.ViewportGridlinesFontGroup,
                        labelFontEditor
                    )
                );
                // Scrolling keeps the lower categories reachable when the page is shorter than the
                // stack.
                AutoScroll = true;
                Controls.Add(stack);
            }
        }
    }
}
