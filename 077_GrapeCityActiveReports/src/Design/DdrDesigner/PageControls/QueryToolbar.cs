/*
 * Shows a 32-pixel query toolbar with the text "Query" painted at the left. On the right it holds
 * a separator, a hidden wait animation and three buttons: design, validate and expression editor.
 * The design button is shown only when design support was enabled at construction. Owners reach
 * the buttons through the exposed items and use ShowWaitImage to toggle the animation.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.PageControls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using System.Windows.Forms;

    internal sealed class QueryToolbar : ToolbarEx, ILayoutElement
    {
        private readonly bool _designSupport;
        private ToolbarButton _validateButton;
        private ToolbarButton _buildExpressionButton;
        private ToolbarAnimatedImageItem _waitImageItem;
        private ToolbarButton _designButton;

        public ToolbarExItem ValidateItem => _validateButton;
        public ToolbarExItem BuildExpressionItem => _buildExpressionButton;
        public ToolbarExItem DesignItem => _designButton;

        /// <summary>
        /// This setter is ignored when design support is off, so the design button stays hidden.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool DesignButtonVisible
        {
            set
            {
                if (_designSupport)
                {
                    _designButton.Visible = value;
                }
            }
        }

        public QueryToolbar(IServiceProvider provider, bool designSupport) :
            base(provider, null)
        {
            _designSupport = designSupport;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Height = 32;

            _waitImageItem = new ToolbarAnimatedImageItem
            {
                Alignment = LeftRightAlignment.Right,
                Visible = false
            };

            _designButton = new ToolbarButton(ServiceProvider)
            {
                Image = ImageHelper2.MakeTransparentCopy(CommonResources.EditDataElement),
                Text = CommonResources.TipEditWithQueryDesigner,
                Alignment = LeftRightAlignment.Right,
                Visible = _designSupport
            };
            _designButton.Control.AccessibleName = CommonResources.QueryDesignerBtn_AccessibleName;
            _validateButton = new ToolbarButton(ServiceProvider)
            {
                Image = ImageHelper2.MakeTransparentCopy(CommonResources.validate),
                Text = CommonResources.ToolTipValidateDataSet,
                Alignment = LeftRightAlignment.Right
            };
            _validateButton.Control.AccessibleName = CommonResources.QueryValidateBtn_AccessibleName;

            _buildExpressionButton = new ToolbarButton(ServiceProvider)
            {
                Image = ImageHelper2.MakeTransparentCopy(CommonResources.expressionEditor),
                Text = CommonResources.ToolTipExressionEditor,
                Alignment = LeftRightAlignment.Right
            };
            _buildExpressionButton.Control.AccessibleName = CommonResources.QueryExpressionEditorBtn_AccessibleName;

            var rightmostSeparator = new ToolbarSeparator {Alignment = LeftRightAlignment.Right};
            Items.Add(rightmostSeparator);
            Items.Add(_waitImageItem);
            Items.Add(_designButton);
            Items.Add(_validateButton);
            Items.Add(_buildExpressionButton);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var text = CommonResources.LabelQuery;

            base.OnPaint(e);
            Point p = ClientRectangle.Location;
            // Centres the text vertically. For example, a height of 32 and a font height of 13
            // give an offset of 9 after integer division.
            p.Y = p.Y + ((ClientSize.Height - Font.Height) / 2);
            e.Graphics.DrawString(text, Font, SystemBrushes.ControlText, p);
        }

        public void ShowWaitImage(bool show)
        {
            _waitImageItem.Visible = show;
        }

        /// <summary>
        /// Keeps the suggested width but always asks for the toolbar's own height.
        /// </summary>
        public Size GetDesiredSize(Size suggested)
        {
            return new Size(suggested.Width, Height);
        }

        internal void SetDesignerTooltip(string tooltip)
        {
            _designButton.Text = tooltip;
        }
    }
}
