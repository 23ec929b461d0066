/*
 * Color picker button for the tool strip. When it opens, it runs a ColorEditor and stores the
 * picked Color. The editor comes from the host's IColorEditorProvider service when one is
 * registered; otherwise a new one is created.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using ColorEditorBase = GrapeCity.ActiveReports.Design.Win.Internal.IColorEditorProvider;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal class ToolStripDropDownColorButton : ToolStripDropDownButtonEx
    {
        private readonly ColorEditor _colorEditor;
        private Color _value;

        public ToolStripDropDownColorButton(IServiceProvider host)
        {
            // Starting colour until Value is set or the user picks one.
            _value = Color.FromKnownColor(KnownColor.ControlDark);

            if (host.GetService(typeof(ColorEditorBase)) is not ColorEditorBase colorEditorBase)
            {
                _colorEditor = new ColorEditor();
            }
            else
            {
                _colorEditor = colorEditorBase.Editor;
            }

            ShowDropDownArrow = false;

            Font = DefaultFontFactory.ApplicationDefaultFont;
        }

        protected override Size DefaultSize => DpiScaling.Scale(new Size(20, 22));

        protected override object SelectValue()
        {
            // Passing this as the service provider lets the base class host the editor's
            // drop-down; the result is cast to Color.
            _value = (Color)_colorEditor.EditValue(this, _value);
            return _value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal override object Value
        {
            get => _value;
            set
            {
                // Null is ignored and keeps the previous colour; any other non-Color value throws
                // on the cast.
                if (value == null)
                    return;
                _value = (Color)value;
            }
        }
    }
}
