/*
 * Lays out a heading label and two editors, for the style sheet Source and Value of a report
 * designer, in a vertical stack. All three controls are created and added once in
 * InitializeComponent. DoLayout positions them and caches the resulting size. OnLayout clears that
 * cache before recomputing, and GetDesiredSize reuses the cached size when it is present.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    sealed class StyleSheetEditor : ReportPageBase, ILayoutElement
    {
        private ControlGroupHeadingLabel _editorLabel;
        private TypedValueEditor _typedValueStyleSheetSource;
        private TypedValueEditor _typedValueStyleSheetValue;

        /// <summary>
        /// Stays false while the child controls are being built, so a layout triggered in that
        /// window returns Size.Empty instead of touching null fields.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Size.Empty means the layout must be recomputed. A non-empty value is returned as is by
        /// GetDesiredSize.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty;

        public StyleSheetEditor(ReportDesigner reportDesigner)
            : base(reportDesigner, true)
        {
            InitializeComponent();
        }
        void InitializeComponent()
        {
            _isInitialized = false;
            _editorLabel = new ControlGroupHeadingLabel(ServiceProvider);
            _typedValueStyleSheetSource = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Report.StyleSheetSource, ReportDesigner.StyleSheet, "Source");
            var valueProperty = ComponentProperty.Create(ReportDesigner.StyleSheet, "Value");
            valueProperty.AddComponentUpdateNotification(ReportDesigner.StyleSheet, ReportDesigner.StyleSheet.GetProperties()["Source"]);
            _typedValueStyleSheetValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Report.StyleSheetValue, valueProperty);
            using (SuspendLayoutTransaction.Create(this))
            {
                _editorLabel.Text = Common.StyleSheetSection;
                _typedValueStyleSheetSource.Indentions = 1;
                _typedValueStyleSheetValue.Indentions = 1;
                Controls.Add(_editorLabel);
                Controls.Add(_typedValueStyleSheetSource);
                Controls.Add(_typedValueStyleSheetValue);
            }
            _isInitialized = true;
        }
        /// <summary>
        /// The cache is cleared before DoLayout, or the early return for a non-empty cache would
        /// keep stale positions after a resize.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Each control is placed below the previous one's Bottom plus the gap the renderer
        /// reports. Height is never specified, so each control keeps its own height. The cached
        /// size is this control's Width by the Value editor's Bottom; for example, a Value editor
        /// ending at y 120 gives Width by 120.
        /// </summary>
        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedLayoutSize.IsEmpty)
                {
                    using (var transaction = new SuspendLayoutTransaction(this, true))
                    {
                        var indention = LayoutUtils.GetIndention(ControlRendering, _editorLabel);
                        // The label's width is based on ClientSize, while both editors below use
                        // Width.
                        var width = ClientSize.Width - indention;
                        var gap = 0;
                        _editorLabel.SetBounds(indention, 0, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        gap = LayoutUtils.GetGap(ControlRendering, _editorLabel, _typedValueStyleSheetSource);

                        var y = _editorLabel.Bottom + gap;
                        indention = LayoutUtils.GetIndention(ControlRendering, _typedValueStyleSheetSource);
                        _typedValueStyleSheetSource.SetBounds(indention, y, Width - indention, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        gap = LayoutUtils.GetGap(ControlRendering, _typedValueStyleSheetSource, _typedValueStyleSheetValue);
                        y = _typedValueStyleSheetSource.Bottom + gap;
                        indention = LayoutUtils.GetIndention(ControlRendering, _typedValueStyleSheetValue);
                        _typedValueStyleSheetValue.SetBounds(indention, y, Width - indention, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        _cachedLayoutSize = new Size(Width, _typedValueStyleSheetValue.Bottom);
                    }
                }
            }
            return _cachedLayoutSize;
        }
        #region ILayoutElement Members

        /// <summary>
        /// Ignores availableSize; the desired size comes only from the current width and the cache.
        /// </summary>
        Size ILayoutElement.GetDesiredSize(Size availableSize)
        {
            return DoLayout();
        }
        #endregion
    }
}
