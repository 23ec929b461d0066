/*
 * Shows a borderless, themed find dialog for the viewer and keeps it in step with a
 * FindDialogViewModel. The constructor builds the layout: a draggable header with a close button,
 * the search row, option check boxes, a status row and a cancel row. BindToModel then links every
 * control to the view model and keeps each returned handle in one collection, which is disposed
 * with the form. The view model's IsVisible flag decides whether the form is shown, and a close
 * request only sets that flag to false. BindToModel must be called and OwnerControl set before the
 * view model becomes visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using Button = System.Windows.Forms.Button;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal class FindDialogForm : Form
	{
		private FindDialogViewModel _viewModel;
		private Panel headerPanel = new Panel();
		private TableLayoutPanel tableLayoutPanel;
		private Panel searchPanel = new Panel();
		private Panel searchSettings = new Panel();
		private IContainer components;
		private UITheme _mode = UITheme.Modern;
		/// <summary>
		/// Holds the subscription handles created in BindToModel, so disposing the form detaches
		/// them all.
		/// </summary>
		private readonly DisposablesCollection _listeners = new DisposablesCollection();
		private System.Windows.Forms.Label lblError;
		private System.Windows.Forms.CheckBox cbMatchCase;
		private System.Windows.Forms.CheckBox cbMatchWholeWord;
		private ModernUIButton btnCancel;
		private ModernUIButton btnNext;
		private System.Windows.Forms.Label lblFind;
		private System.Windows.Forms.ComboBox tbSearch;
		private ModernUIButton btnPrev;
		private ErrorProvider errorProvider;
		private CloseButton btnClose;
		private System.Windows.Forms.Label formLabel;

		#region Methods for borderless form
		/// <summary>
		/// MouseDownDrag sends these two values so that a press on the header is handled like a
		/// press on a title bar.
		/// </summary>
		public const int WM_NCLBUTTONDOWN = 0xA1;
		public const int HT_CAPTION = 0x2;

		[DllImportAttribute("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImportAttribute("user32.dll")]
		public static extern bool ReleaseCapture();

		#endregion
		/// <summary>
		/// _mode is set before InitializeComponent because the close button and the panel colours
		/// read it there. LocalizeComponent runs afterwards and replaces the texts that came from
		/// resources.
		/// </summary>
		public FindDialogForm(UITheme mode)
		{
			_mode = mode;
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();
			headerPanel.MouseDown += new MouseEventHandler(MouseDownDrag);
			// Close goes through OnClosing, so this click hides the form rather than destroying
			// it.
			btnClose.Click += (x, y) => Close();
			WindowsShadow.ApplyShadows(this);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindDialogForm));
			this.lblError = new System.Windows.Forms.Label();
			this.cbMatchCase = new System.Windows.Forms.CheckBox();
			this.cbMatchWholeWord = new System.Windows.Forms.CheckBox();
			this.btnCancel = new GrapeCity.ActiveReports.Viewer.Win.Controls.ModernUIButton();
			this.btnNext = new GrapeCity.ActiveReports.Viewer.Win.Controls.ModernUIButton();
			this.lblFind = new System.Windows.Forms.Label();
			this.tbSearch = new System.Windows.Forms.ComboBox();
			this.btnPrev = new GrapeCity.ActiveReports.Viewer.Win.Controls.ModernUIButton();
			btnClose = new CloseButton(_mode);
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// lblError
			// 
			resources.ApplyResources(this.lblError, "lblError");
			this.lblError.Name = "lblError";
			// 
			// cbMatchCase
			// 
			resources.ApplyResources(this.cbMatchCase, "cbMatchCase");
			this.cbMatchCase.Name = "cbMatchCase";
			// 
			// cbMatchWholeWord
			// 
			resources.ApplyResources(this.cbMatchWholeWord, "cbMatchWholeWord");
			this.cbMatchWholeWord.Name = "cbMatchWholeWord";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			// 
			// btnNext
			// 
			this.btnNext.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnNext, "btnNext");
			this.btnNext.Name = "btnNext";
			// 
			// lblFind
			// 
			resources.ApplyResources(this.lblFind, "lblFind");
			this.lblFind.Name = "lblFind";
			// 
			// tbSearch
			// 
			resources.ApplyResources(this.tbSearch, "tbSearch");
			this.tbSearch.Name = "tbSearch";
			// 
			// btnPrev
			// 
			this.btnPrev.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnPrev, "btnPrev");
			this.btnPrev.Name = "btnPrev";
			// 
			// errorProvider
			// 
			this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorProvider.ContainerControl = this;
			// 
			// FindDialogForm
			// 
			this.AcceptButton = this.btnNext;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ShowIcon = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindDialogForm";
			this.ShowInTaskbar = false;
			this.Text = string.Empty;
			this.tableLayoutPanel = new TableLayoutPanel();
			this.tableLayoutPanel.BackColor = Color.White;
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.ColumnCount = 3;
			this.tableLayoutPanel.RowCount = 7;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 15F });
			this.tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 5F });
			this.tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 20F });
			this.tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 15F });
			this.tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 20F });
			this.tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 20F });
			this.tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 5F });

			this.headerPanel = new Panel();
			this.headerPanel.Dock = DockStyle.Fill;
			this.headerPanel.Margin = new Padding(0);
			this.headerPanel.Name = "headerPanel";

			this.btnClose.Dock = DockStyle.Right;
			this.btnClose.FlatAppearance.BorderSize = 0;
			this.btnClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(199, 64, 49);
			this.btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(196, 43, 28);
			this.btnClose.FlatStyle = FlatStyle.Flat;
			this.btnClose.Location = new Point(213, 0);
			this.btnClose.Name = "close";
			this.btnClose.Size = new Size(40, 40);

			this.formLabel = new Label()
			{
				ForeColor = _mode == UITheme.Modern ? Color.White : Color.Black,
				Font = DefaultFontFactory.ApplicationDefaultFont,
				Text = strings.FindDialogForm_Text,
				TextAlign = ContentAlignment.MiddleLeft,
				Dock = DockStyle.Left,
				Margin = Padding.Empty,
				AutoSize = true,
				Padding = new Padding(10, 5, 0, 0)
			};

			this.headerPanel.Controls.Add(this.formLabel);
			this.headerPanel.Controls.Add(this.btnClose);


			this.searchPanel = new Panel();
			this.searchPanel.Dock = DockStyle.Fill;
			this.searchPanel.Padding = new Padding(10, 0, 10, 0);
			this.searchPanel.Name = "searchPanel";

			var searchPanelSpacing = new Panel();
			searchPanelSpacing.Dock = DockStyle.Fill;
			searchPanelSpacing.Padding = new Padding(0, 4, 20, 0);
			searchPanelSpacing.Name = "searchPanel";
			searchPanelSpacing.Controls.Add(this.tbSearch);
			searchPanelSpacing.Controls.Add(this.lblFind);

			this.lblFind.Dock = DockStyle.Left;
			this.tbSearch.Dock = DockStyle.Left;

			this.btnNext.Dock = DockStyle.Right;
			this.btnPrev.Dock = DockStyle.Right;

			this.searchPanel.Controls.Add(this.btnNext);
			this.searchPanel.Controls.Add(this.btnPrev);
			this.searchPanel.Controls.Add(searchPanelSpacing);

			this.searchSettings = new Panel();
			this.searchSettings.Dock = DockStyle.Fill;
			this.searchSettings.Padding = new Padding(12, 0, 10, 1);
			this.searchSettings.Name = "searchSettings";

			this.cbMatchCase.Dock = DockStyle.Left;
			this.cbMatchWholeWord.Dock = DockStyle.Left;
			this.searchSettings.Controls.Add(this.cbMatchCase);
			this.searchSettings.Controls.Add(this.cbMatchWholeWord);

			this.btnCancel.Dock = DockStyle.Right;
			var cancelPanel = new Panel();
			cancelPanel.Dock = DockStyle.Fill;
			cancelPanel.Padding = new Padding(10, 0, 10, 0);
			cancelPanel.Name = "cancelPanel";
			cancelPanel.Controls.Add(this.btnCancel);

			var errorPanel = new Panel();
			errorPanel.Dock = DockStyle.Fill;
			errorPanel.Padding = new Padding(10, 0, 25, 0);
			errorPanel.Name = "errorPanel";
			errorPanel.Controls.Add(this.lblError);
			lblError.Dock = DockStyle.Fill;


			if (_mode == UITheme.Modern)
			{
				this.tableLayoutPanel.BackColor = Color.White;
				this.headerPanel.BackColor = ModernColors.Main;
				this.searchPanel.BackColor = Color.White;
				this.searchSettings.BackColor = Color.White;
				cancelPanel.BackColor = Color.White;
				searchPanelSpacing.BackColor = Color.White;
			}
			else
			{
				this.headerPanel.BackColor = Color.FromArgb(240, 243, 249);
				this.searchPanel.BackColor = SystemColors.Control;
				this.tableLayoutPanel.BackColor = SystemColors.Control;
				this.searchSettings.BackColor = SystemColors.Control;
				cancelPanel.BackColor = SystemColors.Control;
				searchPanelSpacing.BackColor = SystemColors.Control;
			}

			this.btnCancel.SetMode(_mode);
			this.btnNext.SetMode(_mode);
			this.btnPrev.SetMode(_mode);

			this.tableLayoutPanel.Controls.Add(this.headerPanel, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.searchPanel, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.searchSettings, 0, 3);
			this.tableLayoutPanel.Controls.Add(errorPanel, 0, 4);
			this.tableLayoutPanel.Controls.Add(cancelPanel, 0, 5);
			this.Controls.Add(this.tableLayoutPanel);

			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
		}

		private void LocalizeComponent()
		{
			formLabel.Text = strings.FindDialogForm_Text;
			btnCancel.Text = strings.FindDialogForm_btnCancelText;
			btnNext.Text = strings.FindDialogForm_btnNextText;
			btnPrev.Text = strings.FindDialogForm_btnPrevText;
			cbMatchCase.Text = strings.FindDialogForm_cbMatchCaseText;
			cbMatchWholeWord.Text = strings.FindDialogForm_cbMatchWholeWordText;
			lblFind.Text = strings.FindDialogForm_lblFindText;
			Text = strings.FindDialogForm_Text;
		}
		public Control OwnerControl { get; set; }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_listeners.Dispose();
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		public void BindToModel(FindDialogViewModel viewModel)
		{
			if (viewModel == null)
			{
				throw new ArgumentNullException(nameof(viewModel));
			}
			_viewModel = viewModel;


			// Each Listen, Bind and TwoWayBind call returns a handle, and all of them are added
			// together here.
			_listeners.Add(
					_viewModel.Listen(m => m.IsVisible, () =>
				{
					if (_viewModel.IsVisible)
					{
						// If the owner control sits on a form, the dialog is owned by that form
						// and centred on it. Otherwise it is owned by the control itself and
						// centred on the screen.
						var parentForm = OwnerControl.FindForm();
						if (parentForm != null)
						{
							Show(parentForm);
							CenterToParent();
							return;
						}
						Show(OwnerControl);
						CenterToScreen();
					}
					else
					{
						// After hiding, the owner's form is brought forward so focus returns to
						// the viewer.
						Hide();
						var ownerform = OwnerControl.FindForm();
						ownerform?.BringToFront();
					}
				}),
				tbSearch.TwoWayBind(_viewModel, m => m.SearchString, (m, s) => m.SearchString = s,
					new ComboBoxTextAdapter(tbSearch)),
				btnNext.Bind(_viewModel.FindNext),
				btnPrev.Bind(_viewModel.FindPrevious),
				btnCancel.Bind(_viewModel.Close),
				cbMatchWholeWord.TwoWayBind(_viewModel, m => m.MatchWholeWord, (m, b) => m.MatchWholeWord = b,
					new CheckBoxAdapter(cbMatchWholeWord)),
				cbMatchCase.TwoWayBind(_viewModel, m => m.MatchCase, (m, b) => m.MatchCase = b,
					new CheckBoxAdapter(cbMatchCase)),
				lblError.Bind(_viewModel, model => model.Status, (lbl, status) =>
				{
					// BeginningOfPages and EndOfPages put the message both in the label and on the
					// error icon. Every other status clears both, because passing null to SetError
					// removes the icon.
					switch (status)
					{
						case FindStatus.BeginningOfPages:
							lbl.Text = strings.FindDialogViewModel_BeginninOfPages;
							errorProvider.SetError(lbl, strings.FindDialogViewModel_BeginninOfPages);
							break;
						case FindStatus.EndOfPages:
							lbl.Text = strings.FindDialogViewModel_EndOfPages;
							errorProvider.SetError(lbl, strings.FindDialogViewModel_EndOfPages);
							break;
						default:
							lbl.Text = string.Empty;
							errorProvider.SetError(lbl, null);
							break;
					}
				}),

				viewModel.ListenCollection(m => m.SearchHistory,
					args => SyncSearchHistory())
			);

			// Fills the drop-down once now so it matches the history present at bind time. Later
			// changes arrive through the collection listener.
			SyncSearchHistory();
		}

		private void SyncSearchHistory()
		{
			// The list is cleared first so each sync rebuilds it and never appends duplicates.
			// With no model bound, the list stays empty.
			tbSearch.Items.Clear();

			if (_viewModel is null)
			{
				return;
			}

			foreach (var item in _viewModel.SearchHistory)
			{
				tbSearch.Items.Add(item);
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// The close is cancelled so the window stays alive. Setting IsVisible to false runs
			// the listener's Hide branch, which means BindToModel must have been called first.
			e.Cancel = true;
			base.OnClosing(e);
			_viewModel.IsVisible = false;
		}
		private void MouseDownDrag(Object sender, MouseEventArgs e)
		{

			if (e.Button == MouseButtons.Left)
			{
				ReleaseCapture();
				// Capture taken by the header panel is released so the posted caption click lets
				// Windows start its own move loop.
				SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
			}
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// Hit-test messages are returned without reaching the base handler.
			if (m.Msg == 0x84)//WM_NCHITTEST 
				return;
			base.WndProc(ref m);
		}

		internal class CloseButton : Button
		{
			private UITheme _mode = UITheme.Modern;
			public CloseButton(UITheme mode)
			{
				_mode = mode;
			}
			/// <summary>
			/// Draws an X across the button's centre, with each stroke spanning 10 px. On the 40×40
			/// button the strokes run from (15,15) to (25,25) and from (15,25) to (25,15), in white
			/// for Modern and black otherwise.
			/// </summary>
			protected override void OnPaint(PaintEventArgs pevent)
			{
				base.OnPaint(pevent);
				Pen p = new Pen(new SolidBrush(_mode == UITheme.Modern ? Color.White : Color.Black), 1);
				Rectangle rect = new Rectangle(0, 0, Width, Height);
				pevent.Graphics.DrawLine(p, rect.X + rect.Width / 2 - 5, rect.Y + rect.Height / 2 - 5, rect.X + rect.Width / 2 + 5, rect.Y + rect.Height / 2 + 5);
				pevent.Graphics.DrawLine(p, rect.X + rect.Width / 2 - 5, rect.Y + rect.Height / 2 + 5, rect.X + rect.Width / 2 + 5, rect.Y + rect.Height / 2 - 5);
			}
		}
	}

}
