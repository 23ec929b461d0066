/*
 * Shows a toolbar button that picks a colour. The constructor takes the colour editor from an
 * IColorEditorProvider service when one is registered, and otherwise creates a stock ColorEditor.
 * SelectValue opens that editor seeded with the current colour and keeps whatever it returns. The
 * value starts as ControlDark.
 */
namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ToolStripDropDownColorButton : ToolStripDropDownButtonEx
	{
		private readonly System.Drawing.Design.ColorEditor _colorEditor;
		private System.Drawing.Color _value;

		/// <summary>
		/// Initializes a new instance of the ToolStripDropDownColorButton class.
		/// </summary>
		public ToolStripDropDownColorButton(System.IServiceProvider serviceProvider)
		{
			this._value = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlDark);
			// The as-cast yields null when the service is absent or of another type, which selects
			// the stock ColorEditor.
			var clrSelector = serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.IColorEditorProvider)) as GrapeCity.ActiveReports.Design.Win.Internal.IColorEditorProvider;
			if (clrSelector == null)
			{
				this._colorEditor = new System.Drawing.Design.ColorEditor();
			}
			else
			{
				this._colorEditor = clrSelector.Editor;
			}
			this.ShowDropDownArrow = false;
		}

		/// <summary>
		/// Returns the default size for edit tool strip items.
		/// </summary>
		protected override System.Drawing.Size DefaultSize => GrapeCity.ActiveReports.Design.Win.Internal.DpiScaler.ScaleToCurrentDpi(new System.Drawing.Size(20, 22));

		/// <summary>
		/// Selects the new value,
		/// </summary>
		protected override object SelectValue()
		{
			// The returned colour is stored before being returned, so Value reads the same colour
			// afterwards.
			this._value = (System.Drawing.Color)this._colorEditor.EditValue(this, this._value);
			return this._value;
		}

		internal override object Value
		{
			get
			{
				return this._value;
			}
			set
			{
				// Null assignments are ignored and keep the previous colour; a value that is not a
				// Color fails the cast.
				if (value == null)
					return;
				this._value = (System.Drawing.Color)value;
			}
		}
	}
}
