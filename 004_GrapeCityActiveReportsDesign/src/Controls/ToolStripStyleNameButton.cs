/*
 * Style-name button that works like the font button: it paints the current value's text in a
 * bordered white box and runs a StyleNameEditor when it opens. It is also its own service
 * provider. Lookups go first to the base class, which supplies the drop-down editor service, and
 * fall back to the designer host's services when the base class returns null. This lets the editor
 * reach designer services while still using this button to show its drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal sealed class ToolStripStyleNameButton : ToolStripDropDownButtonEx, IServiceProvider
    {
        private readonly StyleNameEditor _editor;
        private readonly Designer _designer;
        private readonly Font _defaultFont = DefaultFontFactory.ApplicationDefaultFont;

        public ToolStripStyleNameButton(StyleNameEditor editor, Designer designer)
        {
            _editor = editor;
            _designer = designer;
        }

        private object _value;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal override object Value
        {
            get => _value;
            set
            {
                _value = value;
                // Repaints so the new style name shows at once.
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

            // Insets by one pixel so the white fill keeps the border visible.
            contentRectangle.Inflate(-1, -1);

            // Disabled state draws no text, leaving only the border.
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
            // Sizes the editor to the button; EditValue receives this button, so its service
            // lookups go through GetService below.
            _editor.Width = Width;
            Value = _editor.EditValue(this, Value);
            return Value;
        }
        /// <summary>
        /// Hides the inherited GetService and re-implements IServiceProvider, so editors calling
        /// through the interface reach this version. Base answers win; only requests that return
        /// null go on to the designer host.
        /// </summary>
        public new object GetService(Type serviceType)
        {
            var original = base.GetService(serviceType);
            if (original != null)
                return original;

            return _designer.DesignerHost.GetService(serviceType);
        }
    }
}
