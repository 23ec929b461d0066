using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/// <summary>
	/// Written from its callers (the section report designer's border dialog and style sheet): a
	/// colour swatch that opens a ColorEditor (the designer's, when it hands one in) in a drop-down
	/// below itself. Color holds the choice; ColorChanged fires whenever it changes.
	/// </summary>
	internal class DDColorDropDown : UserControl, IServiceProvider, IWindowsFormsEditorService
	{
		private Color _color = Color.Empty;
		private ColorEditor _editor;
		private ToolStripDropDown _dropDown;

		public event EventHandler ColorChanged;

		public DDColorDropDown()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ColorEditor Editor
		{
			get { return _editor ?? (_editor = new ColorEditor()); }
			set { _editor = value; }
		}

		public Color Color
		{
			get { return _color; }
			set
			{
				if (_color == value)
					return;
				_color = value;
				Invalidate();
				ColorChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int arrow = Math.Min(16, Width / 3);
			var swatch = new Rectangle(2, 2, Width - arrow - 5, Height - 5);
			if (_color.IsEmpty || _color.A == 0)
				e.Graphics.FillRectangle(SystemBrushes.Window, swatch);
			else
				using (var brush = new SolidBrush(_color))
					e.Graphics.FillRectangle(brush, swatch);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, swatch);
			ControlPaint.DrawComboButton(e.Graphics, new Rectangle(Width - arrow - 1, 1, arrow, Height - 2), ButtonState.Flat);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (!Enabled)
				return;
			object value = Editor.EditValue(null, this, _color);
			if (value is Color)
				Color = (Color)value;
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
		}

		void IWindowsFormsEditorService.DropDownControl(Control control)
		{
			_dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoClose = true };
			_dropDown.Items.Add(new ToolStripControlHost(control) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = control.Size });
			_dropDown.Show(this, new Point(0, Height));
			control.Focus();
			// The editor reads its value back once this returns, so wait until the drop-down closes.
			while (_dropDown.Visible)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			_dropDown.Items.Clear();
			_dropDown.Dispose();
			_dropDown = null;
		}

		void IWindowsFormsEditorService.CloseDropDown()
		{
			_dropDown?.Close();
		}

		DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
		{
			return dialog.ShowDialog(this);
		}
	}
}
