/*
 * A clickable tile for one data source: an icon and a name sit in a two-column table, and both
 * children forward their pointer and focus events to the tile so it acts as one control. Clicking
 * or keyboard selection runs the view model's Select command, and a double-click runs Select and
 * then Next. A binding on the model's Selected flag gives the tile focus and repaints it. The
 * background paint draws the border only while Selected is true, which is why each state change
 * ends in Invalidate or Refresh. Dispose releases the model's image and the binding subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class DataSourceButton : ContainerControl
	{
		public Color FocusBorderColor { get; } = SystemColors.ControlDark;
		public Color HoverColor { get; } = SystemColors.Control;

		readonly DataWizardUiFactory _ui;
		private readonly DataSourceButtonViewModel _viewModel;

		private Label _titleLabel;
		private PictureBox _iconBox;

		/// <summary>
		/// Holds the subscriptions made by BindToModel; ClearBindings disposes and empties it so
		/// that rebinding does not stack handlers.
		/// </summary>
		List<IDisposable> bindings = new List<IDisposable>();
		internal DataSourceButton(DataSourceButtonViewModel viewModel, DataWizardUiFactory ui)
		{
			_ui = ui;
			_viewModel = viewModel;
			// Set before the children are built; it uses the data source's ToString, while the
			// visible label shows its Name.
			AccessibleName = _viewModel.DataSource.ToString();
			InitializeComponent();
			BindToModel();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);
			_titleLabel = DataWizardUiFactory.Label(_viewModel.DataSource.Name, x =>
			{
				x.Name = "_titleLabel";
				x.Dock = DockStyle.Fill;
				x.TextAlign = ContentAlignment.MiddleLeft;
				x.TabIndex = 4;
				x.MouseHover += _iconBox_MouseHover;
				x.MouseEnter += _iconBox_MouseEnter;
				x.MouseLeave += _iconBox_MouseLeave;
				x.GotFocus += _iconBox_GotFocus;
				x.Click += _iconBox_Click;
				x.DoubleClick += _iconBox_DoubleClick;
			});
			_iconBox = new PictureBox();
			_iconBox.Margin = new Padding(4, 3, 4, 3);
			_iconBox.Name = "_iconBox";
			_iconBox.SizeMode = PictureBoxSizeMode.CenterImage;
			_iconBox.TabIndex = 3;
			_iconBox.TabStop = false;
			_iconBox.Dock = DockStyle.Fill;
			_iconBox.Image = _viewModel.Image;
			_iconBox.MouseHover += _iconBox_MouseHover;
			_iconBox.MouseEnter += _iconBox_MouseEnter;
			_iconBox.MouseLeave += _iconBox_MouseLeave;
			_iconBox.GotFocus += _iconBox_GotFocus;
			_iconBox.Click += _iconBox_Click;
			_iconBox.DoubleClick += _iconBox_DoubleClick;

			var panel = new TableLayoutPanel()
			{
				Padding = Padding.Empty,
				Dock = DockStyle.Fill,
				ColumnStyles =
				{
					DataWizardUiFactory.Column(34),
					DataWizardUiFactory.ColumnPercent(100)
				},
				RowStyles =
				{
					new RowStyle( SizeType.Percent, 100F )
				},
				BackColor = Color.Transparent
			};
			panel.Controls.Add(_iconBox, 0, 0);
			panel.Controls.Add(_titleLabel, 1, 0);
			Controls.Add(panel);
			Name = "DataSourceItemControl";
			DoubleBuffered = true;
			SetStyle(ControlStyles.Selectable, true);
			ResumeLayout(true);
		}

		private void _iconBox_DoubleClick(object sender, EventArgs e)
		{
			OnDoubleClick(e);
		}

		private void _iconBox_MouseEnter(object sender, EventArgs e)
		{
			OnMouseEnter(e);
		}
		private void _iconBox_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void _iconBox_GotFocus(object sender, EventArgs e)
		{
			OnGotFocus(e);
		}

		private void _iconBox_MouseLeave(object sender, EventArgs e)
		{
			OnMouseLeave(e);
		}

		private void _iconBox_MouseHover(object sender, EventArgs e)
		{
			OnMouseHover(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Tab and arrow keys only trigger a repaint here; whether they count as input keys is
			// still decided by the base result.
			if (TabStop)
			{
				switch (keyData)
				{
					case Keys.Tab:
					case Keys.Left:
					case Keys.Right:
					case Keys.Up:
					case Keys.Down:
						this.Invalidate();
						break;
				}
			}

			return base.IsInputKey(keyData);
		}

		protected override void OnEnter(EventArgs e)
		{
			Invalidate();
			base.OnEnter(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			Invalidate();
			base.OnLeave(e);
		}

		private void DrawBorder(Graphics g)
		{
			using (var p = new Pen(FocusBorderColor, 2.0f) { DashStyle = DashStyle.Solid })
			{
				g.DrawRectangle(p, ClientRectangle);
			}
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);
			// The border depends only on the model's Selected flag, not on real keyboard focus, so
			// OnEnter and OnLeave just invalidate to make this check run again.
			if (_viewModel.Selected)
			{
				DrawBorder(pevent.Graphics);
			}
		}

		public void BindToModel()
		{
			ClearBindings();
			bindings.AddRange(new IDisposable[]{
				this.Bind(_viewModel, m => m.Selected, (DataSourceButton rbtn, bool st) =>
					{
						// Reads the model rather than the bound value; rbtn.Select() goes through
						// the Select override below, so the Select command is executed again.
						if (_viewModel.Selected)
						{
							rbtn.Focus();
							rbtn.Select();
						}
						// Refresh paints synchronously, so the border appears or disappears at
						// once, including on the tile that has just lost selection.
						rbtn.Refresh();
					})
			});
		}

		private void ClearBindings()
		{
			bindings.ForEach(binding =>
			{
				if (binding != null) binding.Dispose();
			});
			bindings.Clear();
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			_viewModel.Select.Execute(null);
			Invalidate();
		}

		/// <summary>
		/// Reached by tabbing and by Select() calls, so moving onto a tile with the keyboard
		/// selects its data source just as a click does.
		/// </summary>
		protected override void Select(bool directed, bool forward)
		{
			base.Select(directed, forward);
			_viewModel.Select.Execute(null);
			Invalidate();
		}
		protected override void OnMouseHover(EventArgs e)
		{
			Invalidate();
			base.OnMouseHover(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			BackColor = HoverColor;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Leaving restores the factory's window colour rather than the colour the control had
			// before the hover.
			BackColor = _ui.Colors.Window;
			base.OnMouseLeave(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Refresh();
			base.OnGotFocus(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			_viewModel.Select.Execute(null);
			// Select is executed before Next, so a double-click on an unselected tile selects it
			// first and then runs Next.
			_viewModel.Next.Execute(null);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Refresh();
			base.OnLostFocus(e);
		}

		protected override void Dispose(bool disposing)
		{
			// The tile disposes the image it took from the view model, so that image must not be
			// used by another control after this one is disposed.
			if (disposing && _viewModel.Image != null)
			{
				_viewModel.Image.Dispose();
			}
			if (disposing)
			{
				ClearBindings();
			}

			base.Dispose(disposing);
		}
	}

}
