/*
 * Paints a title string at the toolbar's left edge and hosts right-aligned items: a separator, an
 * edit button, a wait animation, a validate button and an expression-editor button. The edit
 * button and the wait animation start hidden. Callers toggle items through the public methods and
 * recognise a clicked item with the Is...Item methods.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using SwfPaintEventArgs = System.Windows.Forms.PaintEventArgs;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed partial class ConnectionStringToolbar : ToolbarEx
    {
        #region "Public Methods"
        public void DisableValidateButton()
        {
            _validateButton.Enabled = false;
        }

        public void EnabledValidateButton()
        {
            _validateButton.Enabled = true;
        }

        public void DisableBuildExpressionButton()
        {
            _buildExpressionButton.Enabled = false;
        }

        public void EnableBuildExpressionButton()
        {
            _buildExpressionButton.Enabled = true;
        }

        public bool IsBuildExpressionItem(ToolbarExItem item)
        {
            // Casting both sides to object forces a reference comparison, so only the exact
            // instance created in InitializeComponent matches, whatever equality operators the
            // item types define.
            return (object)item == (object)_buildExpressionButton;
        }

        public bool IsValidateItem(ToolbarExItem item)
        {
            return (object)item == (object)_validateButton;
        }

        public bool IsEditItem(ToolbarExItem item)
        {
            return (object)item == (object)_editButton;
        }

        #endregion
        #region "Constructors"
        public ConnectionStringToolbar(IServiceProvider serviceProvider):base(serviceProvider, null)
        {
            InitializeComponent();
        }

        #endregion
        #region "Methods"
        private void InitializeComponent()
        {
            _waitImageItem = new ToolbarAnimatedImageItem();
            _waitImageItem.Alignment = LeftRightAlignment.Right;
            _waitImageItem.Visible = false;
            _validateButton = new ToolbarButton(ServiceProvider);
            _validateButton.Image = ImageTools.MakeTransparentCopy(CommonResources.validate);
            _validateButton.Text = DataSourceSmartPanel.ToolTipValidateDataSource;
            _validateButton.Control.AccessibleName = DataSourceSmartPanel.ValidateDataSourceBtn_AccessibleName;
            _validateButton.Alignment = LeftRightAlignment.Right;
            _buildExpressionButton = new ToolbarButton(ServiceProvider);
            _buildExpressionButton.Image = ImageTools.MakeTransparentCopy(CommonResources.expressionEditor);
            _buildExpressionButton.Text = DataSourceSmartPanel.ToolTipExressionEditor;
            _buildExpressionButton.Alignment = LeftRightAlignment.Right;
            _buildExpressionButton.Control.AccessibleName = DataSourceSmartPanel.DataSourceExpressionEditorBtn_AccessibleName;
            _editButton = new ToolbarButton(ServiceProvider)
            {
                Text = DataSourceSmartPanel.BuidConnectionStringButton,
                Image = ImageTools.MakeTransparentCopy(CommonResources.EditDataElement),
                Alignment = LeftRightAlignment.Right,
                Visible = false,
                Enabled = true
            };
            _editButton.Control.AccessibleName = DataSourceSmartPanel.BuidConnectionStringBtn_AccessibleName;
            ToolbarSeparator tbsep = new ToolbarSeparator();
            tbsep.Alignment = LeftRightAlignment.Right;
            Items.Add(tbsep);
            Items.Add(_editButton);
            Items.Add(_waitImageItem);
            Items.Add(_validateButton);
            Items.Add(_buildExpressionButton);
            this.Height = DpiScaler.ScaleToCurrentDpiY(ToolbarHeight);
        }

        protected override void OnPaint(SwfPaintEventArgs e)
        {
            var Text = DataSourceSmartPanel.ConnectionStringToolbarTitle;
            base.OnPaint(e);
            var loc = ClientRectangle.Location;
            // The title is drawn after the base paint so it is not painted over, and it is
            // vertically centred with integer division; a 30-pixel client height and a 13-pixel
            // font give an offset of 8.
            loc.Y += (ClientSize.Height - this.Font.Height) / 2;
            e.Graphics.DrawString(Text, this.Font, System.Drawing.SystemBrushes.ControlText, loc);
        }

        public void ShowEditButton()
        {
            _editButton.Visible = true;
        }

        public void ShowWaitImage(bool visible)
        {
            _waitImageItem.Visible = visible;
        }

        #endregion
    }
}
