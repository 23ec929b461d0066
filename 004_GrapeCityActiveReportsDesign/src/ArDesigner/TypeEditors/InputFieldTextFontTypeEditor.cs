/*
 * Edits a font value in a modal font dialog that hides apply, color, effects and vertical fonts.
 * The value is converted between the ActiveReports Font and System.Drawing.Font in both
 * directions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.SectionReportModel;
namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [SecurityCritical]
    [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public partial class InputFieldTextFontTypeEditor : UITypeEditor
    {
        /// <summary>
        /// The dialog and its options are set up only on the first call and then reused. If val is
        /// not a report Font, the dialog's last font stays in place. Cancelling returns val as is,
        /// and OK returns a newly built report Font with all six settings copied from the chosen
        /// font.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context,
            IServiceProvider provider, object val)
        {
            if (_fontDialog == null)
            {
                _fontDialog = new FontDialog
                {
                    ShowApply = false,
                    ShowColor = false,
                    ShowEffects = false,
                    AllowVerticalFonts = false
                };
            }

            var font = val as GrapeCity.ActiveReports.Document.Drawing.Font;
            if (font != null)
            {
                _fontDialog.Font = new Font(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
            }

            if (_fontDialog.ShowDialog() == DialogResult.OK)
            {
                var fnt = _fontDialog.Font;
                val = new GrapeCity.ActiveReports.Document.Drawing.Font(fnt.Name, fnt.Size,
                    fnt.Style, fnt.Unit, fnt.GdiCharSet, fnt.GdiVerticalFont);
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
