/*
 * Hosts a StyleEditorControl in a drop-down for picking a named style template, and paints the
 * current style name as a tool button face. The control's ValueChanged goes to ctl_Picked, which
 * stores the name, raises StyleChanged with the template StyleManager resolves for ObjectType,
 * then closes the drop-down. ObjectType and ObjectValue are passed on to the hosted control, and
 * OnObjectChanged re-derives the painted name from the stored object value, so it belongs after
 * ObjectValue is set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Win.Styling;
using GrapeCity.ActiveReports.Chart.Styling;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	using Graphics = System.Drawing.Graphics;
    internal sealed class StylePickerToolBtn : ToolStripDropDown, GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter
    {
        StyleEditorControl control = new StyleEditorControl();
        string styleName = string.Empty;
        Type objectType;
        object objectValue;
        public GrapeCity.ActiveReports.Chart.Win.Dpi.ObjectEventHandler StyleChanged;

        public StylePickerToolBtn()
        {
            control.BackColor = Color.AliceBlue;
            control.Size = new System.Drawing.Size(138, 98);
            control.Value = styleName;
            control.ValueChanged += new EventHandler(ctl_Picked);
            // With AutoSize off, the host keeps the control's fixed 138 by 98 size.
            this.Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = control.Size });
        }
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // Focus moves to the picker on opening so keyboard input reaches it.
            control.Focus();
        }
        public Type ObjectType
        {
            get
            {
                return objectType;
            }
            set
            {
                // The setter stores the type and also passes it to the control held in Items[0],
                // the single item the constructor adds.
                objectType = value;
                ((StyleEditorControl)((ToolStripControlHost)this.Items[0]).Control).Type = value;
            }
        }
        public Object ObjectValue
        {
            get
            {
                // The getter reads the control rather than the field, so it reflects edits made in
                // the picker.
                return ((StyleEditorControl)((ToolStripControlHost)this.Items[0]).Control).ObjectValue;
            }
            set
            {
                objectValue = value;
                ((StyleEditorControl)((ToolStripControlHost)this.Items[0]).Control).ObjectValue = value;
            }
        }
        public Object SelectedStyleTemplate
        {
            get
            {
                return StyleManager.GetValue(ObjectType, styleName);
            }
        }
        public void OnObjectChanged()
        {
            // The field read here changes only through the ObjectValue setter.
            styleName = StyleManager.GetName(objectValue, null);
        }

        void GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter.Draw(Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
        {
            // For bounds (10,5,100,20), these three steps give (7,6,103,18): one pixel off top and
            // bottom, three pixels more on the left, same right edge.
            bounds.Inflate(0, -1);
            bounds.Offset(-3, 0);
            bounds.Width = bounds.Width + 3;
            g.FillRectangle(SystemBrushes.Window, bounds);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;
            g.DrawString(styleName, this.Font, SystemBrushes.ControlText, bounds, sf);
            Rectangle r1 = bounds;
            // The outline runs 12 pixels past the text area on the right.
            r1.Width += 12;
            g.DrawRectangle(new Pen(SystemColors.Window), r1);
            if (!enabled)
            {
                GrapeCity.ActiveReports.Chart.Win.Dpi.HatchPainter.FillHatchBackground(g, bounds);
            }
        }

        void ctl_Picked(object sender, EventArgs e)
        {
            var ctl = sender as StyleEditorControl;
            if (ctl != null)
            {
                var v = ctl.Value;
                if (v != null)
                {
                    styleName = ctl.Value;
                    if (StyleChanged != null)
                    {
                        // Picking the custom item stores its name and closes the drop-down but
                        // raises no StyleChanged.
                        if (styleName != StyleManager.ItemCustom)
                        {
                            StyleChanged(this, StyleManager.GetValue(this.ObjectType, styleName));
                        }
                    }
                }
            }
            if (ctl.Parent is ToolStripDropDown)
            {
                ((ToolStripDropDown)ctl.Parent).Close();
            }
        }
    }
}
