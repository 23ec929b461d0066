/*
 * Font button that paints the current value's text in a bordered white box. When it opens, it runs
 * the given BaseFontEditor with this button as the service provider, sized to the button's width.
 * The edited result becomes Value and triggers a repaint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal sealed class ToolStripFontButton : ToolStripDropDownButtonEx
    {
        private readonly BaseFontEditor _editor;
        private readonly Font _defaultFont = DefaultFontFactory.ApplicationDefaultFont;

        public ToolStripFontButton(BaseFontEditor editor)
        {
            _editor = editor;
        }

        private object _value;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal override object Value
        {
            get => _value;
            set
            {
                _value = value;
                // Repaints so the new value's text shows at once.
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // A null value paints as empty text.
            var theName = (_value == null) ? string.Empty : _value.ToString();
            var contentRectangle = ContentRectangle;
            var pen = (Enabled) ? SystemPens.ActiveBorder : SystemPens.InactiveBorder;
            e.Graphics.DrawRectangle(pen, contentRectangle);

            // Shrinks the rectangle by one pixel on every side so the fill below does not cover
            // the border.
            contentRectangle.Inflate(-1, -1);

            // When disabled, an empty string is drawn, so only the border shows.
            if (!Enabled)
            {
                ControlPaint.DrawStringDisabled(
                    e.Graphics, string.Empty, _defaultFont, Color.FromKnownColor(KnownColor.ControlLight), contentRectangle, null);
                return;
            }

            e.Graphics.FillRectangle(Brushes.White, contentRectangle);
            e.Graphics.DrawString(theName, _defaultFont, Brushes.Black, contentRectangle);
        }

        protected override object SelectValue()
        {
            // Matches the editor's width to the button before editing; the Value setter then
            // repaints with the result.
            _editor.Width = Width;
            Value = _editor.EditValue(this, Value);
            return Value;
        }
    }
}
