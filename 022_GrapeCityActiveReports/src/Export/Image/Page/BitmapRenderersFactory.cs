using System;
using GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Export.Image.Page
{
	/// <summary>
	/// Renderers factory for pages used for Image export.
	/// </summary>
	public sealed class BitmapRenderersFactory : IRenderersFactory
	{
		#region Public methods

		/// <summary>
		/// Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Export.Image.Page.BitmapRenderersFactory" /> cass.
		/// </summary>
		/// <param name="fonts">Fonts factory</param>
		/// <param name="renderers">Factory fo renderers</param>
		/// <param name="settings">Export settings</param>
		public BitmapRenderersFactory(IFontsFactory fonts, IRenderersFactory renderers, ExportSettings settings)
		{
			// A null renderers argument falls back to the shared RenderersFactory instance, so
			// later lookups never see a null factory.
			_graphicsFactory = renderers ?? RenderersFactory.Instance;
			// Both interactivity flags are the negation of the settings fields, so a default
			// ExportSettings enables interactivity and interactive parameters.
			_imageRenderer = new BitmapImageRenderer(fonts, _graphicsFactory, settings.ConverterService, settings.LineBreaking, !settings.DoNotSupportInteractivity, !settings.DoNotSupportInteractiveParameters);
		}

		/// <summary>
		/// Returns renderer for the report item.
		/// </summary>
		/// <param name="reportItem">The reportItem to create renderer for.</param>
		/// <typeparam name="TRenderer">Type of the renderer</typeparam>
		/// <returns>Renderer for the specified reportItem</returns>
		public TRenderer GetRenderer<TRenderer>(IReportItem reportItem)
			where TRenderer : class, IRenderer
		{
			// Image renderer requests are redirected to the bitmap renderer only when some
			// graphics renderer exists for the item in the injected factory (this engine asks a
			// custom item's own IReportItemRenderersFactory there; it has no global registry).
			if (typeof(TRenderer) == typeof(IImageRenderer)
				&& _graphicsFactory.GetRenderer<GrapeCity.ActiveReports.Drawing.IGraphicsRenderer>(reportItem) != null)
			{
				// The double cast through object is needed because the compiler cannot convert
				// IImageRenderer to the generic TRenderer directly.
				return (TRenderer)(object)_imageRenderer;
			}

			return _graphicsFactory.GetRenderer<TRenderer>(reportItem);
		}

		#endregion

		#region Public types

		/// <summary>
		/// Exporter settings
		/// </summary>
		public struct ExportSettings
		{
			/// <summary>
			/// Converter
			/// </summary>
			public IImageConverterService ConverterService;

			/// <summary>
			/// Line braking algorithm
			/// </summary>
			public LineBreakingAlgorithm LineBreaking;

			/// <summary>
			/// Interactivity control
			/// </summary>
			public bool DoNotSupportInteractivity;

			/// <summary>
			/// Supporting interactive parameter control.
			/// </summary>
			public bool DoNotSupportInteractiveParameters;
		}
		#endregion

		#region Private members

		private readonly IRenderersFactory _graphicsFactory;
		private readonly IImageRenderer _imageRenderer;
		#endregion
	}
}
