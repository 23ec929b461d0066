using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.Viewer.Common;

using Font = System.Drawing.Font;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Color = System.Drawing.Color;
	partial class ReportTypeButton : Control
	{
		internal ReportTypeButton(ReportTypeViewModel viewModel, BindingContext ui)
		{
			_viewModel = viewModel;
			// Gives screen readers a name, since the control draws its own text through child
			// labels rather than Text.
			AccessibleName = _viewModel.ReportType.ToString();
			_ui = ui;

			InitializeComponent();
			BindToModel();
		}

		void InitializeComponent()
		{
			SuspendLayout();

			Margin = new Padding(3); // default
			DoubleBuffered = true;
			SetStyle(ControlStyles.Selectable, true);

			TabStop = true;

			_pictureBox = new PictureBox
			{
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left,
				Margin = new Padding(7),
				Size = new Size(34, 39),
				MaximumSize = new Size(34, 39),
				SizeMode = PictureBoxSizeMode.CenterImage,
				Image = _viewModel.Image
			};

			var layout = new TableLayoutPanel
			{
				Dock = DockStyle.Fill,
				RowStyles =
				{
					new RowStyle(SizeType.Percent, 50),
					new RowStyle(SizeType.AutoSize),
					new RowStyle(SizeType.AutoSize),
					new RowStyle(SizeType.Percent, 50)
				},
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				ColumnStyles =
				{
					new ColumnStyle(SizeType.AutoSize),
					new ColumnStyle(SizeType.Percent, 100)
				},
				BackColor = Color.Transparent
			};

			_titleLabel = _ui.Label(_viewModel.Caption, a =>
			{
				a.Font = new Font(_ui.TextFont, FontStyle.Bold);
				a.Dock = DockStyle.Fill;
				a.AutoEllipsis = true;
				a.TabStop = false;
			});

			_descriptionLabel = _ui.Label(_viewModel.Description, a =>
			{
				a.Dock = DockStyle.Fill;
				a.AutoEllipsis = true;
				a.TabStop = false;
			});

			layout.Controls.Add(_pictureBox, 0, 0);
			layout.SetRowSpan(_pictureBox, 4);
			layout.Controls.Add(_titleLabel, 1, 1);
			layout.Controls.Add(_descriptionLabel, 1, 2);

			Controls.Add(layout);

			SetChildrenHandlers(layout);
			foreach (Control child in layout.Controls)
			{
				SetChildrenHandlers(child);
			} 

			ResumeLayout(true);
		}

		/// <summary>
		/// Navigation keys only trigger a repaint here; whether they count as input keys is still
		/// left to the base class.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (!TabStop)
				return base.IsInputKey(keyData);

			switch (keyData)
			{
				case Keys.Tab:
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					Invalidate();
					break;
			}

			return base.IsInputKey(keyData);
		}

		protected override void OnEnter(System.EventArgs eventArgs)
		{
			Invalidate();
			base.OnEnter(eventArgs);
		}

		protected override void OnLeave(System.EventArgs eventArgs)
		{
			Invalidate();
			base.OnLeave(eventArgs);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			if (_viewModel.Selected)
			{
				// The two-pixel border marks the selected type and follows the view model's
				// Selected flag, not keyboard focus.
				using (var pen = new Pen(_focusBorderColor, 2) { DashStyle = System.Drawing.Drawing2D.DashStyle.Solid })
				{
					e.Graphics.DrawRectangle(pen, ClientRectangle);
				}
			}
		}

		public void BindToModel()
		{
			ClearBindings();
			bindings.AddRange(new[]
			{
				this.Bind(_viewModel, m => m.Selected, (a, b) =>
				{
					// Only a button becoming selected takes focus; deselected buttons just
					// repaint.
					if (_viewModel.Selected)
					{
						a.Focus();
						a.Select();
					}
					a.Refresh();
				})
			});
		}

		void ClearBindings()
		{
			// Entries may be null, so each one is checked before disposal.
			bindings.ForEach(a => a?.Dispose());
			bindings.Clear();
		}

		protected override void Select(bool directed, bool forward)
		{
			base.Select(directed, forward);
			// Keyboard selection goes through the same Select command as a mouse click, so tab
			// order and clicks stay in step.
			_viewModel.Select.Execute(null);
			Invalidate();
		}

		void ChildOnClick(object sender, System.EventArgs e)
		{
			_viewModel.Select.Execute(null);
			Invalidate();
		}

		void ChildOnDoubleClick(object sender, System.EventArgs e)
		{
			_viewModel.Select.Execute(null);
			// Double-click selects before Next runs, so Next always sees this report type as the
			// chosen one.
			_viewModel.Next.Execute(null);
			Invalidate();
		}

		protected override void OnMouseEnter(System.EventArgs e)
		{
			BackColor = _hoverColor;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			BackColor = _ui.Colors.Window;
			base.OnMouseLeave(e);
		}

		protected override void OnGotFocus(System.EventArgs e)
		{
			Refresh();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(System.EventArgs e)
		{
			Refresh();
			base.OnLostFocus(e);
		}

		protected override void Dispose(bool disposing)
		{
			// Disposing the button also disposes the view model's image, so that image must not be
			// shared with other controls.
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

		Color _focusBorderColor = SystemColors.ControlDark;
		Color _hoverColor = SystemColors.Control;
		System.Collections.Generic.List<System.IDisposable> bindings = new System.Collections.Generic.List<System.IDisposable>();
	}
}
