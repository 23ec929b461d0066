/*
 * Modal property-grid editor for ActiveReports Document.Drawing.Font values. It converts the
 * current value to a System.Drawing.Font for a standard FontDialog, and converts the chosen font
 * back field by field.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    [SecurityCritical]
    public sealed class FontTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Created on first use and kept for this editor instance, so later edits reuse the same
        /// dialog.
        /// </summary>
        private FontDialog _fontDialog;

        public override object EditValue(
            ITypeDescriptorContext context, IServiceProvider provider, object val)
        {
            if (_fontDialog == null)
            {
                _fontDialog = new FontDialog();
            }

            // The style and unit enums are cast by numeric value between the two font types. A
            // value that is not this Font type leaves the dialog's previous font in place.
            var f1 = val as ActiveReports.Document.Drawing.Font;
            if (f1 != null)
            {
                _fontDialog.Font = new System.Drawing.Font
                    (f1.Name, f1.Size, (System.Drawing.FontStyle)f1.Style, (System.Drawing.GraphicsUnit)f1.Unit, f1.GdiCharSet, f1.GdiVerticalFont);
            }

            // Cancel returns the incoming value unchanged.
            if (_fontDialog.ShowDialog() == DialogResult.OK)
            {
                var f2 = _fontDialog.Font;
                val = new ActiveReports.Document.Drawing.Font(
                    f2.Name, f2.Size, (Document.Drawing.FontStyle)f2.Style, (Document.Drawing.GraphicsUnit)f2.Unit, f2.GdiCharSet, f2.GdiVerticalFont);
            }
            return val;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
