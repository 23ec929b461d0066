/*
 * Wraps a report body so that layout code can treat it as an unnamed, zero-sized rectangle that
 * contains items and acts as a page region. Its style and child items are read from the body each
 * time they are requested. Every other member returns a fixed neutral value: empty strings, zero
 * lengths, no action, no page breaks and no section end. Services are requested from the body only
 * when the body is itself an IRenderComponent. DefaultRoundingRadius provides one shared instance
 * whose corners are all Length.Empty.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;

	internal sealed class PlaceholderReportItem : IRectangle, IDocumentMapItem, IReportItemContainer, IPageRegion
	{
		private readonly IBody _body;

		public PlaceholderReportItem(IBody body)
		{
			// The body is required because Style, ReportItems, RenderComponents and GetService all
			// read from it, and they would otherwise fail later when used.
			if (body == null)
			{
				throw new ArgumentNullException(nameof(body));
			}

			_body = body;
		}

		public string Name => string.Empty;
		public string DataElementName => string.Empty;
		public DataElementOutput DataElementOutput => DataElementOutput.NoOutput;
		public Length Top => Length.Zero;
		public Length Left => Length.Zero;
		public Length Width => Length.Zero;
		public Length Height => Length.Zero;
		public string Label => string.Empty;
		public string Bookmark => string.Empty;
		public string ToolTip => string.Empty;
		public int ZIndex => 0;
		public IStyle Style => _body.Style;
		public bool Hidden => false;
		public IAction Action => null;
		public string ToggleItem => string.Empty;
		public bool IsDynamicallyHidden => false;
		public string StyleName => string.Empty;
		public TargetDeviceKind TargetDevice => TargetDeviceKind.All;
		public bool KeepTogether => false;
		/// <summary>
		/// This filters the body's items lazily, so each enumeration reflects the body's current
		/// ReportItems and skips items that are not render components.
		/// </summary>
		public IEnumerable<IRenderComponent> RenderComponents => ReportItems.OfType<IRenderComponent>();
		public IEnumerable<IReportItem> ReportItems => _body.ReportItems;
		public IRoundingRadius RoundingRadius => DefaultRoundingRadius.Instance;
		public ShapeStyle ShapeStyle => ShapeStyle.Rectangle;
		public bool PageBreakAtStart => false;
		public bool PageBreakAtEnd => false;
		public GrapeCity.ActiveReports.Layout.EndSection EndSection => GrapeCity.ActiveReports.Layout.EndSection.None;

		/// <summary>
		/// No data or property binding is done, so nothing needs to happen before the other members
		/// are used.
		/// </summary>
		public void Initialize(IDataScope dataContext, IPropertyBag properties) { }
		public ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
			=> ChangeResult.None;

		/// <summary>
		/// The result is null when the body is not an IRenderComponent, so callers must handle a
		/// missing service.
		/// </summary>
		public object GetService(Type serviceType)
			=> (_body as IRenderComponent)?.GetService(serviceType);

		public bool ConsumeWhiteSpace { get => false; }
	}

	internal sealed class DefaultRoundingRadius : IRoundingRadius
	{
		public Length Default => Length.Empty;

		public Length TopLeft => Length.Empty;

		public Length TopRight => Length.Empty;

		public Length BottomLeft => Length.Empty;

		public Length BottomRight => Length.Empty;

		/// <summary>
		/// All placeholders share this single read-only instance, so no new radius object is
		/// created for each item.
		/// </summary>
		public static readonly IRoundingRadius Instance = new DefaultRoundingRadius();

		public DefaultRoundingRadius() { }
	}
}
