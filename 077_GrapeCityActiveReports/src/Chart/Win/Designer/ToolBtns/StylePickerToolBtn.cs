/*
 * Works both as a drop-down that hosts a style editor and as a painter that draws the current
 * style name on a toolbar button. ObjectType and ObjectValue are passed on to the hosted editor.
 * styleName is the shared state: it is set by a pick in the editor or by OnObjectChanged, and it
 * is read by Draw and SelectedStyleTemplate. A pick other than the custom item raises StyleChanged
 * with the template that StyleManager resolves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Styling;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Chart.Styling;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    sealed class StylePickerToolBtn : ToolStripDropDown, IButtonPainter
    {
        Type objectType;
        object objectValue;

        /// <summary>
        /// This control is the drop-down's only item, and the property accessors reach it again
        /// through Items[0].
        /// </summary>
        StyleEditorControl control = new StyleEditorControl();
        public TemplateSelectedHandler StyleChanged;

        string styleName = string.Empty;

        public StylePickerToolBtn()
        {
            // set the initial value for containing StyleEditorControl component
            control.BackColor = Color.AliceBlue;
            // The host has AutoSize turned off and copies this size, so the drop-down stays 138 by
            // 98.
            control.Size = new Size(138, 98);
            control.Value = styleName;
            control.ValueChanged += ctl_Picked;
            // add StyleEditorControl into DropDown container
            this.Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = control.Size });
        }


        public Type ObjectType
        {
            get { return objectType; }
            set
            {
                objectType = value;
                ((StyleEditorControl)((ToolStripControlHost)Items[0]).Control).Type = value;
            }
        }
        public object ObjectValue
        {
            get { return ((StyleEditorControl)((ToolStripControlHost)Items[0]).Control).ObjectValue; }
            set
            {
                objectValue = value;
                ((StyleEditorControl)((ToolStripControlHost)Items[0]).Control).ObjectValue = value;
            }
        }
        /// <summary>
        /// The template is resolved from ObjectType and styleName, so it changes after a pick or
        /// after OnObjectChanged.
        /// </summary>
        public object SelectedStyleTemplate
        {
            get
            {
                return StyleManager.GetValue(ObjectType, styleName);
            }
        }

        /// <summary>
        /// This reads the field last assigned through the ObjectValue setter, not the editor's
        /// current value.
        /// </summary>
        public void OnObjectChanged()
        {
            styleName = StyleManager.GetName(objectValue, null);
        }

        /// <summary>
        /// Example: bounds (10,5,50,20) becomes (10,6,50,18) after Inflate, then (7,6,50,18) after
        /// Offset, then (7,6,53,18). The border drawn below is 65 wide.
        /// </summary>
        void IButtonPainter.Draw(Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
        {
            bounds.Inflate(0, -1);
            bounds.Offset(-3, 0);
            bounds.Width += 3;
            g.FillRectangle(SystemBrushes.Window, bounds);

            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Near;
            fmt.LineAlignment = StringAlignment.Center;
            fmt.FormatFlags = StringFormatFlags.NoWrap;

            g.DrawString(styleName, this.Font, SystemBrushes.ControlText, bounds, fmt);
            Rectangle r = bounds;
            r.Width += 12;
            g.DrawRectangle(new Pen(SystemColors.Window), r);

            // When the button is disabled, a hatch is drawn over the text.
            if (!enabled)
                GraphicsHelper.FillHatchBackground(g, bounds);
        }

        void ctl_Picked(object sender, EventArgs e)
        {
            var el = (sender as StyleEditorControl);
            if (el?.Value != null)
            {
                styleName = el.Value;
                // Choosing the custom item still updates styleName but does not raise
                // StyleChanged.
                if (StyleChanged != null && styleName != StyleManager.ItemCustom)
                    StyleChanged(this, StyleManager.GetValue(ObjectType, styleName));
            }
            // The drop-down closes after every value change, including one with a null Value.
            if (el.Parent is ToolStripDropDown)
                ((ToolStripDropDown)el.Parent).Close();
        }
    }
    
}
