/*
 * Specializes the shared image value editor for background images: an inherited expression counts
 * as the default, the data visualizer is offered according to the owning item's type, and the
 * source is checked for being external. New image values become a BackgroundImageDesigner, which
 * is either returned to a property grid or assigned to the style of a text item, shape or
 * container.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BackgroundImageTypeEditor : global::GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ImageValueEditors.ImageValueTypeEditorBase
	{
		protected override bool IsDefaultValue(object value)
		{
			// Default here means the background image expression is inherited rather than set on
			// this item.
			return (value as ExpressionInfo).IsInheritedValue();
		}

		protected override object SetImageValues(ITypeDescriptorContext context, IServiceProvider provider, ImageSource source, ExpressionInfo image, ExpressionInfo mimeType, ExpressionInfo sizing)
		{
			var designerHost = context.GetService<IDesignerHost>();
			BackgroundImageDesigner val = new BackgroundImageDesigner(source, image, mimeType, sizing);
			// A GridItem service marks an edit made from a property grid, which receives the new
			// designer as the returned value.
			bool inPropertyGrid = provider.GetService(typeof(GridItem)) != null;
			if (context.Instance is BackgroundImageDesigner)
			{
				if (inPropertyGrid)
				{
					return val;
				}
				// Outside the grid the designer is written straight into the owning item's style,
				// so the method returns null instead of the designer.
				ReportItem item = context.FindReportItem();
				if (item is TextItem || item is Shape || item is Container)
				{
					ReportItemDesigner obj = (designerHost?.GetDesigner(item)) as ReportItemDesigner;
					if (obj != null)
					{
						obj.StyleDesigner.BackgroundImage = val;
					}
				}
			}
			return null;
		}

		protected override bool NeedImageDataVisualizer(ITypeDescriptorContext context, IServiceProvider provider)
		{
			ImageVisualizerAttribute attr = context.PropertyDescriptor.Attributes[typeof(ImageVisualizerAttribute)] as ImageVisualizerAttribute;
			if (attr == null)
			{
				return false;
			}
			if (attr.AllowTypes == null)
			{
				return true;
			}
			// For a background image designer, the type check uses the item being edited rather
			// than the designer wrapper itself.
			var editableItem = context.Instance is BackgroundImageDesigner ? context.GetEditableItem(provider) : null;
			var itemType = (editableItem ?? context.Instance).GetType();
			return attr.AllowTypes.Any(delegate (Type c)
			{
				return itemType == c;
			});
		}

		protected override bool ImageSourceIsExternal(ITypeDescriptorContext context, IServiceProvider provider)
		{
			BackgroundImageDesigner val = context.Instance as BackgroundImageDesigner;
			return val != null && GetBackgroundImageSource(val) == ImageSource.External;
		}

		private static ImageSource GetBackgroundImageSource(BackgroundImageDesigner backgroundImage)
		{
			TypeConverter converter = backgroundImage.SourceProperty.Converter;
			if (converter == null)
			{
				return backgroundImage.Source;
			}
			// Converts the source to text in the current culture and parses that text as an
			// ImageSource member name; Enum.Parse throws if the text names no member.
			string sourceString = (string)converter.ConvertTo(new StyleDesigner.StyleTypeDescriptorContext(backgroundImage, backgroundImage.SourceProperty), System.Threading.Thread.CurrentThread.CurrentCulture, backgroundImage.Source, typeof(string));
			if (sourceString == null)
			{
				return backgroundImage.Source;
			}
			return (ImageSource)Enum.Parse(typeof(ImageSource), sourceString);
		}
	}
}
