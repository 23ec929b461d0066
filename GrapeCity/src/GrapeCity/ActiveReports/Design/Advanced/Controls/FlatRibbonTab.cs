/*
 * Implements a ribbon tab that toggles between a narrow icon-only state and a wide state with text
 * and a close button. Clicking the main button activates it and raises VisibilityAction then
 * ClickAction; clicking close collapses it and reports false. Activate applies each state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using IColorScheme = GrapeCity.ActiveReports.Viewer.Win.Controls.IColorScheme;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	class FlatRibbonTab : UserControl, IColorScheme
	{
		private bool _isActive;
		private Image _activeImage;
		private Image _inActiveImage;
		/// <summary>
		/// Widths in pixels for the collapsed and expanded states; Activate keeps the current
		/// height.
		/// </summary>
		private int _inActiveWidth = 45;
		private int _activeWidth = 150;

		private IContainer components;
		private HoverButton mainBtn;
		private ImageEnablingHoverButton closeBtn;
		private ToolTip toolTip;

		public string ButtonText { get; set; }

		public Image ActiveIcon
		{
			get => _activeImage;
			set
			{
				_activeImage = value;
				mainBtn.Image = _activeImage;
			}
		}

		public Image InActiveIcon
		{
			get => _inActiveImage;
			set
			{
				_inActiveImage = value;
				mainBtn.Image = _inActiveImage;
			}
		}

		public Action<bool> ClickAction;

		public Action<bool> VisibilityAction;

		public FlatRibbonTab()
		{
			InitializeComponent();

			mainBtn.blockClick = true;
			closeBtn.blockClick = true;
			// Starts collapsed, so ButtonText set later only appears after activation.
			Activate(false);
		}

		private void Activate(bool active)
		{
			_isActive = active;

			mainBtn.Active = active;
			mainBtn.FlatAppearance.MouseOverBackColor = active ? mainBtn.ActiveColor : mainBtn.NonActiveColor;
			mainBtn.FlatAppearance.MouseDownBackColor = active ? mainBtn.ActiveColor : mainBtn.NonActiveColor;
			mainBtn.ActiveFontColor = mainBtn.NonActiveColor;

			closeBtn.Active = active;
			closeBtn.Visible = active;

			Size = new Size(active ? _activeWidth : _inActiveWidth, Size.Height);

			mainBtn.Text = active ? ButtonText : string.Empty;

			mainBtn.Image = active ? ActiveIcon : InActiveIcon;
		}

		private void CloseBtn_Click(object sender, EventArgs e)
		{
			Deactivate();

			// Only the close button reports false; calling Deactivate directly raises no callback.
			VisibilityAction?.Invoke(false);
		}

		public void ActivateTabClick(object sender, EventArgs e)
		{
			ActivateTab();
		}

		public void ActivateTab()
		{
			// Clicking an active tab does nothing, so callbacks never fire twice.
			if (_isActive)
			{
				return;
			}

			// After the early return both !_isActive values are true: VisibilityAction(true) runs
			// before the resize, ClickAction(true) after it.
			VisibilityAction.Invoke(!_isActive);
			Activate(!_isActive);
			ClickAction?.Invoke(_isActive);
		}

		public void Deactivate()
		{
			Activate(false);
		}

		public void SetToolTip(string text)
		{
			toolTip.SetToolTip(mainBtn, text);
		}

		public void SetColor(Color color)
		{
			mainBtn.SetColor(color);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatRibbonTab));
			closeBtn = new ImageEnablingHoverButton();
			mainBtn = new HoverButton();
			toolTip = new ToolTip(components);
			SuspendLayout();

			closeBtn.Active = false;
			closeBtn.ActiveColor = Color.FromArgb(241, 241, 241);
			closeBtn.ActiveFontColor = Color.Empty;
			closeBtn.BackColor = Color.FromArgb(241, 241, 241);
			resources.ApplyResources(closeBtn, "closeBtn");
			closeBtn.ForeColor = Color.Silver;
			closeBtn.HoverColor = Color.Empty;
			closeBtn.HoverFontColor = Color.Empty;
			closeBtn.IsTextShown = false;
			closeBtn.Name = "closeBtn";
			closeBtn.NonActiveColor = Color.Empty;
			closeBtn.NonActiveFontColor = Color.Empty;
			closeBtn.UseVisualStyleBackColor = false;
			closeBtn.Click += CloseBtn_Click;

			mainBtn.Active = false;
			mainBtn.ActiveColor = Color.FromArgb(241, 241, 241);
			mainBtn.ActiveFontColor = Color.FromArgb(64, 64, 64);
			resources.ApplyResources(mainBtn, "mainBtn");
			mainBtn.HoverColor = Color.Empty;
			mainBtn.HoverFontColor = Color.Empty;
			mainBtn.IsTextShown = false;
			mainBtn.Name = "mainBtn";
			mainBtn.NonActiveColor = Color.FromArgb(38, 166, 154);
			mainBtn.NonActiveFontColor = Color.WhiteSmoke;
			mainBtn.UseVisualStyleBackColor = false;
			mainBtn.Click += ActivateTabClick;

			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(closeBtn);
			Controls.Add(mainBtn);
			Name = "FlatRibbonTab";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
