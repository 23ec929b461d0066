/*
 * Provides the connection-string toolbar: right-aligned items for building the connection string,
 * a hidden wait animation, validation and the expression editor, with the toolbar title painted on
 * its left. Callers toggle the buttons through the enable, disable and show methods.
 * IsBuildExpressionItem, IsValidateItem and IsEditItem compare by reference, so callers can tell
 * which of these buttons a given item is.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// ToolStripEx for Connection String
    /// </summary>
    internal sealed partial class ConnectionStringToolbar : ToolbarEx
    {
        #region Private Fields

        private ToolbarAnimatedImageItem _waitImageItem = null;

        #endregion

        #region Public Methods

        /// <summary>
        /// Disables toolbar validate button
        /// </summary>
        public void DisableValidateButton()
        {
            _validateButton.Enabled = false;
        }

        /// <summary>
        /// Enables 'validate' button
        /// </summary>
        public void EnabledValidateButton()
        {
            _validateButton.Enabled = true;
        }

        /// <summary>
        /// Disables 'expression editor' dialog button
        /// </summary>
        public void DisableBuildExpressionButton()
        {
            _buildExpressionButton.Enabled = false;
        }

        /// <summary>
        /// Enables 'expression editor' dialog button
        /// </summary>
        public void EnableBuildExpressionButton()
        {
            _buildExpressionButton.Enabled = true;
        }

        public bool IsBuildExpressionItem(ToolbarExItem item)
        {
            return item == _buildExpressionButton;
        }
        public bool IsValidateItem(ToolbarExItem item)
        {
            return item == _validateButton;
        }
        public bool IsEditItem(ToolbarExItem item)
        {
            return item == _editButton;
        }
        #endregion //Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ConnectionStringToolbar class.
        /// </summary>
        public ConnectionStringToolbar(System.IServiceProvider serviceProvider)
          : base(serviceProvider, null)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The edit button and the wait image start hidden and appear only through ShowEditButton
        /// and ShowWaitImage(true); the toolbar height is scaled from ToolbarHeight to the current
        /// DPI.
        /// </summary>
        private void InitializeComponent()
        {
            _waitImageItem = new ToolbarAnimatedImageItem
            {
                Alignment = LeftRightAlignment.Right,
                Visible = false,
            };

            _validateButton = new ToolbarButton(ServiceProvider)
            {
                Image = ImageTools.MakeTransparentCopy(Design.Resources.CommonResources.validate),
                Text = Design.Resources.DataSourceSmartPanel.ToolTipValidateDataSource,
                Alignment = LeftRightAlignment.Right,
            };
            _validateButton.Control.AccessibleName = Design.Resources.DataSourceSmartPanel.ValidateDataSourceBtn_AccessibleName;

            _buildExpressionButton = new ToolbarButton(ServiceProvider)
            {
                Image = ImageTools.MakeTransparentCopy(Design.Resources.CommonResources.expressionEditor),
                Text = Design.Resources.DataSourceSmartPanel.ToolTipExressionEditor,
                Alignment = LeftRightAlignment.Right,
            };
            _buildExpressionButton.Control.AccessibleName = Design.Resources.DataSourceSmartPanel.DataSourceExpressionEditorBtn_AccessibleName;

            _editButton = new ToolbarButton(ServiceProvider)
            {
                Text = Design.Resources.DataSourceSmartPanel.BuidConnectionStringButton,
                Image = ImageTools.MakeTransparentCopy(Design.Resources.CommonResources.EditDataElement),
                Alignment = LeftRightAlignment.Right,
                Visible = false,
                Enabled = true,
            };
            _editButton.Control.AccessibleName = Design.Resources.DataSourceSmartPanel.BuidConnectionStringBtn_AccessibleName;

            var gapItem = new ToolbarSeparator
            {
                Alignment = LeftRightAlignment.Right
            };
            Items.Add(gapItem);
            Items.Add(_editButton);
            Items.Add(_waitImageItem);
            Items.Add(_validateButton);
            Items.Add(_buildExpressionButton);
            Height = DpiScaler.ScaleToCurrentDpiY(ToolbarHeight);
        }
        #endregion //Constructors

        #region Protected Methods

        /// <see cref="Control.OnPaint"/>
        protected override void OnPaint(PaintEventArgs e)
        {
            string toolbarTitle = DataSourceSmartPanel.ConnectionStringToolbarTitle;
            // The base paint runs first so the title is drawn over the toolbar background rather
            // than beneath it.
            base.OnPaint(e);
            Point p = ClientRectangle.Location;
            // This centres the text vertically: with a client height of 28 and a font height of
            // 14, p.Y moves down 7 pixels from the top, and integer division drops any odd pixel.
            p.Y = p.Y + (ClientSize.Height - Font.Height) / 2;
            e.Graphics.DrawString(toolbarTitle, Font, SystemBrushes.ControlText, p);
        }
        #endregion //Protected Methods

        public void ShowEditButton()
        {
            _editButton.Visible = true;
        }

        public void ShowWaitImage(bool status)
        {
            _waitImageItem.Visible = status;
        }
    }
}
