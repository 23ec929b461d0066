/*
 * Edits a background image property. An inherited expression counts as the default value. The
 * visualizer is offered according to an ImageVisualizerAttribute on the property, and file opening
 * only when the edited designer's source is External. SetImageValues builds a
 * BackgroundImageDesigner from the chosen values. In the system property grid that designer is
 * returned as the new value. Elsewhere it is assigned to the owning item's style designer, and
 * null is returned so the base converts the expression.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class BackgroundImageTypeEditor : ImageValueTypeEditorBase
    {
        protected override bool IsDefaultValue(object value)
        {
            // Marking inherited values as default lets a re-pick of the preselected entry keep
            // inheritance.
            return (value as ExpressionInfo).IsInheritedValue();
        }

        protected override object SetImageValues(ITypeDescriptorContext context, IServiceProvider provider, ImageSource source, ExpressionInfo value, ExpressionInfo mimeType, ExpressionInfo backgroundRepeat)
        {
            var host = EditorServiceHelper.GetService<IDesignerHost>(context);

            var designer = new BackgroundImageDesigner(source, value, mimeType, backgroundRepeat);
            // A GridItem service from the provider marks the system property grid.
            bool isSystemPropertyGridView = provider.GetService(typeof(GridItem)) != null;
            // Only an edited BackgroundImageDesigner is handled; any other instance gets null,
            // which leads to plain expression conversion.
            if (context.Instance is BackgroundImageDesigner)
            {
                if (isSystemPropertyGridView)
                {
                    return designer;
                }
                else
                {
                    var item = EditorServiceHelper.FindReportItem(context);
                    // Only text items, shapes and containers get their style designer's background
                    // image replaced here.
                    if (item is TextItem || item is Shape || item is PageReportModel.Container)
                    {
                        var itemDesigner = host?.GetDesigner(item) as ReportItemDesigner;
                        if (itemDesigner != null)
                        {
                            itemDesigner.StyleDesigner.BackgroundImage = designer;
                        }
                    }
                }
            }
            return null;
        }

        protected override bool NeedImageDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
        {
            // No attribute means no visualizer; an attribute with null AllowTypes allows every
            // type.
            var attribute = context.PropertyDescriptor.Attributes[typeof(ImageVisualizerAttribute)] as ImageVisualizerAttribute;
            if (attribute == null)
            {
                return false;
            }
            if (attribute.AllowTypes == null)
            {
                return true;
            }
            // When the instance is a background image designer, the owning editable item is
            // checked instead, falling back to the instance when none is found.
            var item = context.Instance is BackgroundImageDesigner ? EditorServiceHelper.GetEditableItem(context, provider) : null;
            var itemType = (item ?? context.Instance).GetType();
            // The match is on the exact type, so a subclass of an allowed type does not match.
            return attribute.AllowTypes.Any(t => itemType == t);
        }

        protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider)
        {
            var designer = context.Instance as BackgroundImageDesigner;
            return designer != null && GetBackgroundImageSource(designer) == ImageSource.External;
        }

        private static ImageSource GetBackgroundImageSource(BackgroundImageDesigner designer)
        {
            var converter = designer.SourceProperty.Converter;
            if (converter == null)
            {
                return designer.Source;
            }
            var descriptorContext = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleDesigner.StyleTypeDescriptorContext(designer, designer.SourceProperty);
            // Source is turned into its string form with the current culture and parsed back as an
            // ImageSource name; a null string falls back to the raw Source.
            var enumValue = (string)converter.ConvertTo(descriptorContext, Thread.CurrentThread.CurrentCulture, designer.Source, typeof(string));
            if (enumValue == null)
            {
                return designer.Source;
            }
            return (ImageSource)Enum.Parse(typeof(ImageSource), enumValue);
        }
    }
}
