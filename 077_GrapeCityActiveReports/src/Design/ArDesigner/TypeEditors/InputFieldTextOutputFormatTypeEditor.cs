/*
 * Modal property-grid editor for the OutputFormat of one or several selected InputFieldText
 * controls. It gathers the selected items and works out a currency culture they share. It then
 * opens OutputFormatDialog with the format and that culture, and writes the dialog's culture back
 * to every item. With a designer host, the format is also written inside a designer transaction.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class InputFieldTextOutputFormatTypeEditor : UITypeEditor
    {
        IWindowsFormsEditorService edSvc = null;

        [SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // With no instance there is nothing to edit, so the base edit style is used and no
            // dialog button appears.
            if (context == null || context.Instance == null)
                return base.GetEditStyle(context);
 
            return UITypeEditorEditStyle.Modal;
        }

        [SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
        {
            // Each guard returns the incoming value, leaving the property unchanged.
            if (context == null || context.Instance == null || provider == null)
                return val;

            this.edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (this.edSvc == null)
                return val;

            CultureInfo culture = null;
            var inputText = context.Instance as InputFieldText;
            var items = new List<InputFieldText>();
            if (inputText != null)
            {
                culture = inputText.CurrencyCulture;
                items.Add(inputText);
            }
            else
            {
                // A multiple selection arrives as an object array. An empty array, or any element
                // that is not an InputFieldText, cancels the edit.
                object[] itemsArray = context.Instance as object[];
                if (itemsArray == null || itemsArray.Length == 0)
                    return val;

                for (int i = 0; i < itemsArray.Length; i++)
                {
                    InputFieldText inputTextInArray = itemsArray[i] as InputFieldText;
                    if (inputTextInArray == null)
                        return val;
                    
                    items.Add(inputTextInArray);
                }
                // The first item's culture is kept only if every other item has an equal one, and
                // otherwise it becomes null.
                culture = items[0].CurrencyCulture;
                for (int i = 1; i < items.Count; i++)
                {
                    if (!object.Equals(items[i].CurrencyCulture, culture))
                    {
                        culture = null;
                        break;
                    }
                }
            }

            var dialog = new OutputFormatDialog();

            var format = val as string;
            // A culture is passed to the dialog only if the current format contains its currency
            // symbol. With a culture whose symbol is "$" and the format "0.00", the culture is
            // dropped and the dialog gets an empty culture string.
            if (format == null)
                culture = null;
            else if (culture != null && !format.Contains(culture.NumberFormat.CurrencySymbol))
                culture = null;
            dialog.CurrencySymbolCultureString = culture == null ? "" : culture.Name;
            dialog.FormatString = format;

            if (this.edSvc.ShowDialog(dialog) == DialogResult.OK)
            {
                val = dialog.FormatString;
                // An empty culture string from the dialog means no currency culture, and any other
                // value is looked up by culture name.
                culture = string.IsNullOrEmpty(dialog.CurrencySymbolCultureString) ? null 
                                                                                    : CultureInfo.GetCultureInfo(dialog.CurrencySymbolCultureString);
                foreach (var item in items)
                {
                    // Setting both properties through their descriptors in one transaction makes
                    // the change a single designer action. Without a host, only CurrencyCulture is
                    // assigned and the format is only returned.
                    var designerHost = context.Container as IDesignerHost;
                    if (designerHost != null)
                    {
                        using (var transaction = designerHost.CreateTransaction())
                        {
                            TypeDescriptor.GetProperties(item)["OutputFormat"].SetValue(item, val);
                            TypeDescriptor.GetProperties(item)["CurrencyCulture"].SetValue(item, culture);
                            transaction.Commit();
                        }
                    }
                    else
                    {
                        item.CurrencyCulture = culture;
                    }
                }
            }

            return val;
        }
    }
}
