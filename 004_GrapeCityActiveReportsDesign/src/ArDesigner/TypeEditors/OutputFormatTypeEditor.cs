/*
 * Edits the OutputFormat string of one or several selected section report TextBox controls in an
 * OutputFormatDialog, along with their CurrencyCulture. The steps match
 * InputFieldTextOutputFormatTypeEditor, except that a single TextBox also passes its Calendar and
 * Culture to the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed partial class OutputFormatTypeEditor : UITypeEditor
	{
		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// A null context or instance falls back to the base edit style, which shows no editor
			// button.
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
		public override object EditValue(ITypeDescriptorContext context,
	 IServiceProvider provider, object val)
		{
			if (context == null || context.Instance == null || provider == null)
			{
				return val;
			}

			edSvc = provider.GetService(typeof(IWindowsFormsEditorService))
				as IWindowsFormsEditorService;

			if (edSvc == null)
			{
                return val;
			}
			CultureInfo cultureInfo = null;
			// A multi-selection comes in as object[]. A non-TextBox element returns val unchanged,
			// and differing CurrencyCulture values leave no culture preselected.
			TextBox textBox = context.Instance as TextBox;
			List<TextBox> boxes = new List<TextBox>();
			if (textBox != null)
			{
				cultureInfo = textBox.CurrencyCulture;
				boxes.Add(textBox);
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
					TextBox txt = objs[i] as TextBox;
					if (txt == null)
					{
						return val;
					}
					boxes.Add(txt);
				}
				cultureInfo = boxes[0].CurrencyCulture;
				for (int i = 1; i < boxes.Count; i++)
				{
					if (!object.Equals(boxes[i].CurrencyCulture, cultureInfo))
					{
						cultureInfo = null;
						break;
					}
				}
			}

			OutputFormatDialog fr = new OutputFormatDialog();
			var formatString = val as string;
			if (formatString == null)
			{
				cultureInfo = null;
			}
			else if (cultureInfo != null && !formatString.Contains(cultureInfo.NumberFormat.CurrencySymbol))
			{
				cultureInfo = null;
			}
			fr.CurrencySymbolCultureString = cultureInfo == null ? "" : cultureInfo.Name;
			fr.FormatString = formatString;
			// For a multi-selection textBox is null, so the dialog gets no calendar or culture.
			fr.Calendar = textBox?.Calendar;
            fr.Culture = textBox?.Culture;
			if (edSvc.ShowDialog(fr) == DialogResult.OK)
			{
				val = fr.FormatString;
				cultureInfo = string.IsNullOrEmpty(fr.CurrencySymbolCultureString) ? null : CultureInfo.GetCultureInfo(fr.CurrencySymbolCultureString);
				foreach (TextBox txt in boxes)
				{
					// With a designer host, each TextBox gets both properties in its own
					// transaction. Without a host, only CurrencyCulture is set directly and the
					// format is only returned.
					var host = context.Container as System.ComponentModel.Design.IDesignerHost;
					if (host != null)
					{
						using (var trans = host.CreateTransaction())
						{
							TypeDescriptor.GetProperties(txt)["OutputFormat"].SetValue(txt, val);
							TypeDescriptor.GetProperties(txt)["CurrencyCulture"].SetValue(txt, cultureInfo);
							trans.Commit();
						}
					}
					else
					{
						txt.CurrencyCulture = cultureInfo;
					}
				}
			}

			return val;
		}
	}
}
