/*
 * Edits the OutputFormat string of one or several selected InputFieldText controls in an
 * OutputFormatDialog, together with their currency culture. EditValue collects the targets, works
 * out a common culture to preload, and shows the dialog through the editor service. On OK it
 * writes the format and culture to each target and also returns the format string.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class InputFieldTextOutputFormatTypeEditor : UITypeEditor
    {
        [SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Without a context instance the base style is used, which for UITypeEditor means no
            // editor button.
            if (null == context || context.Instance == null)
            {
                return base.GetEditStyle(context);
            }

            return UITypeEditorEditStyle.Modal;
        }

        [SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
        {
            if (null == context || context.Instance == null || provider == null)
            {
                return val;
            }

            // edSvc is a field and is overwritten on each call.
            edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            if (edSvc == null)
            {
                return val;
            }

            CultureInfo cultureInfo = null;
            InputFieldText inputField = context.Instance as InputFieldText;
            List<InputFieldText> ifs = new List<InputFieldText>();
            // A single selection supplies its own culture. A multi-selection arrives as object[],
            // and any element that is not an InputFieldText ends the edit with val unchanged.
            if (inputField != null)
            {
                cultureInfo = inputField.CurrencyCulture;
                ifs.Add(inputField);
            }
            else
            {
                object[] objs = context.Instance as object[];
                if (objs == null || objs.Length == 0)
                {
                    return val;
                }
                for (int i = 0; i < objs.Length; i++)
                {
                    InputFieldText ift = objs[i] as InputFieldText;
                    if (ift == null)
                    {
                        return val;
                    }
                    ifs.Add(ift);
                }
                // The culture is kept only when every target has an equal CurrencyCulture; one
                // differing target makes it null.
                cultureInfo = ifs[0].CurrencyCulture;
                for (int i = 1; i < ifs.Count; i++)
                {
                    if (!object.Equals(ifs[i].CurrencyCulture, cultureInfo))
                    {
                        cultureInfo = null;
                        break;
                    }
                }
            }

            var fr = new OutputFormatDialog();
            var formatString = val as string;
            // The culture is preloaded only if the format contains its currency symbol. For
            // example, a culture whose symbol is $ is kept for $#,##0.00 but dropped for #,##0.00,
            // and a null format always drops it.
            if (formatString == null)
            {
                cultureInfo = null;
            }
            else if (cultureInfo != null && !formatString.Contains(cultureInfo.NumberFormat.CurrencySymbol))
            {
                cultureInfo = null;
            }
            // An empty culture string tells the dialog that no culture is set.
            fr.CurrencySymbolCultureString = cultureInfo == null ? "" : cultureInfo.Name;
            fr.FormatString = formatString;
            if (edSvc.ShowDialog(fr) == DialogResult.OK)
            {
                val = fr.FormatString;
                // An empty culture string from the dialog means no culture; otherwise the name is
                // resolved with CultureInfo.GetCultureInfo.
                cultureInfo = string.IsNullOrEmpty(fr.CurrencySymbolCultureString) ? null : CultureInfo.GetCultureInfo(fr.CurrencySymbolCultureString);
                foreach (InputFieldText ift in ifs)
                {
                    // With a designer host, both properties are set through property descriptors
                    // inside one transaction per target, so the designer sees each pair as one
                    // change. Without a host, only CurrencyCulture is set here and the format is
                    // only returned.
                    var host = context.Container as System.ComponentModel.Design.IDesignerHost;
                    if (host != null)
                    {
                        using (var trans = host.CreateTransaction())
                        {
                            TypeDescriptor.GetProperties(ift)["OutputFormat"].SetValue(ift, val);
                            TypeDescriptor.GetProperties(ift)["CurrencyCulture"].SetValue(ift, cultureInfo);
                            trans.Commit();
                        }
                    }
                    else
                    {
                        ift.CurrencyCulture = cultureInfo;
                    }
                }
            }

            return val;
        }
    }
}
