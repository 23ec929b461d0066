/*
 * Provides the toolbar above the connection-string text box. It holds a build-connection-string
 * (edit) button, a validate button, a build-expression button and an animated wait image, all
 * right-aligned, and it paints a title at its left edge. The owning page switches the buttons on
 * and off and shows or hides the wait image. The buttons are private, so the page uses the Is…Item
 * methods to find out which one raised a command.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Controls;
	using Design.Controls;
	using Design.Resources;
	using Design.Win.Internal;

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

		public bool IsBuildExpressionItem(ToolbarExItem a)
		{
			return a == _buildExpressionButton;
		}

		public bool IsValidateItem(ToolbarExItem a)
		{
			return a == _validateButton;
		}

		public bool IsEditItem(ToolbarExItem a)
		{
			return a == _editButton;
		}

		public ConnectionStringToolbar(IServiceProvider provider)
			: base(provider, null)
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The edit button starts hidden and appears only after ShowEditButton is called. The wait
		/// image stays hidden until ShowWaitImage(true). The 32-pixel height is scaled for DPI.
		/// </summary>
		private void InitializeComponent()
		{
			_waitImageItem = new ToolbarAnimatedImageItem
			{
				Alignment = LeftRightAlignment.Right,
				Visible = false
			};
			_validateButton = new ToolbarButton(ServiceProvider)
			{
				Image = ImageHelper2.MakeTransparentCopy((Image)CommonResources.validate),
				Text = DataSourceSmartPanel.ToolTipValidateDataSource,
				Control = {AccessibleName = DataSourceSmartPanel.ValidateDataSourceBtn_AccessibleName},
				Alignment = LeftRightAlignment.Right
			};
			_buildExpressionButton = new ToolbarButton(ServiceProvider)
			{
				Image = ImageHelper2.MakeTransparentCopy((Image)CommonResources.expressionEditor),
				Text = DataSourceSmartPanel.ToolTipExressionEditor,
				Alignment = LeftRightAlignment.Right,
				Control = { AccessibleName = DataSourceSmartPanel.DataSourceExpressionEditorBtn_AccessibleName }
			};
			_editButton = new ToolbarButton(ServiceProvider)
			{
				Text = DataSourceSmartPanel.BuidConnectionStringButton,
				Image = ImageHelper2.MakeTransparentCopy((Image)CommonResources.EditDataElement),
				Alignment = LeftRightAlignment.Right,
				Visible = false,
				Enabled = true,
				Control = { AccessibleName = DataSourceSmartPanel.BuidConnectionStringBtn_AccessibleName }
			};

			var separator = new ToolbarSeparator { Alignment = LeftRightAlignment.Right };
			Items.Add(separator);
			Items.Add(_editButton);
			Items.Add(_waitImageItem);
			Items.Add(_validateButton);
			Items.Add(_buildExpressionButton);
			Height = DpiScaler.ScaleToCurrentDpiY(ToolbarHeight);
		}

		/// <summary>
		/// The title is drawn after the base paint so it sits on top of the background. It is
		/// centred vertically: with a height of 32 and a font height of 13, y moves down by
		/// (32-13)/2 = 9.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			var text = DataSourceSmartPanel.ConnectionStringToolbarTitle;
			base.OnPaint(e);
			Point p = ClientRectangle.Location;
			p.Y += (ClientSize.Height - Font.Height) / 2;
			e.Graphics.DrawString(text, Font, SystemBrushes.ControlText, p);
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
