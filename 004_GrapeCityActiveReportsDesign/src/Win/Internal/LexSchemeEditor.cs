/*
 * Edits a lexer scheme property in a modal dialog, returning the original value unless the dialog
 * closes with OK; the editor service is kept in a field only during one edit and cleared on each
 * exit after it is obtained.
 */
using System;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using VelneNo.Common;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class LexSchemeEditor : UITypeEditor
	{

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// With no context, instance or editor service there is nothing to show the dialog
			// through, so the value comes back unchanged.
			if (context == null)
			{
				return value;
			}
			if (context.Instance == null)
			{
				return value;
			}
			if (provider == null)
			{
				return value;
			}
			service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null)
			{
				return value;
			}
			LexSchemeDialog dialog = new LexSchemeDialog(this);
			try
			{
				// A value that fails the cast shows an error and leaves the property untouched.
				dialog.Scheme = (VelneNo.Syntax.Lexer.ILexScheme)value;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Not implemented: Error loading scheme:" + ex.ToString());
				dialog.Dispose();
				service = null;
				return value;
			}
			// Only OK commits: the scheme is updated and the change notification lets the designer
			// record it.
			if (service.ShowDialog(dialog) == DialogResult.OK)
			{
				value = dialog.Scheme;
				((VelneNo.Syntax.Lexer.ILexScheme)value).Update();
				context.OnComponentChanged();
			}
			dialog.Dispose();
			service = null;
			return value;
		}

		/// <summary>
		/// Modal only when an instance exists, matching the guards in EditValue.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if(context !=null)
			{
				if(context.Instance !=null)
				{
					return UITypeEditorEditStyle.Modal;
				}
			}
			
			return base.GetEditStyle(context);
		}
    }
}
