/*
 * Edits an ActiveReports Font value in a modal font dialog. The value is converted to a
 * System.Drawing.Font for the dialog, and the chosen font is converted back with its name, size,
 * style, unit, GDI charset and vertical flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [SecurityCritical]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public sealed partial class FontTypeEditor : UITypeEditor
    {
        /// <summary>
        /// The FontDialog is created once and kept in _fontDialog, so later calls reuse it. When
        /// val is not a report Font, the dialog keeps whatever font it last showed. Cancelling
        /// returns val unchanged, while OK returns a new report Font rather than changing the old
        /// one.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
        {
            if (_fontDialog == null)
            {
                _fontDialog = new FontDialog();
            }
            var tmp = val as GrapeCity.ActiveReports.Document.Drawing.Font;
            if (tmp != null)
            {
                _fontDialog.Font = new Font(tmp.Name, tmp.Size, tmp.Style, tmp.Unit, tmp.GdiCharSet, tmp.GdiVerticalFont);
            }
            if (_fontDialog.ShowDialog() == DialogResult.OK)
            {
                var font = _fontDialog.Font;
                val = new GrapeCity.ActiveReports.Document.Drawing.Font(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet,
                    font.GdiVerticalFont);
            }

            return val;
        }

        public override UITypeEditorEditStyle GetEditStyle(
            ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
