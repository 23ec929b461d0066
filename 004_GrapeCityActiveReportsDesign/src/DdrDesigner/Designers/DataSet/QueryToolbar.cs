/*
 * Builds the query toolbar that sits above a data set query editor. The toolbar holds
 * right-aligned items: a separator, a wait animation that starts hidden, a design button, a
 * validate button and an expression editor button. It paints a query label itself on the left.
 * Callers reach the buttons through the item properties and switch the wait animation with
 * ShowWaitImage. When a native handle is created outside design mode, the height and button images
 * are rescaled for the current DPI.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
    internal sealed class QueryToolbar : ToolbarEx, ILayoutElement
    {
        /// <summary>
        /// Set once in the constructor. When false, the design button starts hidden and
        /// DesignButtonVisible ignores every later request.
        /// </summary>
        private readonly bool _designSupport;

        private ToolbarButton _validateButton;
        private ToolbarButton _buildExpressionButton;
        private ToolbarAnimatedImageItem _waitImageItem;
        private ToolbarButton _designButton;
        
        /// <summary>
        /// Remembers the handle from the last OnHandleCreated, so the DPI rescale runs once per
        /// native handle; a recreated handle has a new value and is rescaled again.
        /// </summary>
        private IntPtr _lastHandle = IntPtr.Zero;
        
        /// <summary>
        /// Unscaled height in pixels. InitializeComponent uses it as-is; OnHandleCreated scales it
        /// by DPI.
        /// </summary>
        private const int ToolbarHeight = 32;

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

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        internal bool DesignButtonVisible
        {
            // Write-only. Without design support the assignment is dropped, so the button stays
            // hidden.
            set
            {
                if (_designSupport)
                {
                    _designButton.Visible = value;
                }
            }
        }

        public QueryToolbar(IServiceProvider serviceProvider, bool designSupport) : base(serviceProvider, null)
        {
            _designSupport = designSupport;
            // Must follow the _designSupport assignment, because InitializeComponent reads that
            // field for the design button's initial visibility.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Height = ToolbarHeight;
            
            _waitImageItem = new ToolbarAnimatedImageItem { Alignment = LeftRightAlignment.Right, Visible = false };
            _designButton = new ToolbarButton(ServiceProvider)
            {
                Image = ImageExtensions.MakeTransparentCopy(CommonResources.EditDataElement),
                Text = CommonResources.TipEditWithQueryDesigner,
                Alignment = LeftRightAlignment.Right,
                Visible = _designSupport
            };
            _designButton.Control.AccessibleName = CommonResources.QueryDesignerBtn_AccessibleName;
            _validateButton = new ToolbarButton(ServiceProvider)
            {
                Image = ImageExtensions.MakeTransparentCopy(CommonResources.validate),
                Text = CommonResources.ToolTipValidateDataSet,
                Alignment = LeftRightAlignment.Right
            };
            _validateButton.Control.AccessibleName = CommonResources.QueryValidateBtn_AccessibleName;
            _buildExpressionButton = new ToolbarButton(ServiceProvider)
            {
                Image = ImageExtensions.MakeTransparentCopy(CommonResources.expressionEditor),
                Text = CommonResources.ToolTipExressionEditor,
                Alignment = LeftRightAlignment.Right
            };
            _buildExpressionButton.Control.AccessibleName = CommonResources.QueryExpressionEditorBtn_AccessibleName;
           
            var separator = new ToolbarSeparator { Alignment = LeftRightAlignment.Right };
            
            Items.Add(separator);
            Items.Add(_waitImageItem);
            Items.Add(_designButton);
            Items.Add(_validateButton);
            Items.Add(_buildExpressionButton);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Handle == _lastHandle)
            {
                return;
            }
            _lastHandle = Handle;
            if (!DesignMode)
            {
                // Images are rebuilt from the original resources rather than from the current
                // button images, so each new handle scales a fresh copy.
                Height = DpiScaling.Scale(this, ToolbarHeight);
                _validateButton.Image = DpiScaling.ScaleImage(ImageExtensions.MakeTransparentCopy(CommonResources.validate));
                _buildExpressionButton.Image = DpiScaling.ScaleImage(ImageExtensions.MakeTransparentCopy(CommonResources.expressionEditor));
                _designButton.Image = DpiScaling.ScaleImage(ImageExtensions.MakeTransparentCopy(CommonResources.EditDataElement));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            string labelText = CommonResources.LabelQuery;
            // The label is drawn after the base paint so it lands on top of the toolbar
            // background.
            base.OnPaint(e);
            Point point = ClientRectangle.Location;
            // Centres the label vertically: a client height of 32 and a font height of 15 give an
            // offset of 17 / 2 = 8 with integer division.
            point.Y += (ClientSize.Height - Font.Height) / 2;
            e.Graphics.DrawString(labelText, Font, SystemBrushes.ControlText, point);
        }

        public void ShowWaitImage(bool showImage)
        {
            // The item is added hidden in InitializeComponent, and this is the only member here
            // that changes its visibility.
            _waitImageItem.Visible = showImage;
        }

        /// <summary>
        /// Gets the desired size of a control based on available size
        /// </summary>
        /// <param name="availableSize">available size to render a control</param>
        /// <returns>desired size of a control</returns>
        public Size GetDesiredSize(Size availableSize)
        {
            // Width follows the available space; height is the toolbar's current Height, including
            // any DPI scaling.
            return new Size(availableSize.Width, Height);
        }
        
        internal void SetDesignerTooltip(string tooltip)
        {
            // Replaces the design button's Text, which InitializeComponent filled from a tooltip
            // resource.
            _designButton.Text = tooltip;
        } 
    }
}
