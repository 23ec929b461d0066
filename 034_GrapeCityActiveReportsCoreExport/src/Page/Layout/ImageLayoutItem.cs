namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System;
	using System.Drawing;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// An image (or an item drawn as an image): the picture is made when it is written, by the given function, at the
	/// item's size in pixels of the export's resolution.
	/// </summary>
	internal sealed class ImageLayoutItem : LayoutElement
	{
		private readonly Func<PageRenderContext, IReportItem, IRenderersFactory, SizeF, ImageInfo> _render;

		public ImageLayoutItem(IReportItem item, Func<PageRenderContext, IReportItem, IRenderersFactory, SizeF, ImageInfo> render)
			: this(item, render, ImageSizing.FitProportional, null)
		{
		}

		/// <param name="original">The image's own data (null when the item has none).</param>
		public ImageLayoutItem(IReportItem item, Func<PageRenderContext, IReportItem, IRenderersFactory, SizeF, ImageInfo> render,
			ImageSizing sizing, Func<ImageInfo> original)
		{
			FromItem(item);
			_render = render;
			Sizing = sizing;
			Original = original;
		}

		public ImageSizing Sizing { get; }

		public Func<ImageInfo> Original { get; }

		public string VerticalAlignment { get; set; }

		public string HorizontalAlignment { get; set; }

		/// <summary>
		/// The picture at the element's size.
		/// </summary>
		public ImageInfo Render(PageRenderContext context)
		{
			var dpiX = context.WordSettings.DpiX;
			var dpiY = context.WordSettings.DpiY;
			var size = new SizeF(Width.ToInches() * dpiX, Height.ToInches() * dpiY);
			return _render(context, ReportItem, context.RenderersFactory, size);
		}
	}
}
