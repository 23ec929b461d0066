using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Summary description for Formating.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class InputFieldTextOutputFormatTypeEditor : UITypeEditor
	{
		private IWindowsFormsEditorService edSvc = null;

		#region PUBLIC SUBROUTINES, FUNCTIONS & PROPERTIES
		/// <summary>
		/// Gets the editor style used by the <see cref="EditValue(ITypeDescriptorContext,System.IServiceProvider,System.Object)">EditValue</see> method.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that can be used to gain additional context information.</param>
		/// <returns>A <see cref="UITypeEditorEditStyle" />value that indicates the style of editor used by the <see cref="EditValue(ITypeDescriptorContext,System.IServiceProvider,System.Object)">EditValue</see> method. If the <see cref="UITypeEditor" /> does not support this method, then <see cref="GetEditStyle()">GetEditStyle</see> will return <see cref="UITypeEditorEditStyle.None" />.</returns>
		[SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// With no instance, the base style is returned, so the property grid shows no edit
			// button.
			if ((context == null) || (context.Instance == null))
				return base.GetEditStyle(context);
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Edits the specified object's value using the editor style indicated by the <see cref="GetEditStyle(ITypeDescriptorContext)">GetEditStyle()</see> method.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that can be used to gain additional context information.</param>
		/// <param name="provider">An <see cref="IServiceProvider" /> that this editor can use to obtain services.</param>
		/// <param name="val">The object to edit.</param>
		/// <returns>The new value of the object. If the value of the object has not changed, this should return the same object it was passed.</returns>
		[SecurityPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		[SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
		{
			if ((context == null) || (context.Instance == null) || (provider == null))
				return val;

			edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (edSvc == null)
				return val;

			CultureInfo commonCurrencyCulture = null;
			var editedInputFieldText = context.Instance as GrapeCity.ActiveReports.SectionReportModel.InputFieldText;
			var editedInputFieldTexts = new List<GrapeCity.ActiveReports.SectionReportModel.InputFieldText>();
			if (editedInputFieldText != null)
			{
				commonCurrencyCulture = editedInputFieldText.CurrencyCulture;
				editedInputFieldTexts.Add(editedInputFieldText);
			}
			else
			{
				// For a multi-selection the instance is an object array. Any item that is not an
				// InputFieldText cancels the edit, and an empty array also returns the value
				// unchanged.
				var editedObjects = context.Instance as object[];
				if (editedObjects == null || !editedObjects.Any())
					return val;
				for (int i = 0; i < editedObjects.Length; i++)
				{
					var item = editedObjects[i] as GrapeCity.ActiveReports.SectionReportModel.InputFieldText;
					if (item == null)
						return val;
					editedInputFieldTexts.Add(item);
				}
				commonCurrencyCulture = editedInputFieldTexts[0].CurrencyCulture;

				// The culture is passed to the dialog only when every selected control has the
				// same one.
				for (int i = 1; i < editedInputFieldTexts.Count; i++)
				{
					if (!Equals(editedInputFieldTexts[i].CurrencyCulture, commonCurrencyCulture))
					{
						commonCurrencyCulture = null;
						break;
					}
				}
			}

			OutputFormatDialog frm = new OutputFormatDialog();
			string oldFormat = val as string;
			// The culture is also dropped when the current format does not contain its currency
			// symbol, so the dialog does not show a currency the format does not use.
			if (oldFormat == null)
				commonCurrencyCulture = null;
			else if (commonCurrencyCulture != null && !oldFormat.Contains(commonCurrencyCulture.NumberFormat.CurrencySymbol))
				commonCurrencyCulture = null;
			frm.CurrencySymbolCultureString = commonCurrencyCulture == null ? "" : commonCurrencyCulture.Name;
			frm.FormatString = oldFormat;

			if (edSvc.ShowDialog(frm) == DialogResult.OK)
			{
				val = frm.FormatString;
				// An empty culture string from the dialog clears CurrencyCulture on every edited
				// control.
				commonCurrencyCulture = string.IsNullOrEmpty(frm.CurrencySymbolCultureString)
											? null
											: CultureInfo.GetCultureInfo(frm.CurrencySymbolCultureString);
				foreach (var inputFieldText in editedInputFieldTexts)
				{
					IDesignerHost host = context.Container as IDesignerHost;
					if (host != null)
					{
						// Each control's two property changes go through one transaction, so they
						// are undone together.
						using (var transaction = host.CreateTransaction())
						{
							TypeDescriptor.GetProperties(inputFieldText)["OutputFormat"].SetValue(inputFieldText, val);
							TypeDescriptor.GetProperties(inputFieldText)["CurrencyCulture"].SetValue(inputFieldText, commonCurrencyCulture);
							transaction.Commit();
						}
					}
					else
					{
						// Without a designer host only the culture is set here. The format reaches
						// the edited control through the returned value.
						inputFieldText.CurrencyCulture = commonCurrencyCulture;
					}
				}
			}
			return val;
		}
		#endregion	//	PUBLIC SUBROUTINES, FUNCTIONS & PROPERTIES
	}
}
