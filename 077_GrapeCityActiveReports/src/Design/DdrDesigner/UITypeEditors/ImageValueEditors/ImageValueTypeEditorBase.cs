/*
 * Adds image actions to the expression editor's action list. A data-visualizer action is added
 * when the subclass asks for it, and an open-file action when the subclass reports an external
 * image source. The visualizer action fills a dialog with the current expression. After OK it
 * passes the new expression to SetImageValues with a database source, a PNG MIME type and no
 * repeat. If that hook returns null, the expression string goes through the property converter to
 * give the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ImageValueTypeEditorBase : ExpressionInfoUITypeEditor
    {
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            // The base actions stay first and image actions are appended, so they show after them
            // in the drop-down.
            var actions = base.GetActions(context, provider).ToList();

            if (NeedImageDataVisualizer(context, provider))
            {
                actions.Add(new SimpleTypeEditorAction(CommonResources.DataVisualizerEditorAction, ShowImageVisualizerForm));
            }

            if (ImageSourceIsExternal(context, provider))
            {
                actions.Add(new ImageFilePathEditorAction(CommonResources.OpenFileEditorAction, CommonResources.OpenImageFromFileDialogTitle, CommonResources.ImageFilesFilter));
            }

            return actions;
        }

        protected abstract bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider);

        /// <summary>
        /// False by default, so the visualizer action shows only in subclasses that opt in.
        /// </summary>
        protected virtual bool NeedImageDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
        {
            return false;
        }

        /// <summary>
        /// Hook that applies image settings and may return the new property value; null tells the
        /// visualizer action to convert the expression string instead.
        /// </summary>
        protected virtual object SetImageValues(ITypeDescriptorContext context, IServiceProvider provider, ImageSource source, ExpressionInfo value, ExpressionInfo mimeType, ExpressionInfo backgroundRepeat)
        {
            return null;
        }

        private object ShowImageVisualizerForm(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var converter = context.PropertyDescriptor.Converter;
            // With no converter there is no way to turn the dialog's text back into a value, so
            // the value is kept.
            if (converter == null)
            {
                return value;
            }

            var host = EditorServiceHelper.GetService<IDesignerHost>(context);
            DataVisualizerForm visualizerForm;
            // A report item or item child with a service-container provider gets a form built from
            // the context and provider; anything else gets one built from the designer host.
            if ((context.Instance is ReportItem || context.Instance is IReportItemChild) && provider is IServiceContainer)
            {
                visualizerForm = new DataVisualizerForm(context, provider, DataVisualizerReturnType.Image);
            }
            else
            {
                visualizerForm = new DataVisualizerForm(host, DataVisualizerReturnType.Image);
            }

            // Seeds the dialog with the current expression text, or an empty string when there is
            // no value.
            visualizerForm.Expression = value == null ? string.Empty : converter.ConvertToString(context, value);

            var uiService = EditorServiceHelper.GetService<IUIService>(context);
            if (uiService == null)
            {
                return value;
            }

            // Cancel, like a missing UI service, leaves the property as it was.
            if (uiService.ShowDialog(visualizerForm) == DialogResult.Cancel)
            {
                return value;
            }

            // The image values are given as expressions: source Database, MIME type image/png,
            // background repeat NoRepeat.
            var newValue = SetImageValues(context, provider, ImageSource.Database, (ExpressionInfo)visualizerForm.Expression, (ExpressionInfo)"image/png", (ExpressionInfo)nameof(BackgroundRepeat.NoRepeat));
            return newValue ?? converter.ConvertFromString(context, visualizerForm.Expression);
        }
    }
}
