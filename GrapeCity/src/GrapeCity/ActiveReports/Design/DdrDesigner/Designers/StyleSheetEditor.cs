/*
 * Builds the style sheet section of a report settings page: a heading label above two label-above
 * value editors, one bound to the report style sheet's Source property and one to its Value. The
 * Value editor's property is also registered for update notification from the style sheet's Source
 * property. Controls are created and added once in the constructor, inside a layout transaction.
 * Each layout pass stacks them top to bottom using indents and gaps from the current control
 * rendering, and caches the resulting size, which GetDesiredSize returns.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GCLayoutUtils = GrapeCity.ActiveReports.Design.Controls.LayoutUtils;
using GCLayoutTransaction = GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class StyleSheetEditor : ReportPageBase, ILayoutElement
    {
        ControlGroupHeadingLabel _editorLabel;
        TypedValueEditor _typedValueStyleSheetSource;
        TypedValueEditor _typedValueStyleSheetValue;

        /// <summary>
        /// DoLayout does nothing while this is false, so layout events raised while the controls
        /// are being created and added never position unassigned fields.
        /// </summary>
        bool _isInitialized = false;
        private Size _cachedLayoutSize = Size.Empty;

        public StyleSheetEditor(ReportDesigner reportDesigner)
            : base(reportDesigner, true)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _isInitialized = false;
            _editorLabel = new ControlGroupHeadingLabel(ServiceProvider);
            _typedValueStyleSheetSource = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                ReportSmartPanel.StyleSheetSource, ReportDesigner.StyleSheet, "Source");

            ComponentProperty componentProperty = ComponentProperty.Create(ReportDesigner.StyleSheet, "Value");
            componentProperty.AddComponentUpdateNotification(ReportDesigner.StyleSheet, ReportDesigner.StyleSheet.GetProperties()["Source"]);
            _typedValueStyleSheetValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                ReportSmartPanel.StyleSheetValue, componentProperty);

            using (GCLayoutTransaction.Create(this))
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

        protected override void OnLayout(LayoutEventArgs a)
        {
            base.OnLayout(a);
            // Clearing the cache makes every layout event recompute positions, while
            // GetDesiredSize calls between layouts reuse the last size.
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        Size DoLayout()
        {
            if (_isInitialized)
            {

                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new GCLayoutTransaction(this, true))
                    {
                        int indention = GCLayoutUtils.GetIndention(ControlRendering, _editorLabel);
                        // Despite its name, editorX is the label's width: the client width minus
                        // the label's indent.
                        int editorX = ClientSize.Width - indention;
                        int editorY = 0;
                        _editorLabel.SetBounds(indention, editorY, editorX, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        int gap = GCLayoutUtils.GetGap(ControlRendering, _editorLabel, _typedValueStyleSheetSource);
                        editorY = _editorLabel.Bottom + gap;
                        indention = GCLayoutUtils.GetIndention(ControlRendering, _typedValueStyleSheetSource);
                        _typedValueStyleSheetSource.SetBounds(indention, editorY, Width - indention, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        gap = GCLayoutUtils.GetGap(ControlRendering, _typedValueStyleSheetSource, _typedValueStyleSheetValue);
                        editorY = _typedValueStyleSheetSource.Bottom + gap;
                        indention = GCLayoutUtils.GetIndention(ControlRendering, _typedValueStyleSheetValue);
                        _typedValueStyleSheetValue.SetBounds(indention, editorY, Width - indention, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        // Only X, Y and Width were set, so heights come from the controls
                        // themselves; the desired height is the last editor's bottom edge, for
                        // example 20 + 4 + 40 + 4 + 40 = 108 with those heights and gaps.
                        _cachedLayoutSize = new Size(Width, _typedValueStyleSheetValue.Bottom);
                    }
                }
            }

            // Before initialization this returns Size.Empty.
            return _cachedLayoutSize;
        }

        Size ILayoutElement.GetDesiredSize(Size availableSize)
        {
            return DoLayout();
        }
    }

}
