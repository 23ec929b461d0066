/*
 * Shows four padding editors arranged in a cross: top centered, left and right at the edges of one
 * row, and bottom centered below that row. One constructor binds the editors to a StyleDesigner's
 * Padding sub-designer. In that mode each validated edit rebuilds a whole PaddingDesigner from all
 * four editors and assigns it through the style's PaddingProperty. The other constructor binds the
 * editors directly to a chart padding designer's PaddingTop, PaddingBottom, PaddingLeft and
 * PaddingRight properties. The layout is recomputed on every resize, and the control's height is
 * set to fit the editors.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using ESC = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Report;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using SE = System.Exception;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class PaddingEditControl : DesignerActionContainer
    {
        /// <summary>
        /// Runs once for the type, before any instance exists, calling InjectTo for the resource
        /// class that supplies the four editor labels.
        /// </summary>
        static PaddingEditControl()
        {
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(Resources.SmartPanels.Report));
        }

        /// <summary>
        /// Only _styleDesigner is set here; _paddingDesignerEx stays null.
        /// </summary>
        public PaddingEditControl(IServiceProvider provider, StyleDesigner styleDesigner)
            : base(provider, false)
        {
            _styleDesigner = styleDesigner;

            initWithStyleDesigner(provider);
        }

        /// <summary>
        /// Only _paddingDesignerEx is set here, so OnUiValidated never writes anything for this
        /// mode.
        /// </summary>
        public PaddingEditControl(IServiceProvider provider, DvChart.PaddingDesigner paddingDesigner)
            : base(provider, false)
        {
            _paddingDesignerEx = paddingDesigner;

            initWithPaddingDesigner(provider);
        }
        /// <summary>
        /// Requires _styleDesigner to be non-null, which is why it is called from the StyleDesigner
        /// constructor.
        /// </summary>
        public void initWithStyleDesigner(IServiceProvider provider)
        {
            PaddingDesigner? paddingDesigner = _styleDesigner.Padding;

            // Each editor binds by property name to the Padding sub-designer and also receives the
            // style designer with "Padding". Its Validated event triggers a rebuild of the whole
            // padding value.
            _topPaddingEditor = new TypedValueEditor(provider, LayoutStyle.LabelAbove, ESC.TopPadding, paddingDesigner, paddingDesigner.TopProperty.Name, _styleDesigner, "Padding");
            _topPaddingEditor.Validated += OnUiValidated;

            _bottomPaddingEditor = new TypedValueEditor(provider, LayoutStyle.LabelAbove, ESC.BottomPadding, paddingDesigner, paddingDesigner.BottomProperty.Name, _styleDesigner, "Padding");
            _bottomPaddingEditor.Validated += OnUiValidated;

            _leftPaddingEditor = new TypedValueEditor(provider, LayoutStyle.LabelAbove, ESC.LeftPadding, paddingDesigner, paddingDesigner.LeftProperty.Name, _styleDesigner, "Padding");
            _leftPaddingEditor.Validated += OnUiValidated;

            _rightPaddingEditor = new TypedValueEditor(provider, LayoutStyle.LabelAbove, ESC.RightPadding, paddingDesigner, paddingDesigner.RightProperty.Name, _styleDesigner, "Padding");
            _rightPaddingEditor.Validated += OnUiValidated;

            // подключить редакторы
            Controls.Add(_topPaddingEditor);
            Controls.Add(_leftPaddingEditor);
            Controls.Add(_rightPaddingEditor);
            Controls.Add(_bottomPaddingEditor);

            // упорядочить расположение редакторов
            ArrangeItems();
        }

        /// <summary>
        /// No Validated handlers are attached in this mode, so edits travel only through each
        /// ComponentProperty binding.
        /// </summary>
        public void initWithPaddingDesigner(IServiceProvider provider)
        {
            ComponentProperty topPadding = ComponentProperty.Create(_paddingDesignerEx, "PaddingTop");
            ComponentProperty bottomPadding = ComponentProperty.Create(_paddingDesignerEx, "PaddingBottom");
            ComponentProperty leftPadding = ComponentProperty.Create(_paddingDesignerEx, "PaddingLeft");
            ComponentProperty rightPadding = ComponentProperty.Create(_paddingDesignerEx, "PaddingRight");

            _topPaddingEditor = new TypedValueEditor(provider, LayoutStyle.LabelAbove, ESC.TopPadding, topPadding);
            _bottomPaddingEditor = new TypedValueEditor(provider, LayoutStyle.LabelAbove, ESC.BottomPadding, bottomPadding);
            _leftPaddingEditor = new TypedValueEditor(provider, LayoutStyle.LabelAbove, ESC.LeftPadding, leftPadding);
            _rightPaddingEditor = new TypedValueEditor(provider, LayoutStyle.LabelAbove, ESC.RightPadding, rightPadding);

            // подключить редакторы
            Controls.Add(_topPaddingEditor);
            Controls.Add(_leftPaddingEditor);
            Controls.Add(_rightPaddingEditor);
            Controls.Add(_bottomPaddingEditor);

            // упорядочить расположение редакторов
            ArrangeItems();
        }
        /// <summary>
        /// With Width 300, the top editor is 100 wide at Left 100, the left editor sits at 0, and
        /// the right editor at 200. The bottom editor is placed under the left/right row at Left
        /// 100. Integer division means Width 301 still gives 100-wide editors, with the right one
        /// at 201. Editor heights are not changed here.
        /// </summary>
        private void ArrangeItems()
        {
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

            // изменить высоту контейнера так, чтобы вместились все редакторы
            Height = _bottomPaddingEditor.Bottom;
        }

        /// <summary>
        /// Setting Height inside ArrangeItems can raise another resize. That pass computes the same
        /// positions and height, because these depend on Width and the editor heights only.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // упорядочить расположение редакторов
            ArrangeItems();
        }

        /// <summary>
        /// A validation on any one editor rebuilds the padding from all four editors' current
        /// expressions. Errors are shown on the editor that raised the event, using
        /// IErrorMessageProvider text when that service exists and the exception message otherwise.
        /// </summary>
        private void OnUiValidated(object? sender, EventArgs e)
        {
            var editor = sender as TypedValueEditor;

            if (editor is null)
            {
                return;
            }

            try
            {
                if (_styleDesigner != null)
                {
                    // The argument order is left, right, top, bottom, which differs from the order
                    // of the editor fields.
                    var paddingDesigner = new PaddingDesigner(
                        _leftPaddingEditor.ValueAsExpression,
                        _rightPaddingEditor.ValueAsExpression,
                        _topPaddingEditor.ValueAsExpression,
                        _bottomPaddingEditor.ValueAsExpression);

                    _styleDesigner.PaddingProperty.SetValue(_styleDesigner, paddingDesigner);
                }
            }
            catch (SE ex)
            {
                var errorMessageProvider = ServiceProvider.GetService(typeof(IErrorMessageProvider)) as IErrorMessageProvider;
                ((IPresenter)editor).SetErrorMessage(errorMessageProvider != null ? errorMessageProvider.GetErrorMessage(ex) : ex.Message);
            }
        }

        private TypedValueEditor? _topPaddingEditor;
        private TypedValueEditor? _bottomPaddingEditor;
        private TypedValueEditor? _leftPaddingEditor;
        private TypedValueEditor? _rightPaddingEditor;
        /// <summary>
        /// Exactly one of _styleDesigner and _paddingDesignerEx is non-null, depending on which
        /// constructor ran.
        /// </summary>
        private StyleDesigner? _styleDesigner;
        private DvChart.PaddingDesigner? _paddingDesignerEx;
   }
}
