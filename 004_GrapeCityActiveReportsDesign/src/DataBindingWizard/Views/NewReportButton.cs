/*
 * Draws one selectable report-type option in the wizard, wrapping a panel from DataWizardUiFactory
 * that shows caption, description, image and, when the option is disabled, a hint. A click on any
 * child runs the view model's Select command, and a double-click also runs Next. A binding on
 * Selected focuses and repaints the control, and the background paint draws a border while the
 * option is selected. Hovering swaps the back colour, and focus or navigation-key changes only
 * trigger a repaint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using Size = System.Drawing.Size;
    using Color = System.Drawing.Color;
	internal class NewReportButton : Control
	{
		private readonly DataWizardUiFactory _ui;
		private readonly NewReportButtonViewModel _viewModel;
		private Color _focusBorderColor = SystemColors.ControlDark;
		private Color _hoverColor = SystemColors.Control;

		internal NewReportButton(NewReportButtonViewModel viewModel, DataWizardUiFactory ui)
		{
			// With GrowAndShrink, an AutoSize button can shrink back to its preferred size as well
			// as grow.
			SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
			_ui = ui;
			_viewModel = viewModel;
			// The accessible name is the text form of the ReportType value.
			AccessibleName = _viewModel.ReportType.ToString();
			InitializeComponent(_viewModel.Enabled);
			BindToModel();
		}

		public override bool AutoSize
		{
			get => base.AutoSize;
			set
			{
				base.AutoSize = value;
			}
		}

		private void InitializeComponent(bool optionEnabled)
		{
			SuspendLayout();
			Margin = new Padding(3);
			DoubleBuffered = true;
			SetStyle(ControlStyles.Selectable, true);
			TabStop = true;
			var panel = DataWizardUiFactory.WideClickablePanelWithIcon(_viewModel.Caption,
				_viewModel.Description, _viewModel.Image, optionEnabled ? null : _viewModel.Hint);
			Controls.Add(panel);
			SetChildrenHandlers(panel);
			foreach (var control in panel.Controls.Cast<Control>())
			{
				SetChildrenHandlers(control);
				control.Enabled = Enabled && (control is LinkLabel) | optionEnabled;
			}
			ResumeLayout(true);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			if (TabStop)
			{
				// Navigation keys only trigger a repaint so the border redraws. The base result is
				// returned unchanged.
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
			// The border follows the view model's Selected flag, not keyboard focus.
			if (_viewModel.Selected)
			{
				var borderColorAndSize = new Pen(_focusBorderColor, 2f) { DashStyle = DashStyle.Solid };
				using (var borderPen = borderColorAndSize)
				{
					e.Graphics.DrawRectangle(borderPen, ClientRectangle);
				}
			}
		}

		private void SetChildrenHandlers(Control child)
		{
			child.Click += ChildOnClick;
			// Child enter and leave events are forwarded so hover colouring covers the whole
			// button.
			child.MouseEnter += (_, e) => OnMouseEnter(e);
			child.MouseLeave += (_, e) => OnMouseLeave(e);
			child.DoubleClick += ChildOnDoubleClick;
			if (child is LinkLabel link)
				link.LinkClicked += Link_LinkClicked;
		}

		/// <summary>
		/// Opens the link's LinkData string through the shell. Any failure is swallowed.
		/// </summary>
		private void Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
				{
					FileName = e.Link.LinkData as string,
					UseShellExecute = true
				});
			}
			catch { /*invalid link or cannot start application - ignore*/ }
		}

		/// <summary>
		/// Keeps binding subscriptions so ClearBindings can dispose them. BindToModel clears them
		/// first, so repeated calls do not stack handlers.
		/// </summary>
		private List<IDisposable> bindings = new List<IDisposable>();
		public void BindToModel()
		{
			ClearBindings();
			bindings.AddRange(new IDisposable[] {
				this.Bind(_viewModel, m=>m.Selected, (rbtn, st) =>
				{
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
			bindings.ForEach(binding =>
			{
				if (binding != null)
					binding.Dispose();
			});
			bindings.Clear();
		}

		/// <summary>
		/// Keyboard and programmatic selection route here. The control accepts selection only when
		/// the Select command can execute, and then marks this option selected in the model.
		/// </summary>
		protected override void Select(bool directed, bool forward)
		{
			if (_viewModel.Select.CanExecute(null))
			{
				base.Select(directed, forward);
				(_viewModel.Select as ICommand).Execute(null);
				Invalidate();
			}
		}

		private void ChildOnClick(object sender, EventArgs e)
		{
			if (_viewModel.Select.CanExecute(null))
			{
				(_viewModel.Select as ICommand).Execute(null);
				Invalidate();
			}
		}

		/// <summary>
		/// Select runs before Next, so the wizard advances with this option chosen.
		/// </summary>
		private void ChildOnDoubleClick(object sender, EventArgs e)
		{
			if (_viewModel.Select.CanExecute(null))
			{
				(_viewModel.Select as ICommand).Execute(null);
				(_viewModel.Next as ICommand).Execute(null);
				Invalidate();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// Hover colouring and the base mouse events apply only while both the control and the
			// option are enabled.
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
				// Leaving restores the factory's window colour.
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

		/// <summary>
		/// The control disposes the view model's image along with its bindings when it is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _viewModel.Image != null)
			{
				_viewModel.Image.Dispose();
			}
			if (disposing) ClearBindings();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Width is taken from the proposed size, and height is the tallest child's preferred
		/// height. Children preferring heights 60 and 80 give (proposed width, 80). With no
		/// children it falls back to the base size.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			var children = Controls.OfType<Control>();
			return (!children.Any()) ? base.GetPreferredSize(proposedSize)
				: new Size(
					(proposedSize.Width),
					children.Max(c => c.GetPreferredSize(proposedSize).Height)
					);
		}
	}
}
