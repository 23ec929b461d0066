/*
 * Edits an image file-name property. The base file dialog picks a file, and Cancel keeps the old
 * value. The chosen path is made relative to the design context and passed back through the
 * property's converter. A non-empty result is accepted only if the file exists and its content
 * validates as an image of the MIME type given by its extension; otherwise a message box is shown
 * and the old value is kept.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ImageFileEditor : FileNameEditorBase
    {
        public ImageFileEditor(string name, string dialogTitle, string dialogFilter)
            : base(name, dialogTitle, dialogFilter, true)
        {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The converter may be null; both ConvertToString and the relative-path step below
            // handle that case.
            var converter = context.PropertyDescriptor.Converter;
            var rawFileName = base.EditValue(context, provider, value);

            // pressed cancel - return orignal value
            var r = DialogResult;
            // DialogResult is checked after the base EditValue call, so it reflects the dialog
            // that call just showed.
            if (r == DialogResult.Cancel)
            {
                return value;
            }

            var fileName = ConvertToString(converter, context, rawFileName);
            // Uses the provider's font factory when it supplies one, else the shared
            // FontsFactoryProvider.Instance.
            var fontsFactory = provider.GetService(typeof(IFontsFactory)) as IFontsFactory ?? FontsFactoryProvider.Instance;

            // convert to relative path
            rawFileName = converter != null
                ? converter.ConvertFromString(DesignContextHelpers.GetRelativePath(fileName, context))
                : DesignContextHelpers.GetRelativePath(fileName, context);

            // ignore empty expressions and do not check file
            if (rawFileName.Equals(ExpressionInfo.EmptyString)) return rawFileName;

            // Validation reads the full path in fileName, not the relative path in rawFileName.
            if (!IsValidImageFile(fileName, fontsFactory))
            {
                ImageValidator.ShowInvalidImageMsgBox(null);
                return value;
            }

            return rawFileName;
        }

        private static bool IsValidImageFile(string fileName, IFontsFactory fontsFactory)
        {
            var fi = new FileInfo(fileName);
            // A missing file is reported as invalid before File.OpenRead is reached.
            if (!fi.Exists) return false;
            var mimeType = MimeTypeResolver.FromExtension(fi.Extension);
            using (var stream = File.OpenRead(fileName))
            {
                return ImageValidator.IsValidImage(stream, mimeType, fontsFactory);
            }
        }

        private static string ConvertToString(TypeConverter converter, ITypeDescriptorContext context, object value)
        {
            // Without a converter, an empty expression becomes string.Empty and anything else uses
            // ToString.
            if (converter == null)
            {
                return DesignerUtilities.IsEmptyExpression(value as ExpressionInfo)
                    ? string.Empty
                    : value.ToString();
            }

            // The converter formats the value with the calling thread's current culture.
            return (string)converter.ConvertTo(context, Thread.CurrentThread.CurrentCulture, value, typeof(string));
        }
    }
}
