/*
 * Edits the output format string of one or more selected InputFieldText controls through a modal
 * OutputFormatDialog, together with the currency culture tied to that format. Before the dialog
 * opens, it works out one culture shared by the whole selection. After OK, it writes the format
 * and the culture back to every field.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using RMDocument = GrapeCity.ActiveReports.Document;
using RMSectionReportModel = GrapeCity.ActiveReports.SectionReportModel;
using UITypeEditorEditStyle = System.Drawing.Design.UITypeEditorEditStyle;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using System.ComponentModel.Design;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class InputFieldTextOutputFormatTypeEditor : System.Drawing.Design.UITypeEditor
	{
		IWindowsFormsEditorService edSvc = null;

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// The modal button is offered only when there is an instance to edit.
			if (context == null || context.Instance == null)
			{
				return base.GetEditStyle(context);
			}
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
		{
			if(context == null || context.Instance == null || provider == null) return val;
			this.edSvc = provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;
			if(this.edSvc == null)
			{
				return val;
			}
			System.Globalization.CultureInfo currCultureInfo = null;
			InputFieldText field = context.Instance as InputFieldText;
			List<InputFieldText> fieldList = new List<InputFieldText>();
			if(field != null)
			{
				currCultureInfo = field.CurrencyCulture;
				fieldList.Add(field);
			}
			else
			{
				// A multi-selection arrives as object[]; a single element of any other type
				// cancels the edit and keeps val.
				var objs = context.Instance as object[];
				if (objs == null || objs.Length == 0)
					return val;
				for(int i = 0; i < objs.Length; i++)
				{
					var obj = objs[i] as InputFieldText;
					if (obj == null)
						return val;
					fieldList.Add(obj);
				}
				currCultureInfo = fieldList[0].CurrencyCulture;
				for(int i = 1; i < fieldList.Count; i++)
				{
					// A culture is preselected only when every field agrees; one mismatch leaves
					// none.
					if(!Object.Equals(fieldList[i].CurrencyCulture, currCultureInfo))
					{
						currCultureInfo = null;
						break;
					}
				}
			}
			var dialog = new OutputFormatDialog();
			var str = val as string;
			if(str == null)
			{
				currCultureInfo = null;
			}
			else
			{
				// The culture is kept only if the format actually uses its currency symbol: with
				// en-US and "$#,##0.00" the dialog gets "en-US", while with "#,##0" it gets "".
				if (currCultureInfo != null && !str.Contains(currCultureInfo.NumberFormat.CurrencySymbol))
					currCultureInfo = null;
			}
			dialog.CurrencySymbolCultureString = currCultureInfo == null ? "" : currCultureInfo.Name;
			dialog.FormatString = str;
			if(this.edSvc.ShowDialog(dialog) == DialogResult.OK)
			{
				val = dialog.FormatString;
				// An empty culture string from the dialog maps back to null.
				currCultureInfo = String.IsNullOrEmpty(dialog.CurrencySymbolCultureString) ? null : System.Globalization.CultureInfo.GetCultureInfo(dialog.CurrencySymbolCultureString);
				foreach (InputFieldText fieldTmp in fieldList)
				{
					var designerHost = context.Container as IDesignerHost;
					if(designerHost != null)
					{
						// Each field gets its own transaction holding both changes, which are set
						// through TypeDescriptor property descriptors rather than by direct
						// assignment.
						using (DesignerTransaction transaction = designerHost.CreateTransaction())
						{
							TypeDescriptor.GetProperties(fieldTmp)[nameof(InputFieldText.OutputFormat)].SetValue(fieldTmp, val);
							TypeDescriptor.GetProperties(fieldTmp)[nameof(InputFieldText.CurrencyCulture)].SetValue(fieldTmp, currCultureInfo);
							transaction.Commit();
						}
					}
					else
					{
						// Without a designer host, only CurrencyCulture is assigned here; the new
						// format reaches the edited property through the returned value.
						fieldTmp.CurrencyCulture = currCultureInfo;
					}
				}
			}
			return val;
		}
	}
}
