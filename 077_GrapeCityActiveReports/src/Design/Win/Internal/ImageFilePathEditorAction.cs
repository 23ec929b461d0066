/*
 * Extends the file-path action for images. It asks the base for an absolute path, and stores a
 * relative path only after the file on disk passes image validation; otherwise it shows a message
 * and keeps the old value.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Drawing.Core;
using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ImageFilePathEditorAction : FilePathEditorAction
	{
		public ImageFilePathEditorAction(string name, string title, string filter)
			: base(name, title, filter, true)
		{
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var converter = context.PropertyDescriptor.Converter;
			var result = base.EditValue(context, provider, value);
			if (DialogResult == DialogResult.Cancel)
			{
				return value;
			}

			// Because the base keeps absolute paths here, file is absolute, so the existence and
			// format checks read the real file while only the stored value becomes relative.
			string file = ConvertToString(converter, context, result);
			// Font services come from the provider when it offers them, otherwise from the shared
			// FontsFactoryProvider instance.
			IFontsFactory fontManager = provider.GetService(typeof(IFontsFactory)) as IFontsFactory ?? FontsFactoryProvider.Instance;
			result = converter != null ? converter.ConvertFromString(EditorServiceHelper.GetRelativePath(file, context)) : EditorServiceHelper.GetRelativePath(file, context);
			// An empty result skips validation and is stored as is.
			if (result.Equals(Enterprise.Data.Expressions.ExpressionInfo.EmptyString))
			{
				return result;
			}
			if (!IsValidImageFile(file, fontManager))
			{
				ImageValidation.ShowInvalidImageMsgBox();
				return value;
			}
			return result;
		}

		private static bool IsValidImageFile(string file, IFontsFactory fontManager)
		{
			// A missing file fails. Otherwise the MIME type comes from the extension, and the
			// opened stream's content is checked against it.
			var fileInfo = new FileInfo(file);
			if (!fileInfo.Exists)
			{
				return false;
			}
			string mimeType = ImageFormatResolver.FromExtension(fileInfo.Extension);
			using (var fileStream = File.OpenRead(file))
			{
				return ImageValidation.IsValidImage(fileStream, mimeType, fontManager);
			}
		}

		private static string ConvertToString(TypeConverter converter, ITypeDescriptorContext context, object value)
		{
			if (converter == null)
			{
				return DesignerHelpers.IsEmptyExpression(value as Enterprise.Data.Expressions.ExpressionInfo) ? string.Empty : value.ToString();
			}
			return (string)converter.ConvertTo(context, System.Threading.Thread.CurrentThread.CurrentCulture, value, typeof(string));
		}
	}
}
