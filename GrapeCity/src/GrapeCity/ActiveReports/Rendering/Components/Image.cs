using System;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	internal sealed class Image : ReportItemRenderer<PageReportModel.Image, ImageProgram>, IImage
	{
		public Image(ImageProgram definition, IDataScopeInternal dataScope)
		  : base(definition, dataScope)
		{
		}
		/// <summary>
		/// Gets the value of the item (boolean, number, date, or string).
		/// </summary>
		/// <returns>value of the item</returns>
		public object Value
		{
			get
			{
				object val = Program.Value.Invoke(this);
				// Visualizer results are returned as they are, whatever the source.
				if (val is DataVisualizerInfo v)
				{
					return v;
				}
				// Byte arrays are kept only for database images. Any other non-string value yields
				// null.
				if (Source == PageReportModel.ImageSource.Database)
				{
					if (val is byte[] bytes)
					{
						return bytes;
					}
				}

				return val as string;
			}
		}
		/// <summary>
		/// Gets the source of the image data.
		/// </summary>
		/// <returns>type of source</returns>
		public PageReportModel.ImageSource Source => Program.Source.Invoke(DataScope);
		/// <summary>
		/// Gets the MIME type of the image.
		/// </summary>
		/// <returns>MIME type of the image</returns>
		public string MimeType => Program.MimeType.Invoke(DataScope);
		/// <summary>
		/// Gets the vertical alignment of the image within the container region.
		/// </summary>
		/// <returns>vertical alignment of the image</returns>
		public string VerticalAlignment => Program.VerticalAlignment.Invoke(DataScope);
		/// <summary>
		/// Gets the horizontal alignment of the image within the container region.
		/// </summary>
		/// <returns>horizontal alignment of the image</returns>
		public string HorizontalAlignment => Program.HorizontalAlignment.Invoke(DataScope);
		/// <summary>
		/// Gets how to size the image within the container region. 
		/// </summary>
		/// <returns>the value of the Sizing property of this instance</returns>
		public PageReportModel.ImageSizing Sizing
		{
			get
			{
				// In a fixed-page root report, proportional fitting is reported as plain Fit. The
				// root report's context is used when present, so nested reports follow it too.
				if (ReportItemDefinition.Sizing == PageReportModel.ImageSizing.FitProportional && LayoutAreaExtensionsPublic.IsFixedPage((RenderingContext.RootReportRenderingContext ?? RenderingContext).Report))
				{
					return PageReportModel.ImageSizing.Fit;
				}
				return ReportItemDefinition.Sizing;
			}
		}

		/// <summary>
		/// A value indicating whether this item is expanbable.
		/// </summary>
		/// <returns>true if the item is expanbable otherwise false</returns>
		public bool CanGrow => ReportItemDefinition.Sizing == PageReportModel.ImageSizing.AutoSize;

		/// <summary>
		/// A value indicating whether this item is collapsable.
		/// </summary>
		/// <returns>true if the item is collapsable otherwise false</returns>
		public bool CanShrink => ReportItemDefinition.Sizing == PageReportModel.ImageSizing.AutoSize;

		/// <summary>
		/// Gets a text description of the image for use by text-to-speech tools to orally describe items on a page.
		/// </summary>
		public string AccessibleDescription => ExpressionEvaluator.Evaluate(ReportItemDefinition.AccessibleDescription)?.ToString();

		public override ChangeResult OnClick(IReportItem imageSource, int x, int y, string imageMapId, MouseButton mouseButton)
		{
			// With more than one theme, clicks do nothing. When the theme count cannot be read,
			// one theme is assumed.
			if ((Program?.Services?.ThemeCount ?? 1) > 1)
			{
				return ChangeResult.None;
			}

			if (imageMapId == null)
			{
				throw new ArgumentNullException(nameof(imageMapId));
			}

			// Only the ".action" map id triggers the image's action, compared without regard to
			// case.
			return string.Compare(imageMapId, ".action", true, CultureInfo.InvariantCulture) == 0 ? new ChangeResult(Action, ChangeType.Action) : ChangeResult.None;
		}
	}
}
