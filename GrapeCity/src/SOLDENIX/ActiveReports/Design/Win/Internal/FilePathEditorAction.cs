// The name the subreport and data source file editors create it by.
global using FileBrowseAction = GrapeCity.ActiveReports.Design.Win.Internal.FilePathEditorAction;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// OpenFileDialog <see cref="TypeEditorAction"/>
    /// </summary>
    internal class FilePathEditorAction : TypeEditorAction
    {
        #region Fields (3)

        /// <summary>
        /// Title and filter are copied onto the OpenFileDialog each time EditValue runs.
        /// </summary>
        private readonly string _dialogTitle;
        private readonly string _dialogFilter;
        /// <summary>
        /// When true, the chosen full path is stored as a plain string; when false, a path relative
        /// to the report is stored, passed through the property converter when there is one.
        /// </summary>
        private readonly bool _saveAbsolutePath;

        #endregion Fields

        #region Ctor

        public FilePathEditorAction(string name, string dialogTitle, string dialogFilter, bool saveAbsolutePath = false)
            : base(name)
        {
            _dialogTitle = dialogTitle;
            _dialogFilter = dialogFilter;
            _saveAbsolutePath = saveAbsolutePath;
        }

        #endregion

        /// <summary>
        /// Result of the last dialog shown; derived actions read it after calling the base
        /// EditValue to tell a cancel apart from an unchanged selection.
        /// </summary>
        protected DialogResult DialogResult { get; private set; }

        #region TypeEditorAction overrides

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                var converter = context.PropertyDescriptor.Converter;
                // The dialog starts at the current value's text: the converter's string form if a
                // converter exists, otherwise the value's ToString unless it is an empty
                // expression.
                string path = converter != null
                    ? (string)converter.ConvertTo(context, Thread.CurrentThread.CurrentCulture, value, typeof(string))
                    : !ReportDesignHelpers.IsEmptyExpression(value as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)
                        ? value.ToString() : string.Empty;
                dialog.FileName = path;
                dialog.Title = _dialogTitle;
                dialog.Filter = _dialogFilter;
                DialogResult = dialog.ShowDialog();
                // Any result other than OK leaves value as it came in.
                if (DialogResult == DialogResult.OK)
                {
                    if (_saveAbsolutePath)
                    {
                        // The absolute path skips the converter entirely, so the result is a
                        // string and not the property's own type.
                        value = dialog.FileName;
                    }
                    else
                    {
                        // DesignerServiceHelper.GetRelativePath resolves the file against the
                        // context, and the converter, if any, turns that text into the property's
                        // type.
                        value = converter != null ? converter.ConvertFromString(DesignerServiceHelper.GetRelativePath(dialog.FileName, context)) : DesignerServiceHelper.GetRelativePath(dialog.FileName, context);
                    }
                }
            }
            return value;
        }
        #endregion

    }
}
