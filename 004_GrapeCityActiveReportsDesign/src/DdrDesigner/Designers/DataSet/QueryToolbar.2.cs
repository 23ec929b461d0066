/*
 * Builds a 32-pixel query toolbar with right-aligned design, validate and expression-builder
 * buttons, a hidden wait animation and a separator, and paints a query caption at its left. The
 * constructor stores designSupport before InitializeComponent reads it, because that flag sets the
 * design button's initial visibility and gates DesignButtonVisible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
    internal sealed partial class QueryToolbar : ToolbarEx, ILayoutElement
    {
        public ToolbarExItem ValidateItem
        {
            get { return _validateButton; }
        }

        public ToolbarExItem BuildExpressionItem
        {
            get { return _buildExpressionButton; }
        }

        public ToolbarExItem DesignItem
        {
            get { return _designButton; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool DesignButtonVisible
        {
            set
            {
                // With design support off, setting true is ignored and the design button stays
                // hidden.
                if (_designSupport)
                {
                    _designButton.Visible = value;
                }
            }
        }

        public QueryToolbar(IServiceProvider serviceProvider, bool designSupport) : base(serviceProvider, null)
        {
            _designSupport = designSupport;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Height = 32;

            _waitImageItem = new ToolbarAnimatedImageItem()
            {
                Alignment = LeftRightAlignment.Right,
                Visible = false
            };

            _designButton = new ToolbarButton(ServiceProvider)
            {
                Image = CommonResources.EditDataElement.MakeTransparentCopy(),
                Text = CommonResources.TipEditWithQueryDesigner,
                Alignment = LeftRightAlignment.Right,
                Visible = _designSupport,
            };
            _designButton.Control.AccessibleName = CommonResources.QueryDesignerBtn_AccessibleName;

            _validateButton = new ToolbarButton(ServiceProvider)
            {
                Image = CommonResources.validate.MakeTransparentCopy(),
                Text = CommonResources.ToolTipValidateDataSet,
                Alignment = LeftRightAlignment.Right
            };
            _validateButton.Control.AccessibleName = CommonResources.QueryValidateBtn_AccessibleName;

            _buildExpressionButton = new ToolbarButton(ServiceProvider)
            {
                Image = CommonResources.expressionEditor.MakeTransparentCopy(),
                Text = CommonResources.ToolTipExressionEditor,
                Alignment = LeftRightAlignment.Right
            };
            _buildExpressionButton.Control.AccessibleName = CommonResources.QueryExpressionEditorBtn_AccessibleName;

            var separator = new ToolbarSeparator() {Alignment = LeftRightAlignment.Right};

            Items.Add(separator);
            Items.Add(_waitImageItem);
            Items.Add(_designButton);
            Items.Add(_validateButton);
            Items.Add(_buildExpressionButton);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            string caption = CommonResources.LabelQuery;
            // The caption is drawn after base painting, so it appears on top.
            base.OnPaint(e);
            var loc = ClientRectangle.Location;
            // Centers text vertically: a 32-pixel client height and 13-pixel font give (32-13)/2 =
            // 9 pixels down, using integer division.
            loc.Y += (ClientSize.Height - Font.Height) / 2;
            e.Graphics.DrawString(caption, Font, SystemBrushes.ControlText, loc);
        }

        public void ShowWaitImage(bool showWaitImage)
        {
            _waitImageItem.Visible = showWaitImage;
        }

        public Size GetDesiredSize(Size availableSize)
        {
            // Accepts the full offered width but keeps its own fixed height.
            return new Size(availableSize.Width, Height);
        }

        internal void SetDesignerTooltip(string tooltipText)
        {
            _designButton.Text = tooltipText;
        }
    }
}
