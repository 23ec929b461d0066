/*
 * A panel section that shows a heading and two editors for the report's style sheet: its Source
 * and its Value. The Value editor's property is registered for update notification on the Source
 * property. DoLayout stacks the three controls vertically and caches the resulting size. OnLayout
 * clears that cache, and ILayoutElement.GetDesiredSize returns it, computing the layout first if
 * it is stale.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Represents the panel section that edits the source and value of the report's style sheet.
    /// </summary>
    internal sealed class StyleSheetEditor : ReportPageBase, ILayoutElement
    {
        /// <summary>
        /// Size.Empty marks the layout as stale. DoLayout recomputes only in that case and
        /// otherwise returns this stored value.
        /// </summary>
        private Size _cachedLayoutSize;
        /// <summary>
        /// DoLayout does nothing while this is false, so a layout pass raised before or during
        /// InitializeComponent never reaches controls that are not yet created, and it returns
        /// Size.Empty.
        /// </summary>
        private bool _isInitialized;
        private ControlGroupHeadingLabel _editorLabel;
        private TypedValueEditor _typedValueStyleSheetSource;
        private TypedValueEditor _typedValueStyleSheetValue;

        public StyleSheetEditor(ReportDesigner designer)
            : base(designer, true)
        {
            _cachedLayoutSize = Size.Empty;
            InitializeComponent();
        }

        /// <summary>
        /// Initializes all controls.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;
            _editorLabel = new ControlGroupHeadingLabel(ServiceProvider);
            _typedValueStyleSheetSource = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.StyleSheetSource, ReportDesigner.StyleSheet, "Source");
            var supportingConnectionString = ComponentProperty.Create(ReportDesigner.StyleSheet, "Value");
            supportingConnectionString.AddComponentUpdateNotification(ReportDesigner.StyleSheet, ReportDesigner.StyleSheet.GetProperties()["Source"]);
            _typedValueStyleSheetValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.StyleSheetValue, supportingConnectionString);

            using (SuspendLayoutTransaction.Create(this))
            {
                _editorLabel.Text = CommonSmartPanel.StyleSheetSection;
                _typedValueStyleSheetSource.Indentions = 1;
                _typedValueStyleSheetValue.Indentions = 1;
                Controls.Add(_editorLabel);
                Controls.Add(_typedValueStyleSheetSource);
                Controls.Add(_typedValueStyleSheetValue);
            }
            _isInitialized = true;
        }

        /// <summary>
        /// Resets cached layout size and performs layout.
        /// </summary>
        /// <param name="args">An instance of the <see cref="LayoutEventArgs"/> class.</param>
        protected override void OnLayout(LayoutEventArgs args)
        {
            // Every layout pass clears the cache after the base layout runs, so DoLayout
            // recomputes the positions for the current width.
            base.OnLayout(args);
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Stacks the heading, the Source editor and the Value editor top to bottom. Only X, Y and
        /// Width are set, so each control keeps its own height, and the next control starts at the
        /// previous one's Bottom plus the gap LayoutUtils gives for that pair. For example, a
        /// heading ending at 20 with a gap of 6 places the Source editor at 26.
        /// </summary>
        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        // get a nice start point
                        var indention = LayoutUtils.GetIndention(ControlRendering, _editorLabel);
                        // The heading spans ClientSize.Width less its indention, while the editors
                        // below use Width less theirs.
                        var columnSize = ClientSize.Width - indention;
                        var columnPosition = 0;
                        // label for the style sheet section
                        _editorLabel.SetBounds(indention, columnPosition, columnSize, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        var gap = LayoutUtils.GetGap(ControlRendering, _editorLabel, _typedValueStyleSheetSource);
                        columnPosition = _editorLabel.Bottom + gap;
                        indention = LayoutUtils.GetIndention(ControlRendering, _typedValueStyleSheetSource);
                        // Source editor
                        _typedValueStyleSheetSource.SetBounds(indention, columnPosition, Width - indention, 0,
                                                             BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        gap = LayoutUtils.GetGap(ControlRendering, _typedValueStyleSheetSource, _typedValueStyleSheetValue);
                        columnPosition = _typedValueStyleSheetSource.Bottom + gap;
                        indention = LayoutUtils.GetIndention(ControlRendering, _typedValueStyleSheetValue);
                        // Value editor
                        _typedValueStyleSheetValue.SetBounds(indention, columnPosition, Width - indention, 0,
                                                             BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        // The resulting width is the panel's Width, and the height ends at the
                        // bottom of the Value editor.
                        _cachedLayoutSize = new Size(Width, _typedValueStyleSheetValue.Bottom);
                    }
                }
            }
            return _cachedLayoutSize;
        }

        #region ILayoutElement Members

        /// <summary>
        /// Gets a desired size of an object.
        /// </summary>
        /// <param name="constraint">A constraint size to check.</param>
        /// <returns></returns>
        Size ILayoutElement.GetDesiredSize(Size constraint)
        {
            // The constraint is ignored. The result is the cached layout size, computed now if it
            // is stale, or Size.Empty before initialization.
            return DoLayout();
        }

        #endregion

    }
}
