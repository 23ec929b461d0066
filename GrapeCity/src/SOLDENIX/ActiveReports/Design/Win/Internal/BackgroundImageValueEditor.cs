/*
 * Specializes the image editor for background-image properties. SetImageValues wraps a visualizer
 * result in a new BackgroundImageDesigner. In a property grid that designer is returned as the new
 * value; otherwise it is assigned to the style of a text item, shape or container, and null is
 * returned. The visualizer is offered according to the ImageVisualizerAttribute on the property.
 * The open-file action appears only when the background designer's source resolves to External.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BackgroundImageValueEditor : ImageValueTypeEditorBase
	{
		/// <inheritdoc />
		protected override bool IsDefaultValue(object value)
		{
			return (value as ExpressionInfo).IsInheritedValue();
		}

		/// <inheritdoc />
		protected override object SetImageValues(ITypeDescriptorContext context, IServiceProvider provider,
			ImageSource source, ExpressionInfo value, ExpressionInfo mimeType,
			ExpressionInfo backgroundRepeat)
		{
			var designerHost = DesignerServiceHelper.GetService<IDesignerHost>(context);
			var backgroundImageDesigner =
				new BackgroundImageDesigner(source, value, mimeType, backgroundRepeat);
			// A GridItem service in the provider marks the edit as coming from a property grid.
			var isPropertyGridMod = provider.GetService(typeof(GridItem)) != null;

			if (context.Instance is BackgroundImageDesigner)
			{
				// Returning the designer makes it the property value directly; the style path
				// below returns null, so the base editor then converts the expression text.
				if (isPropertyGridMod)
					return backgroundImageDesigner;

				var reportItem = DesignerServiceHelper.FindReportItem(context);
				// Only text items, shapes and containers get the style assignment; other report
				// items are left unchanged.
				if (reportItem is TextItem || reportItem is Shape || reportItem is GrapeCity.ActiveReports.PageReportModel.Container)
				{
					var styleDesigner = designerHost?.GetDesigner(reportItem) as ReportItemDesigner;
					if (styleDesigner != null)
						styleDesigner.StyleDesigner.BackgroundImage = backgroundImageDesigner;
				}
			}

			// Also reached when the instance is not a BackgroundImageDesigner, in which case
			// nothing is written.
			return null;
		}

		/// <inheritdoc />
		protected override bool NeedImageDataVisualizer(ITypeDescriptorContext context,
			IServiceProvider provider)
		{
			var attribute = context.PropertyDescriptor.Attributes[typeof(ImageVisualizerAttribute)] as ImageVisualizerAttribute;
			// No attribute means no visualizer; an attribute without AllowTypes allows it for
			// every type.
			if (attribute == null)
				return false;

			if (attribute.AllowTypes == null)
				return true;

			// For a background designer, the owning report item or the grid's selected object
			// decides the type check; if neither is found, the instance's own type is used.
			var editableItem = context.Instance is BackgroundImageDesigner
				? DesignerServiceHelper.GetEditableItem(context, provider)
				: null;
			var itemType = (editableItem ?? context.Instance).GetType();

			// The type must match exactly, so a subclass of an allowed type does not qualify.
			return attribute.AllowTypes.Any(by => itemType == by);
		}

		/// <inheritdoc />
		protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider)
		{
			return context.Instance is BackgroundImageDesigner backgroundImageDesigner &&
			       GetBackgroundImageSource(backgroundImageDesigner) == ImageSource.External;
		}

		private static ImageSource GetBackgroundImageSource(BackgroundImageDesigner backgroundImageDesigner)
		{
			var converter = backgroundImageDesigner.SourceProperty.Converter;
			
			if (converter == null)
				return backgroundImageDesigner.Source;

			var context = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleDesigner.StyleTypeDescriptorContext(backgroundImageDesigner, backgroundImageDesigner.SourceProperty);
			// The source is rendered to text through its converter and parsed back as ImageSource,
			// so the string must be an ImageSource member name.
			var stringValue = (string)converter.ConvertTo(
				context,
				Thread.CurrentThread.CurrentCulture,
				backgroundImageDesigner.Source,
				typeof(string));

			// A null string from the converter keeps the raw Source value.
			return stringValue == null ? backgroundImageDesigner.Source : (ImageSource)Enum.Parse(typeof(ImageSource), stringValue);
		}
	}
}
