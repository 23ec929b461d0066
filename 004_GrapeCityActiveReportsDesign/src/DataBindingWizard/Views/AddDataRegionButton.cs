/*
 * A selectable, focusable tile for one data region option. It hosts a clickable panel built from
 * the view model's caption, description and image, plus the hint when the option is disabled, and
 * routes clicks, double-clicks and hover from the child controls to itself. A click runs the view
 * model's Select command, and a double-click also runs Next. A binding on Selected moves focus to
 * the tile and repaints it, drawing a 2-pixel border while selected. Bindings are cleared before
 * rebinding and on disposal, which also disposes the view model's image.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class AddDataRegionButton: Control
	{
		private readonly DataWizardUiFactory _ui;
		private readonly SelectDataRegionButtonViewModel _viewModel;
		private readonly Color _focusBorderColor = SystemColors.ControlDark;
		private readonly Color _hoverColor = SystemColors.Control;
		private readonly List<IDisposable> bindings = new List<IDisposable>();

		internal AddDataRegionButton(SelectDataRegionButtonViewModel viewModel, DataWizardUiFactory ui, bool optionEnabled)
		{
			// GrowAndShrink lets the tile take exactly the size that GetPreferredSize reports,
			// smaller as well as larger.
			SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
			_ui = ui;
			_viewModel = viewModel;
			AccessibleName = _viewModel.DataRegionType.ToString();
			InitializeComponent(optionEnabled);
			BindToModel();
		}

		public override bool AutoSize
		{
			get => base.AutoSize;
			set => base.AutoSize = value;
		}

		private void InitializeComponent(bool optionEnabled)
		{
			SuspendLayout();
			Margin = new Padding(3);
			DoubleBuffered = true;
			SetStyle(ControlStyles.Selectable, true);
			TabStop = true;
			var table = DataWizardUiFactory.WideClickablePanelWithIcon(_viewModel.Caption, _viewModel.Description, _viewModel.Image, optionEnabled ? null : _viewModel.Hint);
			Controls.Add(table);
			SetChildrenHandlers(table);
			foreach (Control control in table.Controls)
			{
				SetChildrenHandlers(control);
				control.Enabled = Enabled && (control is LinkLabel || optionEnabled);
			}
			ResumeLayout(true);
		}

		/// <summary>
		/// Navigation keys only trigger a repaint so the focus border is redrawn; the base result
		/// still decides whether the key counts as input.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (TabStop)
			{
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

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			if (_viewModel.Selected)
			{
				using (Pen focusBorder = new Pen(_focusBorderColor, 2) { DashStyle = DashStyle.Solid })
				{
					e.Graphics.DrawRectangle(focusBorder, ClientRectangle);
				}
			}
		}

		private void SetChildrenHandlers(Control child)
		{
			child.Click += ChildOnClick;
			// Hover on a child is treated as hover on the tile, so the highlight covers the whole
			// tile rather than just its bare background.
			child.MouseEnter += (_, e) => { OnMouseEnter(e); };
			child.MouseLeave += (_, e) => { OnMouseLeave(e); };
			child.DoubleClick += ChildOnDoubleClick;
			if (child is LinkLabel link)
			{
				link.LinkClicked += Link_LinkClicked;
			}
		}

		private void Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// The link's data is used as the shell target; any launch failure, including
				// missing link data, is swallowed.
				Process.Start(new ProcessStartInfo() { FileName = e.Link.LinkData as string, UseShellExecute = true });
			}
			catch
			{ 
				// do nothing
			}
		}

		public void BindToModel()
		{
			ClearBindings();
			bindings.AddRange(new[]
			{
				this.Bind(_viewModel, m => m.Selected, (rbtn, st) =>
				{
					// When Selected turns true the tile takes focus; Refresh repaints at once so
					// the border appears or disappears immediately.
					if (_viewModel.Selected)
					{
						rbtn.Focus();
						rbtn.Select();
					}
					rbtn.Refresh();
				})
			});
		}

		private void ClearBindings()
		{
			bindings.ForEach(binding => binding?.Dispose());
			bindings.Clear();
		}

		/// <summary>
		/// If Select cannot execute, base selection is skipped, so keyboard navigation does not
		/// focus this tile.
		/// </summary>
		protected override void Select(bool directed, bool forward)
		{
			if (_viewModel.Select.CanExecute(null))
			{
				base.Select(directed, forward);
				_viewModel.Select.Execute(null);
				Invalidate();
			}
		}

		private void ChildOnClick(object sender, EventArgs e)
		{
			if (_viewModel.Select.CanExecute(null))
			{
				_viewModel.Select.Execute(null);
				Invalidate();
			}
		}

		private void ChildOnDoubleClick(object sender, EventArgs e)
		{
			if (_viewModel.Select.CanExecute(null))
			{
				_viewModel.Select.Execute(null);
				_viewModel.Next?.Execute(null);
				Invalidate();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// Both the control and the view model must be enabled; otherwise the colour is
			// unchanged and the base event is not raised.
			if (Enabled && _viewModel.Enabled)
			{
				BackColor = _hoverColor;
				base.OnMouseEnter(e);
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (Enabled && _viewModel.Enabled)
			{
				// Restores the window colour from the factory palette rather than the earlier
				// BackColor.
				BackColor = _ui.Colors.Window;
				base.OnMouseLeave(e);
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Refresh();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Refresh();
			base.OnLostFocus(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				 _viewModel.Image?.Dispose();
			}
			if (disposing)
			{
				ClearBindings();
			}
			base.Dispose(disposing);
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			var controls = this.Controls.OfType<Control>();
			// Width is taken from the proposal and height from the tallest child at that width,
			// e.g. a 400 by 0 proposal with a child preferring 72 gives 400 by 72.
			return !controls.Any() ? base.GetPreferredSize(proposedSize) : new Size(proposedSize.Width, controls.Max(c => c.GetPreferredSize(proposedSize).Height));
		}
	}
}
