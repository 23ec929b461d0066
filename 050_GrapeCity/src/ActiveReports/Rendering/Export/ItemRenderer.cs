using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Export
{
	/// <summary>
	/// Provides a way to render layout items.
	/// </summary>
	public sealed class ItemRenderer
	{
		private readonly IGenerator _generator;
		private readonly ILayoutArea _area;
		private readonly bool _withInteractivity;
		private readonly bool _withInteractiveParameters;
		/// <summary>
		/// Initializes a new instance of <see cref="ItemRenderer"/>.
		/// </summary>
		/// <param name="area">Layout area to render.</param>
		public ItemRenderer(ILayoutArea area, IGenerator generator)
		{
			_generator = generator;
			_area = area;
			_withInteractivity = true;
			_withInteractiveParameters = true;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ItemRenderer"/>.
		/// </summary>
		/// <param name="area">Layout area to render.</param>
		public ItemRenderer(ILayoutArea area, IGenerator generator, bool withInteractivity, bool withInteractiveParameters)
		{
			_generator = generator;
			_area = area;
			_withInteractivity = withInteractivity;
			_withInteractiveParameters = withInteractiveParameters;
		}

		/// <summary>
		/// Renders the predefined layout item.
		/// </summary>
		/// <param name="target">Target format for rendering.</param>
		/// <param name="doContent">Indicates whether to render content for this item.</param>
		/// <param name="doBackground">Indicates whether to render the background for this item (if there is one).</param>
		/// <param name="doBorders">Indicates whether to render the borders for this item (if there are ones).</param>
		public void Render(TargetDeviceKind target, bool doContent = true, bool doBackground = true, bool doBorders = false)
		{
			_generator.Init(_area.GetReport());
			// The single page is sized exactly to the area, so the item fills the whole page.
			var canvas = _generator.NewPage(1, new SizeF(_area.Width, _area.Height));
			using (canvas as System.IDisposable)
			{
				InteractiveReportCanvas drawingCanvas = new InteractiveReportCanvas(canvas, null, new LayoutAreaActionRecorder(_area));
				var context = new GraphicsRenderContext(new TargetDevice(new SizeF(_area.Width, _area.Height), target, _withInteractivity, _withInteractiveParameters), drawingCanvas, _generator.MetricsProvider, _generator.RenderersFactory,
					null, null, doContent, doBackground, doBorders);

				// PreRender must run before the translation below, so the text bounds stay in
				// layout coordinates.
				drawingCanvas.PreRender(_area);
				// Prepending the translation moves the area's top-left corner to the page origin.
				// For example, an area at (100,40) draws at (0,0).
				context.Canvas.Transform = context.Canvas.Transform.Translate(-_area.Left, -_area.Top, Drawing.MatrixOrderEx.Prepend);
				GraphicalRenderer.Instance.Render(context, _area);

				// Interaction areas are recorded after drawing, through a recorder bound to this
				// area.
				drawingCanvas.PostRender(_area);
			}
		}

		private class TargetDevice : ITargetDevice
		{
			private readonly SizeF _size;
			private readonly TargetDeviceKind _target;
			private readonly bool _withInteractivity;
			private readonly bool _withInteractiveParameters;

			public TargetDevice(SizeF size, TargetDeviceKind target, bool withInteractivity, bool withInteractiveParameters)
			{
				_size = size;
				_target = target;
				_withInteractivity = withInteractivity;
				_withInteractiveParameters = withInteractiveParameters;
			}

			public DeviceCapabilities this[Features feature]
			{
				get
				{
					if (feature == Features.FeaturePagination)
					{
						// Pagination reports a page with zero margins and the area's size
						// truncated to whole units. For example, 120.7 becomes 120.
						return new DeviceCapabilities(true, new SupportedPageInfo(0, 0, 0, 0, (int)_size.Width, (int)_size.Height));
					}

					if (feature == Features.TargetDevice)
					{
						return new DeviceCapabilities(true, _target);
					}

					if (feature == Features.FeatureInteractivity)
					{
						return new DeviceCapabilities(_withInteractivity, null);
					}

					if (feature == Features.FeatureInteractiveParameters)
					{
						return new DeviceCapabilities(_withInteractiveParameters, null);
					}

					// Any other feature is reported as unsupported.
					return new DeviceCapabilities(false, null);
				}
			}
		}
	}
}
