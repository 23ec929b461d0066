/*
 * Builds a borderless find dialog for a report viewer that the user drags by its header, and keeps
 * it in step with a FindDialogViewModel. The constructor builds the layout, applies localized
 * text, and wires header dragging and the close button. BindToModel ties the controls to the
 * model. The model's IsVisible flag shows or hides the form. The search text and match options are
 * bound both ways, and the buttons run the model's find and close commands. The model's Status and
 * SearchHistory are mirrored into the error label and the combo box. Closing only clears
 * IsVisible, so BindToModel must run, and OwnerControl must be set, before the dialog is shown or
 * closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System.Runtime.InteropServices;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal class FindDialogForm : Form, IColorableControl
	{
		private FindDialogViewModel _viewModel;
		private TableLayoutPanel tableLayoutPanel;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblError;
		private System.Windows.Forms.CheckBox cbMatchCase;
		private System.Windows.Forms.CheckBox cbMatchWholeWord;
		private ModernUIButton btnCancel;
		private ModernUIButton btnNext;
		private System.Windows.Forms.Label lblFind;
		private System.Windows.Forms.ComboBox tbSearch;
		private ModernUIButton btnPrev;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private CloseButton btnClose;
		private Label formLabel;
		private Panel headerPanel = new Panel();
		private Panel searchPanel = new Panel();
		private Panel searchSettings = new Panel();

		#region Form dragging

		/// <summary>
		/// Sending WM_NCLBUTTONDOWN with HT_CAPTION tells Windows that the left button went down on
		/// a caption, so the system runs its own window-move loop. MouseDownDrag relies on this.
		/// </summary>
		public const int WM_NCLBUTTONDOWN = 0xA1;
		public const int HT_CAPTION = 0x2;

		[DllImportAttribute("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImportAttribute("user32.dll")]
		public static extern bool ReleaseCapture();

		#endregion
		/// <summary>
		/// Draws an X made of two diagonals, each 10 pixels across, centred on the button. On a
		/// 40x40 button they run from (15,15) to (25,25) and from (15,25) to (25,15). The X is
		/// white in the Modern theme and black otherwise.
		/// </summary>
		internal class CloseButton : Button
		{
			UITheme _mode = UITheme.Modern;
			public CloseButton(UITheme mode)
			{
				_mode = mode;
			}
			protected override void OnPaint(PaintEventArgs pevent)
			{
				base.OnPaint(pevent);
				var pen = new Pen(new SolidBrush(_mode == UITheme.Modern ? Color.White : Color.Black), 1);
				var rec = new Rectangle(0, 0, this.Width, this.Height);
				pevent.Graphics.DrawLine(pen, rec.X + rec.Width / 2 - 5, rec.Y + rec.Height / 2 - 5,
					rec.X + rec.Width / 2 + 5, rec.Y + rec.Height / 2 + 5);
				pevent.Graphics.DrawLine(pen, rec.X + rec.Width / 2 - 5, rec.Y + rec.Height / 2 + 5,
					rec.X + rec.Width / 2 + 5, rec.Y + rec.Height / 2 - 5);
			}
		}

		/// <summary>
		/// _mode must be assigned before InitializeComponent, because that method passes it to
		/// CloseButton and uses it to pick panel colours.
		/// </summary>
		public FindDialogForm(UITheme mode)
		{
			_mode = mode;
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();
			this.headerPanel.MouseDown += MouseDownDrag;
			this.btnClose.Click += (x, y) => this.Close();
			WindowsShadow.ApplyShadows(this);
		}

		/// <summary>
		/// Lays out the table in rows: header in row 0, search box and buttons in row 2, options in
		/// row 3, error text in row 4 and Cancel in row 5. Rows 1 and 6 are empty spacers, and the
		/// row percentages add up to 100.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager
				resources = new System.ComponentModel.ComponentResourceManager(typeof(FindDialogForm));
			this.lblError = new System.Windows.Forms.Label();
			this.cbMatchCase = new System.Windows.Forms.CheckBox();
			this.cbMatchWholeWord = new System.Windows.Forms.CheckBox();
			this.btnCancel = new ModernUIButton();
			this.btnNext = new ModernUIButton();
			this.lblFind = new System.Windows.Forms.Label();
			this.tbSearch = new System.Windows.Forms.ComboBox();
			btnPrev = new ModernUIButton();
			btnClose = new CloseButton(this._mode);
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
			btnPrev.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(btnPrev, "btnPrev");
			btnPrev.Name = "btnPrev";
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
			this.Text = String.Empty;
			tableLayoutPanel = new TableLayoutPanel();
			this.tableLayoutPanel.BackColor = Color.White;
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.ColumnCount = 3;
			this.tableLayoutPanel.RowCount = 7;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 15F));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 5F));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 15F));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 5F));

			headerPanel = new Panel();
			this.headerPanel.Dock = DockStyle.Fill;
			this.headerPanel.Margin = new Padding(0);
			this.headerPanel.Name = "headerPanel";

			this.btnClose.Dock = DockStyle.Right;
			btnClose.FlatAppearance.BorderSize = 0;
			btnClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(199, 64, 49);
			btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(196, 43, 28);
			btnClose.FlatStyle = FlatStyle.Flat;
			this.btnClose.Location = new System.Drawing.Point(213, 0);
			this.btnClose.Name = "close";
			this.btnClose.Size = new System.Drawing.Size(40, 40);


			this.formLabel = new Label()
			{
				ForeColor = _mode == UITheme.Modern ? Color.White : Color.Black,
				Font = DefaultFontFactory.ApplicationDefaultFont,
				Text = ViewerStrings.FindDialogForm_Text,
				TextAlign = ContentAlignment.MiddleLeft,
				Dock = DockStyle.Left,
				Margin = Padding.Empty,
				AutoSize = true,
				Padding = new Padding(10, 5, 0, 0)
			};

			this.headerPanel.Controls.Add(this.formLabel);
			this.headerPanel.Controls.Add(this.btnClose);
			searchPanel = new Panel();
			this.searchPanel.Dock = DockStyle.Fill;
			this.searchPanel.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.searchPanel.Name = "searchPanel";

			var innersearchPanel = new Panel();
			innersearchPanel.Dock = DockStyle.Fill;
			innersearchPanel.Padding = new System.Windows.Forms.Padding(0, 4, 20, 0);
			innersearchPanel.Name = "searchPanel";
			innersearchPanel.Controls.Add(this.tbSearch);
			innersearchPanel.Controls.Add(this.lblFind);
			this.lblFind.Dock = DockStyle.Left;
			this.tbSearch.Dock = DockStyle.Left;
			this.btnNext.Dock = DockStyle.Right;
			this.btnPrev.Dock = DockStyle.Right;
			this.searchPanel.Controls.Add(this.btnNext);
			this.searchPanel.Controls.Add(this.btnPrev);
			this.searchPanel.Controls.Add(innersearchPanel);
			searchSettings = new Panel();
			this.searchSettings.Dock = DockStyle.Fill;
			this.searchSettings.Padding = new System.Windows.Forms.Padding(12, 0, 10, 1);
			this.searchSettings.Name = "searchSettings";
			this.cbMatchCase.Dock = DockStyle.Left;
			this.cbMatchWholeWord.Dock = DockStyle.Left;
			this.btnCancel.Dock = DockStyle.Right;

			this.searchSettings.Controls.Add(this.cbMatchCase);
			this.searchSettings.Controls.Add(this.cbMatchWholeWord);
			var cancelPanel = new Panel();
			cancelPanel.Dock = DockStyle.Fill;
			cancelPanel.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			cancelPanel.Name = "cancelPanel";
			cancelPanel.Controls.Add(this.btnCancel);
			var errorPanel = new Panel();
			errorPanel.Dock = DockStyle.Fill;
			errorPanel.Padding = new System.Windows.Forms.Padding(10, 0, 25, 0);
			errorPanel.Name = "errorPanel";
			errorPanel.Controls.Add(this.lblError);
			this.lblError.Dock = DockStyle.Fill;

			if (_mode == UITheme.Modern)
			{
				tableLayoutPanel.BackColor = Color.White;
				headerPanel.BackColor = ModernColors.Main;
				searchPanel.BackColor = Color.White;
				searchSettings.BackColor = Color.White;
				cancelPanel.BackColor = Color.White;
				innersearchPanel.BackColor = Color.White;
			}
			else
			{
				headerPanel.BackColor = Color.FromArgb(240, 243, 249);

				searchPanel.BackColor = SystemColors.Control;
				tableLayoutPanel.BackColor = SystemColors.Control;
				searchSettings.BackColor = SystemColors.Control;
				cancelPanel.BackColor = SystemColors.Control;
				innersearchPanel.BackColor = SystemColors.Control;
			}

			this.btnCancel.SetMode(_mode);
			this.btnNext.SetMode(_mode);
			btnPrev.SetMode(_mode);

			this.tableLayoutPanel.Controls.Add(headerPanel, 0, 0);
			this.tableLayoutPanel.Controls.Add(searchPanel, 0, 2);
			this.tableLayoutPanel.Controls.Add(searchSettings, 0, 3);
			this.tableLayoutPanel.Controls.Add(errorPanel, 0, 4);
			this.tableLayoutPanel.Controls.Add(cancelPanel, 0, 5);
		
			this.Controls.Add(tableLayoutPanel);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Overwrites the texts that resources.ApplyResources set, with the current ViewerStrings
		/// values.
		/// </summary>
		private void LocalizeComponent()
		{
			this.formLabel.Text = ViewerStrings.FindDialogForm_Text;
			this.btnCancel.Text = ViewerStrings.FindDialogForm_btnCancelText;
			this.btnNext.Text = ViewerStrings.FindDialogForm_btnNextText;
			this.btnPrev.Text = ViewerStrings.FindDialogForm_btnPrevText;
			this.cbMatchCase.Text = ViewerStrings.FindDialogForm_cbMatchCaseText;
			this.cbMatchWholeWord.Text = ViewerStrings.FindDialogForm_cbMatchWholeWordText;
			this.lblFind.Text = ViewerStrings.FindDialogForm_lblFindText;
			this.Text = ViewerStrings.FindDialogForm_Text;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Control OwnerControl { get; set; }

		/// <summary>
		/// The model subscriptions are released first, so no listener touches controls that are
		/// being disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_listeners.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private readonly DisposablesCollection _listeners = new DisposablesCollection();

		public void BindToModel(FindDialogViewModel viewModel)
		{
			if (viewModel == null)
			{
				throw new ArgumentNullException(nameof(viewModel));
			}

			_viewModel = viewModel;

			// When the dialog becomes visible, it is owned by and centred on the form that
			// contains OwnerControl. If there is no such form, OwnerControl owns it and it is
			// centred on the screen. When hidden, that owner form is brought to the front again.
			_listeners.Add(
				_viewModel.Listen(m => m.IsVisible, () =>
				{
					if (_viewModel.IsVisible)
					{
						var frm = OwnerControl.FindForm();
						if (frm != null)
						{
							Show(frm);
							CenterToParent();
						}
						else
						{
							Show(OwnerControl);
							CenterToScreen();
						}
					}
					else
					{
						Hide();
						var frm = OwnerControl.FindForm();
						if (frm != null)
							frm.BringToFront();
					}
				}),
				this.tbSearch.TwoWayBind(_viewModel, m => m.SearchString, (m, s) => m.SearchString = s,
					new ComboBoxTextAdapter(this.tbSearch)),
				this.btnNext.Bind(this._viewModel.FindNext),
				this.btnPrev.Bind(this._viewModel.FindPrevious),
				this.btnCancel.Bind(_viewModel.Close),
				this.cbMatchWholeWord.TwoWayBind(_viewModel, m => m.MatchWholeWord, (m, b) => m.MatchWholeWord = b,
					new CheckBoxAdapter(this.cbMatchWholeWord)),
				this.cbMatchCase.TwoWayBind(_viewModel, m => m.MatchCase, (m, b) => m.MatchCase = b,
					new CheckBoxAdapter(this.cbMatchCase)),
				this.lblError.Bind(_viewModel, model => model.Status, (lbl, status) =>
				{
					// Each end-of-pages status sets the same message as both the label text and
					// the ErrorProvider icon's tooltip. None, and any other value, clears both.
					switch (status)
					{
						case FindStatus.BeginningOfPages:
							lbl.Text = ViewerStrings.FindDialogViewModel_BeginninOfPages;
							errorProvider.SetError(lbl, ViewerStrings.FindDialogViewModel_BeginninOfPages);
							break;
						case FindStatus.EndOfPages:
							lbl.Text = ViewerStrings.FindDialogViewModel_EndOfPages;
							errorProvider.SetError(lbl, ViewerStrings.FindDialogViewModel_EndOfPages);
							break;
						case FindStatus.None:
						default:
							lbl.Text = String.Empty;
							errorProvider.SetError(lbl, null);
							break;
					}
				}),
				viewModel.ListenCollection(m => m.SearchHistory, args => SyncSearchHistory())
				);

			// Fills the combo box once with the history that already exists at bind time. Later
			// changes arrive through the collection listener.
			SyncSearchHistory();
		}

		/// <summary>
		/// Rebuilds the drop-down list in full on each call. Without a model, the list is left
		/// empty.
		/// </summary>
		private void SyncSearchHistory()
		{
			tbSearch.Items.Clear();

			if (_viewModel == null) return;

			foreach (var row in _viewModel.SearchHistory)
				tbSearch.Items.Add(row);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// The close is always cancelled so the form can be reused. Clearing IsVisible then
			// makes the IsVisible listener hide it.
			e.Cancel = true;

			base.OnClosing(e);

			_viewModel.IsVisible = false;
		}

		/// <summary>
		/// Releases the mouse capture the header panel took on mouse down, then passes the press to
		/// Windows as a caption click so the system moves the window.
		/// </summary>
		private void MouseDownDrag(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				ReleaseCapture();
				SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
			}
		}
		protected override void WndProc(ref Message m)
		{
			// Hit-test messages (WM_NCHITTEST, 0x84) are dropped without default processing, so
			// moving the window goes through MouseDownDrag.
			if (m.Msg == 0x84) return;
			base.WndProc(ref m);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEnumerable<ColorableElement> GetElements()
		{
			// Joins the theme elements of the containers and the three buttons into one lazy
			// sequence.
			return this.tableLayoutPanel.GetComponentElements()
				.Concat(this.headerPanel.GetComponentElements())
				.Concat(this.searchPanel.GetComponentElements())
				.Concat(this.searchSettings.GetComponentElements())
				.Concat(this.btnCancel.GetComponentElements())
				.Concat(this.btnNext.GetComponentElements())
				.Concat(this.btnPrev.GetComponentElements())
				;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls()
		{
			// Only the direct children of these four containers are checked for IColorableControl.
			// Controls nested deeper, such as those in the inner search panel, are not reached.
			IEnumerable<IColorableControl> _colorable = tableLayoutPanel.Controls.OfType<IColorableControl>();
			_colorable = _colorable.Concat(headerPanel.Controls.OfType<IColorableControl>());
			_colorable = _colorable.Concat(searchPanel.Controls.OfType<IColorableControl>());
			_colorable = _colorable.Concat(searchSettings.Controls.OfType<IColorableControl>());
			return _colorable;
		}

		private UITheme _mode = UITheme.Modern;
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors { get; set; }
	}
}
