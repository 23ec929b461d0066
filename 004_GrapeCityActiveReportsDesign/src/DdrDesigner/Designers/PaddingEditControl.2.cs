/*
 * Edits the four sides of a padding value with four TypedValueEditor children laid out as a
 * diamond: top centred, left and right on one row, and bottom centred below. The StyleDesigner
 * constructor binds the editors to its Padding and handles their Validated events, so an edit to
 * any side rebuilds and writes the whole padding. The DvChart.PaddingDesigner constructor binds
 * each editor straight to a named property and adds no handler. Both paths add the editors and
 * then call ArrangeItems, which also runs on every resize.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed partial class PaddingEditControl : DesignerActionContainer
    {
        /// <summary>
        /// Runs once before the class is first used, so InjectTo is called for ReportSmartPanel
        /// before any constructor reads its padding label strings.
        /// </summary>
        static PaddingEditControl()
        {
            EmbeddedResourceManager.InjectTo(typeof(ReportSmartPanel));
        }

        public PaddingEditControl(IServiceProvider serviceProvider, StyleDesigner styleDesigner)
            : base(serviceProvider, false)
        {
            // Assigned before init because initWithStyleDesigner reads _styleDesigner.Padding, and
            // OnUiValidated writes back only when this field is non-null.
            _styleDesigner = styleDesigner;
            initWithStyleDesigner(serviceProvider);
        }

        public PaddingEditControl(IServiceProvider serviceProvider, DvChart.PaddingDesigner pad)
            : base(serviceProvider, false)
        {
            // Only _paddingDesignerEx is set on this path; _styleDesigner stays null.
            _paddingDesignerEx = pad;
            initWithPaddingDesigner(serviceProvider);
        }

        public void initWithStyleDesigner(IServiceProvider serviceProvider)
        {
            PaddingDesigner paddingDesigner = _styleDesigner.Padding;
            // Each editor gets its side's property name from the shared PaddingDesigner, plus the
            // style designer and the "Padding" name, and all four share OnUiValidated.
            _topPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.TopPadding, paddingDesigner, paddingDesigner.TopProperty.Name, _styleDesigner, "Padding");
            _topPaddingEditor.Validated += OnUiValidated;

            _bottomPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.BottomPadding, paddingDesigner, paddingDesigner.BottomProperty.Name, _styleDesigner, "Padding");
            _bottomPaddingEditor.Validated += OnUiValidated;

            _leftPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.LeftPadding, paddingDesigner, paddingDesigner.LeftProperty.Name, _styleDesigner, "Padding");
            _leftPaddingEditor.Validated += OnUiValidated;

            _rightPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.RightPadding, paddingDesigner, paddingDesigner.RightProperty.Name, _styleDesigner, "Padding");
            _rightPaddingEditor.Validated += OnUiValidated;

            Controls.Add(_topPaddingEditor);
            Controls.Add(_leftPaddingEditor);
            Controls.Add(_rightPaddingEditor);
            Controls.Add(_bottomPaddingEditor);
            ArrangeItems();
        }

        public void initWithPaddingDesigner(IServiceProvider serviceProvider)
        {
            // The chart padding designer's properties are looked up by these name strings.
            var propAbove = ComponentProperty.Create(_paddingDesignerEx, "PaddingTop");
            var propBelow = ComponentProperty.Create(_paddingDesignerEx, "PaddingBottom");
            var propLeft = ComponentProperty.Create(_paddingDesignerEx, "PaddingLeft");
            var propRight = ComponentProperty.Create(_paddingDesignerEx, "PaddingRight");

            // These editors get no Validated handler, so OnUiValidated's write-back and error
            // display never run for them.
            _topPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.TopPadding, propAbove);
            _bottomPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.BottomPadding, propBelow);
            _leftPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.LeftPadding, propLeft);
            _rightPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.RightPadding, propRight);

            Controls.Add(_topPaddingEditor);
            Controls.Add(_leftPaddingEditor);
            Controls.Add(_rightPaddingEditor);
            Controls.Add(_bottomPaddingEditor);
            ArrangeItems();
        }

        private void ArrangeItems()
        {
            // For example, with Width 300 the top editor is 100 wide at x 100, left is 100 wide at
            // x 0 on the next row, right matches left's width at x 200, and bottom sits under that
            // row at x 100.
            _topPaddingEditor.Top = 0;
            _topPaddingEditor.Width = Width / 3;
            _topPaddingEditor.Left = (Width - _topPaddingEditor.Width) / 2;

            _leftPaddingEditor.Left = 0;
            _leftPaddingEditor.Width = Width / 3;
            _leftPaddingEditor.Top = _topPaddingEditor.Bottom;

            _rightPaddingEditor.Top = _leftPaddingEditor.Top;
            _rightPaddingEditor.Width = _leftPaddingEditor.Width;
            _rightPaddingEditor.Left = Width - _rightPaddingEditor.Width;

            _bottomPaddingEditor.Left = _topPaddingEditor.Left;
            _bottomPaddingEditor.Top = _leftPaddingEditor.Bottom;
            _bottomPaddingEditor.Width = _topPaddingEditor.Width;

            // Only positions and widths are set, so each editor keeps its own height, and the
            // control's height is made just tall enough for the bottom editor.
            Height = _bottomPaddingEditor.Bottom;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }

        private void OnUiValidated(object sender, EventArgs e)
        {
            var target = sender as TypedValueEditor;
            if (target == null) return;

            try
            {
                if (_styleDesigner != null)
                {
                    // All four current values are read, not just the edited side, and a new
                    // PaddingDesigner replaces the whole padding through PaddingProperty. The
                    // argument order is left, right, top, bottom.
                    var pd = new PaddingDesigner(_leftPaddingEditor.ValueAsExpression, _rightPaddingEditor.ValueAsExpression, _topPaddingEditor.ValueAsExpression, _bottomPaddingEditor.ValueAsExpression);
                    _styleDesigner.PaddingProperty.SetValue(_styleDesigner, pd);
                }
            }
            catch (Exception ex)
            {
                // A registered IErrorMessageProvider formats the failure; without one, the raw
                // exception message is shown on the editor that raised the event.
                var provider = ServiceProvider.GetService(typeof(IErrorMessageProvider)) as IErrorMessageProvider;
                target.SetErrorMessage(provider != null ? provider.GetErrorMessage(ex) : ex.Message);
            }
        }
    }
}
