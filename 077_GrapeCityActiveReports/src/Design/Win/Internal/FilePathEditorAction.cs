/*
 * Edits a file-path property by showing an open-file dialog prefilled with the current value. It
 * returns the chosen path either as an absolute string or made relative through
 * EditorServiceHelper.GetRelativePath. The dialog's result is kept in DialogResult, so subclasses
 * can tell a cancel from a pick after calling EditValue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class FilePathEditorAction : DdrDesigner.UITypeEditors.ActionTypeEditor.TypeEditorAction
	{
		protected System.Windows.Forms.DialogResult DialogResult { get; private set; }

		private readonly string _dialogTitle;
		private readonly string _dialogFilter;
		private readonly bool _saveAbsolutePath;

		public FilePathEditorAction(string name, string title, string filter, bool saveAbsolutePath = false)
			: base(name)
		{
			_dialogTitle = title;
			_dialogFilter = filter;
			_saveAbsolutePath = saveAbsolutePath;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (var fileDialog = new System.Windows.Forms.OpenFileDialog())
			{
				TypeConverter converter = context.PropertyDescriptor.Converter;
				// Prefill text: the property's converter formats the value with the current thread
				// culture. Without a converter, a non-empty ExpressionInfo uses ToString and
				// anything else gives an empty name.
				string file = converter != null ? (string)converter.ConvertTo(context, System.Threading.Thread.CurrentThread.CurrentCulture, value, typeof(string)) : !DesignerHelpers.IsEmptyExpression(value as Enterprise.Data.Expressions.ExpressionInfo) ? value.ToString() : string.Empty;
				fileDialog.FileName = file;
				fileDialog.Title = _dialogTitle;
				fileDialog.Filter = _dialogFilter;

				DialogResult = fileDialog.ShowDialog();

				// Any result other than OK leaves the property unchanged.
				if (DialogResult != System.Windows.Forms.DialogResult.OK)
				{
					return value;
				}

				if (_saveAbsolutePath)
				{
					// The absolute path is returned as a plain string and is not passed through
					// the converter.
					return fileDialog.FileName;
				}

				return converter != null ? converter.ConvertFromString(EditorServiceHelper.GetRelativePath(fileDialog.FileName, context)) : EditorServiceHelper.GetRelativePath(fileDialog.FileName, context);
			}
		}
	}
}
