/*
 * Builds the action list for image-valued expression properties in the report designer. It takes
 * the inherited actions and adds a data-visualizer action when a subclass allows one. It adds an
 * open-file action when the subclass reports an external image source. The visualizer action opens
 * a dialog that starts with the current value as text. On confirmation it passes the new
 * expression, a PNG MIME type and no-repeat to SetImageValues. When that hook returns null, the
 * expression text is converted through the property's converter instead.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors
{
	/// <summary>
	/// Provides the custom image UI editor with the stuff such as the two default buttons.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ImageValueTypeEditorBase : ExpressionInfoUITypeEditor
	{
		/// <inheritdoc />
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context,
			IServiceProvider provider)
		{
			// Materialized into a list so the optional actions can be appended after the inherited
			// ones, which keep their place at the front.
			var result = base.GetActions(context, provider).ToList();
			if (NeedImageDataVisualizer(context, provider))
			{
				result.Add(new ActionDropDownTypeEditor.SimpleTypeEditorAction(CommonResources.DataVisualizerEditorAction,
						ShowImageVisualizerForm));
			}

			// The two checks are independent, so an editor may get neither, either or both extra
			// actions, with the visualizer listed before the file action.
			if (ImageSourceIsExternal(context, provider))
			{
				result.Add(new
					ImageFilePathEditorAction(
						CommonResources.OpenFileEditorAction,
						CommonResources.OpenImageFromFileDialogTitle,
						CommonResources.ImageFilesFilter));
			}

			return result;
		}

		/// <summary>
		/// Indicates if it is need a code/expression visualizer button.
		/// </summary>
		protected virtual bool NeedImageDataVisualizer(ITypeDescriptorContext context,
			IServiceProvider provider)
		{
			// By default no visualizer is offered; subclasses opt in.
			return false;
		}

		/// <summary>
		/// Indicates if editing image source is External.
		/// </summary>
		protected abstract bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider);

		/// <summary>
		/// Sets image values from the UI image editor.
		/// </summary>
		protected virtual object SetImageValues(ITypeDescriptorContext context, IServiceProvider provider,
			ImageSource source, ExpressionInfo value, ExpressionInfo mimeType,
			ExpressionInfo backgroundRepeat)
		{
			// A null result makes ShowImageVisualizerForm fall back to converting the dialog's
			// expression string into the property value.
			return null;
		}

		/// <summary>
		/// Holds the code/expression visualizer method.
		/// </summary>
		private object ShowImageVisualizerForm(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var converter = context.PropertyDescriptor.Converter;

			// Without a converter the value can be neither shown as text nor parsed back, so no
			// dialog opens and the value is returned unchanged.
			if (converter == null)
				return value;

			var host = DesignerServiceHelper.GetService<IDesignerHost>(context);
			DataVisualizerForm visualizerForm;

			if (context.Instance != null)
			{
				// The context-and-provider constructor is used only for a report item or report
				// item child with a service-container provider; every other case, including a null
				// instance, builds the form from the designer host.
				if ((context.Instance is ReportItem || context.Instance is IReportItemChild)
					&& provider is IServiceContainer)
				{
					visualizerForm = new DataVisualizerForm(context, provider, DataVisualizerReturnType.Image);
				}
				else
				{
					visualizerForm = new DataVisualizerForm(host, DataVisualizerReturnType.Image);
				}
			}
			else
			{
				visualizerForm = new DataVisualizerForm(host, DataVisualizerReturnType.Image);
			}

			// A null value opens the dialog with an empty expression.
			visualizerForm.Expression = value == null ? string.Empty : converter.ConvertToString(context, value);
			var uiService = DesignerServiceHelper.GetService<IUIService>(context);
			if (uiService == null)
				return value;

			// Cancel keeps the old value; any other result is treated as acceptance.
			if (uiService.ShowDialog(visualizerForm) == System.Windows.Forms.DialogResult.Cancel)
				return value;

			// A visualizer result always means a database image in PNG format with no repeat; a
			// non-null return from SetImageValues becomes the new value as is.
			return SetImageValues(context, provider, ImageSource.Database,
				 (ExpressionInfo)visualizerForm.Expression, (ExpressionInfo)@"image/png",
				 (ExpressionInfo)nameof(BackgroundRepeat.NoRepeat))
				?? converter.ConvertFromString(context, visualizerForm.Expression);
		}
	}
}
