using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors
{
    /// <summary>
    /// Base editor class for use with the properties collections which serialized as image.
    /// This editor class can visualize image from the image source type and image data/mime.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ImageValueTypeEditorBase : ExpressionInfoUITypeEditor
    {
        /// <summary>
        /// Returns a sequence of the editor additional actions.
        /// </summary>
        /// <param name="context">Describes the current component.</param>
        /// <param name="provider">The service provider.</param>
        /// <returns>Additional editor actions sequence.</returns>
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            // The base actions come first, so the visualizer and file actions are appended after
            // them in the drop-down list.
            var actions = base.GetActions(context, provider).ToList();
            // Derived editors opt in to the visualizer; the base implementation returns false.
            if (NeedImageDataVisualizer(context, provider))
            {
                actions.Add(new SimpleTypeEditorAction(CommonResources.DataVisualizerEditorAction, ShowImageVisualizerForm));
            }

            // The file action is offered only when the image source is external.
            if (ImageSourceIsExternal(context, provider))
            {
                actions.Add(new FileOpenEditorAction2(CommonResources.OpenFileEditorAction, CommonResources.OpenImageFromFileDialogTitle, CommonResources.ImageFilesFilter));
            }

            return actions;
        }

        /// <summary>
        /// Determines if visualizer option is need or not.
        /// </summary>
        /// <returns>True if visualizer option is need, false otherwise.</returns>
        protected virtual bool NeedImageDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
        {
            // Off by default; a derived editor overrides this when its property can hold
            // data-bound image values.
            return false;
        }

        /// <summary>
        /// Sets image source, value, mime type and background repeat based on image visualizer form result.
        /// </summary>
        /// <param name="context">Describes the current component.</param>
        /// <param name="provider">The service provider.</param>
        /// <param name="source">New source value for the external image.</param>
        /// <param name="value">New expression info instance for the image value. This expression info type should be based on a string type.</param>
        /// <param name="mimeType">Image mime type expression info instance. This expression info type should be based on a string type.</param>
        /// <param name="backgroundRepeat">Background repeat reporting string.</param>
        /// <returns>Created complex object to avoid dynamic image sources loss.</returns>
        protected virtual object? SetImageValues(ITypeDescriptorContext context, IServiceProvider provider, ImageSource source, ExpressionInfo value, ExpressionInfo mimeType, ExpressionInfo backgroundRepeat)
        {
            // Returning null makes the caller fall back to converting the form expression back
            // into the property value.
            return null;
        }

        /// <summary>
        /// <para>
        /// A method, which executes complete scenario of the external image selection.
        /// This scenario consists of a several steps:
        /// </para>
        /// <list type="number">
        /// <item>Determine an image expression based on the RDL shared data sources and data sets if this expression is not defined as a constant.</item>
        /// <item>Show an image visualizer form and execute visualization if image expression is string constant or the image expression is now determined via step 1.</item>
        /// <item>Set values for external image source, image source expression (property value), MIME type expression (hidden component) and background repeat spr property (hidden component).</item>
        /// </list>
        /// </summary>
        /// <param name="context">Describes the current component.</param>
        /// <param name="provider">The service provider.</param>
        /// <param name="value">The editing object.</param>
        /// <returns>New image expression info.</returns>
        private object? ShowImageVisualizerForm(ITypeDescriptorContext context, IServiceProvider provider, object? value)
        {
            // Without a converter the value cannot be turned into the form's expression text and
            // back, so it is returned unchanged.
            var converter = context.PropertyDescriptor.Converter;
            if (converter is null)
            {
                return value;
            }

            var hst = ContextServiceHelper.GetService<IDesignerHost>(context);
            DataVisualizerForm form;
            // Report items and their children get the context-aware form only when the provider is
            // a service container; otherwise the form is built from the designer host alone.
            if (context.Instance is ReportItem or IReportItemChild && provider is IServiceContainer)
            {
                form = new DataVisualizerForm(context, provider, DataVisualizerReturnType.Image);
            }
            else
            {
                form = new DataVisualizerForm(hst, DataVisualizerReturnType.Image);
            }

            // A null value opens the form with an empty expression instead of passing null to the
            // converter.
            form.Expression = value is null ? string.Empty : converter.ConvertToString(context, value);
            var uis = ContextServiceHelper.GetService<IUIService>(context);
            // Without a UI service the dialog cannot be shown, so the value is kept as is.
            if (uis is null)
            {
                return value;
            }

            // Cancel keeps the old value. Otherwise the image becomes database-sourced with a PNG
            // MIME type and no background repeat, and the converted expression is the fallback
            // when SetImageValues returns null.
            return uis.ShowDialog(form) is DialogResult.Cancel
                ? value
                : SetImageValues(context, provider, ImageSource.Database, form.Expression, "image/png", "NoRepeat") ?? converter.ConvertFromString(context, form.Expression);
        }
    }
}
