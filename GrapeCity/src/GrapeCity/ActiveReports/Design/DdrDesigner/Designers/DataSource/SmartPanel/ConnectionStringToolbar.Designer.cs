using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class ConnectionStringToolbar : ToolbarEx
	{
		private ToolbarButton _editButton;
		private ToolbarButton _validateButton;
		private ToolbarButton _buildExpressionButton;
		private ToolbarAnimatedImageItem _waitImageItem;

		private const int ToolbarHeight = 32;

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
			return (item == _buildExpressionButton);
		}

		public bool IsValidateItem(ToolbarExItem item)
		{
			return (item == _validateButton);
		}

		public bool IsEditItem(ToolbarExItem item)
		{
			return (item == _editButton);
		}

		public ConnectionStringToolbar(IServiceProvider serviceProvider) : base(serviceProvider, null)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_waitImageItem = new ToolbarAnimatedImageItem();
			_waitImageItem.Alignment = LeftRightAlignment.Right;
			_waitImageItem.Visible = false;


			_validateButton = new ToolbarButton(ServiceProvider);
			_validateButton.Image = ImageHelper2.MakeTransparentCopy(CommonResources.validate);
			_validateButton.Text = DataSourceSmartPanel.ToolTipValidateDataSource;
			_validateButton.Control.AccessibleName = DataSourceSmartPanel.ValidateDataSourceBtn_AccessibleName;
			_validateButton.Alignment = LeftRightAlignment.Right;

			_buildExpressionButton = new ToolbarButton(ServiceProvider);
			_buildExpressionButton.Image = ImageHelper2.MakeTransparentCopy(CommonResources.expressionEditor);
			_buildExpressionButton.Text = DataSourceSmartPanel.ToolTipExressionEditor;
			_buildExpressionButton.Alignment = LeftRightAlignment.Right;
			_buildExpressionButton.Control.AccessibleName = DataSourceSmartPanel.DataSourceExpressionEditorBtn_AccessibleName;

			_editButton = new ToolbarButton(ServiceProvider);
			_editButton.Text = DataSourceSmartPanel.BuidConnectionStringButton;
			_editButton.Image = ImageHelper2.MakeTransparentCopy(CommonResources.EditDataElement);
			_editButton.Alignment = LeftRightAlignment.Right;
			_editButton.Visible = false;
			_editButton.Enabled = true;
			_editButton.Control.AccessibleName = DataSourceSmartPanel.BuidConnectionStringBtn_AccessibleName;

			ToolbarSeparator ts = new ToolbarSeparator();
			ts.Alignment = LeftRightAlignment.Right;

			Items.Add(ts);
			Items.Add(_editButton);
			Items.Add(_waitImageItem);
			Items.Add(_validateButton);
			Items.Add(_buildExpressionButton);
			this.Height = DpiScaler.ScaleToCurrentDpiY(ToolbarHeight);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var text = DataSourceSmartPanel.ConnectionStringToolbarTitle;
			base.OnPaint(e);
			Point pt = this.ClientRectangle.Location;
			pt.Y += (this.ClientSize.Height - this.Font.Height) / 2;
			e.Graphics.DrawString(text, this.Font, SystemBrushes.ControlText, pt);
		}

		public void ShowEditButton()
		{
			_editButton.Visible = true;
		}


		public void ShowWaitImage(bool show)
		{
			_waitImageItem.Visible = show;
		}
	}
}
