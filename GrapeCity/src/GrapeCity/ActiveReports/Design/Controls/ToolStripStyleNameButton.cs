/*
 * Shows a toolbar button for editing a style name. It paints the current value's text in a
 * bordered white box, and SelectValue sizes the StyleNameEditor to the button and stores what
 * EditValue returns. The button also serves as the service provider for that editor call. It
 * answers from its own component services first and then from the designer host, so the editor can
 * reach designer services through it.
 */
namespace GrapeCity.ActiveReports.Design.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	internal sealed class ToolStripStyleNameButton : ToolStripDropDownButtonEx, IServiceProvider
	{
		private readonly StyleNameEditor _editor;
		private readonly Designer _designer;
		private object _value;
		private readonly Font _defaultFont = new Font("Tahoma", 8.25f);

		/// <summary>
		/// Initializes a new instance of the ToolStripStyleNameButton class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public ToolStripStyleNameButton(StyleNameEditor editor, Designer designer)
		{
			this._editor = editor;
			this._designer = designer;
		}

		internal override object Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
				this.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// A null value paints as an empty box; when disabled, only the border is drawn.
			string name = this._value == null ? string.Empty : this._value.ToString();
			Rectangle contentRectangle = this.ContentRectangle;
			Pen rectPen = this.Enabled ? SystemPens.ActiveBorder : SystemPens.InactiveBorder;
			e.Graphics.DrawRectangle(rectPen, contentRectangle);
			contentRectangle.Inflate(-1, -1);
			if (!this.Enabled)
			{
				ControlPaint.DrawStringDisabled(e.Graphics, string.Empty, _defaultFont, Color.FromKnownColor(KnownColor.ControlLight), contentRectangle, null);
				return;
			}
			e.Graphics.FillRectangle(Brushes.White, contentRectangle);
			e.Graphics.DrawString(name, _defaultFont, Brushes.Black, contentRectangle);
		}

		protected override object SelectValue()
		{
			this._editor.Width = this.Width;
			// Passing this as the provider routes the editor's service lookups through GetService
			// below, and the Value setter invalidates the button so the new name is repainted.
			this.Value = this._editor.EditValue(this, this.Value);
			return this.Value;
		}

		/// <summary>
		/// Gets a service object of the specified type.
		/// </summary>
		public object GetService(Type serviceType)
		{
			// Falls back to the designer host only when the base lookup returns null.
			object x = base.GetService(serviceType);
			if (x != null)
				return x;
			return this._designer.DesignerHost.GetService(serviceType);
		}
	}
}
