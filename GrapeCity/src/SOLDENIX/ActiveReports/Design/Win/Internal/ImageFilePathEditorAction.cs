/*
 * Extends the file action with image checks. The base dialog is asked for an absolute path so the
 * chosen file can be opened and inspected. The path is then made relative and converted into the
 * property's type. An empty-string expression is returned without checking. Otherwise the new
 * value is accepted only if the file exists and ImageValidation accepts its contents. A cancelled
 * dialog or a rejected image gives back the original value, and a rejection also shows a message
 * box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Opens a Image file and validates it.
    /// </summary>
    internal sealed class ImageFilePathEditorAction : FilePathEditorAction
    {
        /// <summary>
        /// Passing true makes the base return the full file name, which IsValidImageFile needs
        /// before the path is made relative.
        /// </summary>
        public ImageFilePathEditorAction(string name, string dialogTitle, string dialogFilter)
            : base(name, dialogTitle, dialogFilter, true)
        {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var converter = context.PropertyDescriptor.Converter;
            var newValue = base.EditValue(context, provider, value);
            // Checked through DialogResult because on cancel the base returns the same object it
            // received, which cannot be told apart from other outcomes by value.
            if (DialogResult == DialogResult.Cancel)
            {
                return value;
            }
            string path = ConvertToString(converter, context, newValue);

            // Falls back to the shared FontsFactoryProvider instance when the provider has no
            // IFontsFactory.
            IFontsFactory fontsFactory = provider.GetService(typeof(IFontsFactory)) as IFontsFactory ?? FontsFactoryProvider.Instance;

            newValue = converter != null ? converter.ConvertFromString(DesignerServiceHelper.GetRelativePath(path, context)) : DesignerServiceHelper.GetRelativePath(path, context);
            // An empty-string expression has no file to check, so it is returned at once.
            if(newValue.Equals(ExpressionInfo.EmptyString))
            {
                return newValue;
            }

            // Validation uses the absolute path, not the relative value that will be stored.
            if (!IsValidImageFile(path, fontsFactory))
            {
                ImageValidation.ShowInvalidImageMsgBox();
                return value;
            }

            return newValue;
        }

        /// <summary>
        /// Returns false for a missing file; otherwise it takes the MIME type from the extension
        /// and lets ImageValidation inspect the file's bytes through a stream that is disposed
        /// afterwards.
        /// </summary>
        private static bool IsValidImageFile(string path, IFontsFactory fontsFactory)
        {
            var fileInfo = new FileInfo(path);

            if (!fileInfo.Exists)
            {
                return false;
            }

            var type = MimeTypeResolver.FromExtension(fileInfo.Extension);

            using (var stream = File.OpenRead(path))
            {
                return ImageValidation.IsValidImage(stream, type, fontsFactory);
            }
        }

        /// <summary>
        /// Same text derivation the base uses to seed the dialog: the converter's string form, or
        /// ToString unless the value is an empty expression.
        /// </summary>
        private static string ConvertToString(TypeConverter typeConverter, ITypeDescriptorContext context, object value)
        {
            if(typeConverter == null)
            {
                return ReportDesignHelpers.IsEmptyExpression(value as ExpressionInfo) ? string.Empty : value.ToString();
            }

            return (string)typeConverter.ConvertTo(context, Thread.CurrentThread.CurrentCulture, value, typeof(string));
        }
    }
}
