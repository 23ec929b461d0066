using System;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using DataVisualizerInfo = GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo;
using IImageLocatorService = GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService;
using ImageSizing = GrapeCity.ActiveReports.PageReportModel.ImageSizing;
using PaperOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using IRenderComponent = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Rendered image item, whose value, source and layout flags are evaluated in the item's data
	/// scope.
	/// </summary>
	internal sealed class Image : ReportItem<PageReportModel.Image, ImageProgram>, IImageEx
	{
		public Image(ImageProgram program, IDataScopeInternal dataScope) : base(program, dataScope) { }

		public object Value
		{
			get
			{
				var value = Program.Value(this);
				// Visualizer results and invalid-image markers pass through untouched so later
				// stages can handle them.
				if (value is DataVisualizerInfo || value is InvalidImage)
					return value;

				// Raw bytes are kept only for database images. Any other value that is not a
				// string comes back as null.
				if (Source == ImageSource.Database && value is byte[] bytes)
					return bytes;

				return value as string;
			}
		}

		public ImageSource Source => Program.Source(DataScope);

		public string MimeType => Program.MimeType(DataScope);

		public string VerticalAlignment => Program.VerticalAlignment(DataScope);

		public string HorizontalAlignment => Program.HorizontalAlignment(DataScope);

		public bool ApplyExifOrientation => Program.ApplyExifOrientation != PageReportModel.ApplyExifOrientation.Disabled;

		public PageReportModel.ImageSizing Sizing
		{
			get
			{
				// In a fixed-page report, AutoSize becomes Fit because the page layout cannot
				// grow. The root report context decides this when present, so subreports follow
				// their host.
				if (ReportItemDefinition.Sizing == PageReportModel.ImageSizing.AutoSize && (RenderingContext.RootReportRenderingContext ?? RenderingContext).Report.IsFixedPage())
					return PageReportModel.ImageSizing.Fit;

				return ReportItemDefinition.Sizing;
			}
		}

		/// <summary>Returns <see langword="true"/> value if image <see cref="Sizing"/> equals <see cref="PageReportModel.ImageSizing.AutoSize"/> otherwise gets <see langword="false"/>.</summary>
		public bool CanGrow => ReportItemDefinition.Sizing == ImageSizing.AutoSize;

		/// <summary>Returns <see langword="true"/> value if image <see cref="Sizing"/> equals <see cref="PageReportModel.ImageSizing.AutoSize"/> otherwise gets <see langword="false"/>.</summary>
		public bool CanShrink => ReportItemDefinition.Sizing == ImageSizing.AutoSize;

		/// <summary>
		/// Returns accessible description to use with screen readers for a visually impaired users.
		/// </summary>
		public string AccessibleDescription => ExpressionEvaluator.Evaluate(ReportItemDefinition.AccessibleDescription)?.ToString();
		
		public override ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
		{
			var services = Program?.Services;
			// With more than one theme, clicks are ignored before the map id is checked, so a null
			// id does not throw in that case.
			if (services?.ThemeCount > 1)
				return ChangeResult.None;

			// make sure the id is not null
			if (imageMapId == null)
				throw new ArgumentNullException(nameof(imageMapId));

			// action for the parent rectangle
			if (string.Compare(imageMapId, ".action", true, CultureInfo.InvariantCulture) == 0)
				return new ChangeResult(Action, ChangeType.Action);

			// click was outside any interactive region
			return ChangeResult.None;
		}
	}

	public static class ImageExtensions
	{
        public static ImageInfo GetImageData(this IImage image, bool allowEmfWmf = false)
        {
            var imageLocator = image.GetService(typeof(IImageLocatorService)) as IImageLocatorService;
            // Gives null when the image provides no locator service.
            return imageLocator?.GetImageData(image, allowEmfWmf);
        }
	}

}

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class BookmarkAction : BookmarkLinkAction
	{
		private readonly string _link;

		public BookmarkAction(string link)
		{
			_link = link;
		}

		public override string Link
		{
			get { return _link; }
		}

		#region IAction Members

		string IAction.BookmarkLink
		{
			get { return Link; }
		}

		string IAction.HyperLink
		{
			get { return string.Empty; }
		}

		IDrillthrough IAction.Drillthrough
		{
			get { return null; }
		}

		ActionType IAction.ActionType
		{
			get { return ActionType.BookmarkLink; }
		}

		/// <summary>
		/// An action with a null or empty link counts as empty.
		/// </summary>
		internal override bool IsEmpty => string.IsNullOrEmpty(Link);

		#endregion
	}

	internal sealed class HyperLinkAction2 : HyperLinkAction
	{
		private readonly string _link;

		public HyperLinkAction2(string link)
		{
			// GC-82336 - backward compatibility. Allowing encoded spaces in the link requires additional encoding
			_link = UrlEncoder.TryEncodeUrl(link);
		}

		public override string Link
		{
			get { return _link; }
		}

		#region IAction Members

		string IAction.BookmarkLink
		{
			get { return string.Empty; }
		}

		string IAction.HyperLink
		{
			get { return Link; }
		}

		IDrillthrough IAction.Drillthrough
		{
			get { return null; }
		}

		ActionType IAction.ActionType
		{
			get { return ActionType.HyperLink; }
		}

		internal override bool IsEmpty => string.IsNullOrEmpty(Link);

		#endregion
	}

	internal sealed class DrillthroughActionItem : GrapeCity.ActiveReports.Extensibility.Rendering.Components.DrillthroughAction
	{
		private readonly IDrillthrough _drillthrough;

		public DrillthroughActionItem(IDrillthrough drillthrough)
		{
			_drillthrough = drillthrough ?? throw new ArgumentNullException(nameof(drillthrough));
		}

		public override DrillthroughParameter[] Parameters
		{
			get { return _drillthrough.Parameters; }
		}

		public override string ReportName
		{
			get { return _drillthrough.ReportName; }
		}

		#region IAction Members

		string IAction.BookmarkLink
		{
			get { return string.Empty; }
		}

		string IAction.HyperLink
		{
			get { return string.Empty; }
		}

		IDrillthrough IAction.Drillthrough
		{
			get { return _drillthrough; }
		}

		ActionType IAction.ActionType
		{
			get { return ActionType.DrillThrough; }
		}

		/// <summary>
		/// A drill-through with no report name counts as empty, whatever its parameters.
		/// </summary>
		internal override bool IsEmpty => string.IsNullOrEmpty(ReportName);

		#endregion
	}

	internal sealed class DrillthroughData : IDrillthrough
	{
		private readonly DrillthroughParameter[] _parameters;
		private string _reportName;

		internal DrillthroughData(string reportName, DrillthroughParameter[] parameters)
		{
			ReportName = reportName;
			_parameters = parameters;
		}

		#region IDrillthrough Members

		/// <summary>
		/// Gets a value indicating the parameters that should be passed to the drillthrough report,
		/// or <see langword="null" />. If parameters are already resolved, each object is
		/// set to the result of the corresponding parameter expression; otherwise they are set
		/// to <see langword="null" />.
		/// </summary>
		public DrillthroughParameter[] Parameters
		{
			get { return _parameters; }
		}

		/// <summary>
		/// Gets the number of parameters to be passed with drillthrough report call.
		/// </summary>
		public int NumberOfParameters => Parameters != null ? Parameters.Length : 0;

		/// <summary>
		/// Gets the report name that action should execute.
		/// </summary>
		public string ReportName
		{
			get { return _reportName; }
			private set { _reportName = value; }
		}

		#endregion
	}
}
