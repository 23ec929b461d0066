/*
 * Opens a modal format dialog for the output format of one text box or of a selection of text
 * boxes, then writes the chosen format and currency culture back. The dialog is seeded with the
 * current format string and, when it still applies, a currency culture shared by the selection.
 * Each box is updated inside its own designer transaction when a designer host is available.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.SectionReportModel;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <exclude />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class OutputFormatTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Editor service resolved on each EditValue call and used to show the dialog modally over
		/// the property grid.
		/// </summary>
		private IWindowsFormsEditorService edSvc;

		// Indicates whether the UITypeEditor provides a form-based (modal) dialog, drop down dialog, or no UI outside of the properties window.
		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;
			return base.GetEditStyle(context);
		}

		// Edits the specified object's value using the editor style indicated by the GetEditStyle method.
		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
		{
			// Without a context, an instance or a provider there is nothing to edit, so the
			// incoming value is returned unchanged.
			if (context == null || context.Instance == null || provider == null)
			{
				return val;
			}
			this.edSvc = (provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService);
			if (this.edSvc == null)
			{
				return val;
			}

			CultureInfo currencyCulture = null;
			TextBox fieldInstance = context.Instance as TextBox;
			List<TextBox> fieldInstances = new List<TextBox>();
			if (fieldInstance != null)
			{
				currencyCulture = fieldInstance.CurrencyCulture;
				fieldInstances.Add(fieldInstance);
			}
			else
			{
				// A multi-selection arrives as an object array; if any element is not a text box,
				// editing is abandoned and the value is returned unchanged.
				object[] fieldInstancesArray = context.Instance as object[];
				if (fieldInstancesArray == null || fieldInstancesArray.Length == 0)
					return val;
				for (int i = 0; i < fieldInstancesArray.Length; i++)
				{
					TextBox fieldInstanceElement = fieldInstancesArray[i] as TextBox;
					if (fieldInstanceElement == null)
						return val;
					fieldInstances.Add(fieldInstanceElement);
				}
				// The culture is kept only if every selected box has an equal CurrencyCulture; a
				// single mismatch clears it.
				currencyCulture = fieldInstances[0].CurrencyCulture;
				for (int i = 1; i < fieldInstances.Count; i++)
				{
					if (!object.Equals(fieldInstances[i].CurrencyCulture, currencyCulture))
					{
						currencyCulture = null;
						break;
					}
				}
			}

			OutputFormatDialog dlg = new OutputFormatDialog();
			// The culture is also dropped when the format has no currency symbol for it. For
			// example, with an en-US culture "$#,##0" keeps it, but "#,##0" clears it.
			string str = val as string;
			if (str == null)
				currencyCulture = null;
			else
				if (currencyCulture != null && !str.Contains(currencyCulture.NumberFormat.CurrencySymbol))
					currencyCulture = null;
			dlg.CurrencySymbolCultureString = currencyCulture == null ? string.Empty : currencyCulture.Name;
			dlg.FormatString = str;
			// Calendar and Culture are passed only for a single text box; a multi-selection gets
			// null for both.
			dlg.Calendar = fieldInstance != null ? fieldInstance.Calendar : null;
			dlg.Culture = fieldInstance != null ? fieldInstance.Culture : null;
			if (edSvc.ShowDialog(dlg) == DialogResult.OK)
			{
				val = dlg.FormatString;
				// An empty culture name from the dialog means no currency culture, which is stored
				// as null.
				currencyCulture = string.IsNullOrEmpty(dlg.CurrencySymbolCultureString) ? null : CultureInfo.GetCultureInfo(dlg.CurrencySymbolCultureString);
				foreach (var textBox in fieldInstances)
				{
					IDesignerHost host = context.Container as IDesignerHost;
					if (host != null)
					{
						// Setting both properties through TypeDescriptor inside a transaction lets
						// the designer record the change as one undoable step per box.
						using (DesignerTransaction transaction = host.CreateTransaction())
						{
							TypeDescriptor.GetProperties(textBox)["OutputFormat"].SetValue(textBox, val);
							TypeDescriptor.GetProperties(textBox)["CurrencyCulture"].SetValue(textBox, currencyCulture);
							transaction.Commit();
						}
					}
					else
					{
						// With no host, only the culture is assigned directly; the new format
						// reaches the property through the value returned below.
						textBox.CurrencyCulture = currencyCulture;
					}
				}
			}
			return val;
		}

		private string resValue = string.Empty;
	}
}
