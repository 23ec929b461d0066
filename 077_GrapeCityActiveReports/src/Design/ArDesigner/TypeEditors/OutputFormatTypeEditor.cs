/*
 * Opens a modal output format dialog for one TextBox, or for a multi-selection made up only of
 * TextBoxes. The chosen format and currency culture are then written back to each item. The dialog
 * is given the starting currency culture only when every selected item shares it and the current
 * format contains its currency symbol.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <remarks>
	/// The OutputFormatTypeEditor editor provides a user interface for the Output Formatting.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class OutputFormatTypeEditor : UITypeEditor
	{
		IWindowsFormsEditorService edSvc;

		[SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal style is offered only when there is an instance to edit; otherwise the base
			// style applies.
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;

			return base.GetEditStyle(context);
		}

		[SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
		{
			if (context == null || context.Instance == null || provider == null)
				return val;

			edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (edSvc == null)
				return val;

			CultureInfo currencyCulture = null;
			GrapeCity.ActiveReports.SectionReportModel.TextBox item = context.Instance as GrapeCity.ActiveReports.SectionReportModel.TextBox;
			List<GrapeCity.ActiveReports.SectionReportModel.TextBox> items = new List<GrapeCity.ActiveReports.SectionReportModel.TextBox>();
			if (item != null)
			{
				currencyCulture = item.CurrencyCulture;
				items.Add(item);
			}
			else
			{
				// A multi-selection arrives as an object array, and a single non-TextBox element
				// ends the edit with the original value returned.
				object[] contextItems = context.Instance as object[];
				if (contextItems == null || contextItems.Length == 0)
					return val;

				for (int i = 0; i < contextItems.Length; i++)
				{
					GrapeCity.ActiveReports.SectionReportModel.TextBox contextItem = contextItems[i] as GrapeCity.ActiveReports.SectionReportModel.TextBox;
					if (contextItem == null)
						return val;
					items.Add(contextItem);
				}
				currencyCulture = items[0].CurrencyCulture;
				// Example: items with en-US, en-US and fr-FR cultures have no shared culture, so
				// the dialog starts without one.
				for (int i = 1; i < items.Count; i++)
				{
					if (!object.Equals(items[i].CurrencyCulture, currencyCulture))
					{
						currencyCulture = null;
						break;
					}
				}
			}

			OutputFormatDialog fd = new OutputFormatDialog();
			string formatString = val as string;
			// A culture whose currency symbol is absent from the format, such as "$" with "0.00",
			// is dropped, so the dialog does not preselect a currency the format does not use.
			if (formatString == null)
				currencyCulture = null;
			else if (currencyCulture != null && !formatString.Contains(currencyCulture.NumberFormat.CurrencySymbol))
				currencyCulture = null;
			fd.CurrencySymbolCultureString = currencyCulture == null ? "" : currencyCulture.Name;
			fd.FormatString = formatString;
			// Calendar and culture are passed only for a single item; a multi-selection gets null
			// for both.
			fd.Calendar = item != null ? item.Calendar : null;
			fd.Culture = item != null ? item.Culture : null;
			if (edSvc.ShowDialog(fd) == DialogResult.OK)
			{
				val = fd.FormatString;
				currencyCulture = 
					string.IsNullOrEmpty(fd.CurrencySymbolCultureString) ? 
					null : 
					CultureInfo.GetCultureInfo(fd.CurrencySymbolCultureString); 
				foreach (var itm in items)
				{
					IDesignerHost dh = context.Container as IDesignerHost;
					if (dh != null)
					{
						// Setting both properties through descriptors inside a transaction raises
						// component change notifications and groups the two changes for each item
						// as one designer transaction.
						using (DesignerTransaction dt = dh.CreateTransaction())
						{
							TypeDescriptor.GetProperties(itm)["OutputFormat"].SetValue(itm, val);
							TypeDescriptor.GetProperties(itm)["CurrencyCulture"].SetValue(itm, currencyCulture);
							dt.Commit();
						}
					}
					else
					{
						// Without a designer host, only the currency culture is set on each item
						// here; the new format is only returned.
						itm.CurrencyCulture = currencyCulture;
					}
				}
			}

			return val;
		}

		private string resValue = string.Empty;
	}
}
