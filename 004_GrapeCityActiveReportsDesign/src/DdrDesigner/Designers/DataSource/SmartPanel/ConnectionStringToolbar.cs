/*
 * A toolbar for the connection string editor that draws its title text on the left and holds
 * right-aligned items: a separator, an edit button and a wait animation that start hidden, a
 * validate button and an expression editor button. Owners switch buttons on and off through the
 * Enable/Disable and Show methods, and identify a clicked item with the Is…Item checks instead of
 * holding the buttons themselves. When a new window handle is created, the height and button
 * images are rescaled for the current DPI.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DataSourceResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSource;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Represent the toolbar of the connectionString editor.
	/// </summary>
	internal sealed class ConnectionStringToolbar : ToolbarEx
	{
		#region Instance Variables

		private ToolbarButton _editButton;
		private ToolbarButton _validateButton;
		private ToolbarButton _buildExpressionButton;
		private ToolbarAnimatedImageItem _waitImageItem;
		/// <summary>
		/// Unscaled height; OnHandleCreated passes it through DpiScaler for the control's DPI.
		/// </summary>
		private const int ToolbarHeight = 32;

		#endregion

		#region Instance methods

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
		#endregion
		/// <summary>
		/// Remembers the last handle rescaled, so a repeated call for the same handle does no work,
		/// while a recreated handle is rescaled again.
		/// </summary>
		private IntPtr _lastHandle = IntPtr.Zero;
		#region Constructor

		public ConnectionStringToolbar(IServiceProvider serviceProvider)
			: base(serviceProvider, null)
		{
			InitializeComponent();
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this._waitImageItem = new ToolbarAnimatedImageItem();
			this._waitImageItem.Alignment = LeftRightAlignment.Right;
			this._waitImageItem.Visible = false;

			this._validateButton = new ToolbarButton(ServiceProvider);
			this._validateButton.Image = CommonResources.validate.MakeTransparentCopy();
			this._validateButton.Text = DataSourceResources.ToolTipValidateDataSource;
			this._validateButton.Control.AccessibleName = DataSourceResources.ValidateDataSourceBtn_AccessibleName;
			this._validateButton.Alignment = LeftRightAlignment.Right;
			
			this._buildExpressionButton = new ToolbarButton(ServiceProvider);
			this._buildExpressionButton.Image = CommonResources.expressionEditor.MakeTransparentCopy();
			this._buildExpressionButton.Text = DataSourceResources.ToolTipExressionEditor;
			this._buildExpressionButton.Alignment = LeftRightAlignment.Right;
			this._buildExpressionButton.Control.AccessibleName = DataSourceResources.DataSourceExpressionEditorBtn_AccessibleName;

			this._editButton = new ToolbarButton(ServiceProvider)
			{
				Text = DataSourceResources.BuidConnectionStringButton,
				Image = CommonResources.EditDataElement.MakeTransparentCopy(),
				Alignment = LeftRightAlignment.Right,
				Visible = false,
				Enabled = true
			};
			this._editButton.Control.AccessibleName = DataSourceResources.BuidConnectionStringBtn_AccessibleName;
			var item = new ToolbarSeparator()
			{
				Alignment = LeftRightAlignment.Right
			};
			this.Items.Add(item);
			this.Items.Add(this._editButton);
			this.Items.Add(this._waitImageItem);
			this.Items.Add(this._validateButton);
			this.Items.Add(this._buildExpressionButton);
		}

		#endregion

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if(Handle == _lastHandle)
			{
				return;
			}
			_lastHandle = Handle;
			// In the designer the unscaled images set in InitializeComponent are kept.
			if (!DesignMode)
			{
				Height = DpiScaler.Scale(this, ToolbarHeight);
				this._validateButton.Image = CommonResources.validate.MakeTransparentCopy().ScaleImage();
				this._buildExpressionButton.Image = CommonResources.expressionEditor.MakeTransparentCopy().ScaleImage();
				this._editButton.Image = CommonResources.EditDataElement.MakeTransparentCopy().ScaleImage();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var title = DataSourceResources.ConnectionStringToolbarTitle;
			base.OnPaint(e);
			var start = ClientRectangle.Location;
			// Centers the title vertically, e.g. a height of 32 and a font height of 13 give an
			// offset of (32 - 13) / 2 = 9 by integer division.
			start.Y = start.Y + (ClientSize.Height - this.Font.Height) / 2;
			e.Graphics.DrawString(title, this.Font, SystemBrushes.ControlText, start);
		}

		public void ShowEditButton()
		{
			_editButton.Visible = true;
		}

		/// <summary>
		/// Only toggles visibility; the caller must hide the image again when its work ends.
		/// </summary>
		public void ShowWaitImage(bool showImage)
		{
			_waitImageItem.Visible = showImage;
		}
	}
}
