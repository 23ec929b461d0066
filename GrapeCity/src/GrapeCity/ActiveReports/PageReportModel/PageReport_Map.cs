using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Report element that allows you to visually analyse spatial data.
	/// </summary>
	[LocalizedDisplayName("MapDisplayName")]
	[ToolboxItem(false)]
	public sealed class Map : ReportItem, IReportComponentContainer, IRdlContainer
	{
		/// <summary>
		/// Instantiates a new <see cref="Map"/>
		/// </summary>
		public Map()
		{
			// The constructor sets the same values that Defaults and the DefaultValue attributes
			// declare, so the constructor and those declarations need to be changed together.
			DataElementOutput = DataElementOutput.Output;
			TileLanguage = ExpressionInfo.Parse("");
			MaximumTotalPointCount = 1000000;
			MaximumSpatialElementCount = 20000;
			// The invariant culture keeps the decimal separator independent of the machine's
			// locale when the number is turned into expression text.
			ShadowIntensity = ExpressionInfo.Parse(Defaults.ShadowIntensity.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
			TextAntiAliasingQuality = Defaults.TextAntiAliasingQuality.ToString();
			AntiAliasing = Defaults.AntiAliasing.ToString();
		}

		/// <summary>Action associated with the map</summary>
		public ActionInfo ActionInfo { get; set; }

		public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>Viewport of the map</summary>
		public MapViewport MapViewport { get; set; }

		private readonly IList<MapDataRegion> _mapDataRegions = new List<MapDataRegion>();

		/// <summary>Collection of MapDataRegion</summary>
		public IList<MapDataRegion> MapDataRegions => _mapDataRegions;

		private readonly IList<MapLayer> _mapLayers = new List<MapLayer>();

		/// <summary>Collection of MapLayer</summary>
		public IList<MapLayer> MapLayers => _mapLayers;

		private readonly IList<MapLegend> _mapLegends = new List<MapLegend>();

		/// <summary>Collection of MapLegend</summary>
		public IList<MapLegend> MapLegends => _mapLegends;

		private readonly IList<MapTitle> _mapTitles = new List<MapTitle>();

		/// <summary>Collection of MapTitle</summary>
		public IList<MapTitle> MapTitles => _mapTitles;

		/// <summary>Scale legend describing the distance represented by the map</summary>
		public MapDistanceScale MapDistanceScale { get; set; }

		/// <summary>Legend describing the cumulative result of coloring rules</summary>
		public MapColorScale MapColorScale { get; set; }

		/// <summary>Border around the map element</summary>
		public MapBorderSkin MapBorderSkin { get; set; }

		[ExpressionBaseType(typeof(AntiAliasing))]
		[DefaultValue(PageReportModel.AntiAliasing.All)]
		public ExpressionInfo AntiAliasing { get; set; }

		[ExpressionBaseType(typeof(TextAntiAliasingQuality))]
		[DefaultValue(PageReportModel.TextAntiAliasingQuality.High)]
		public ExpressionInfo TextAntiAliasingQuality { get; set; }

		[ExpressionBaseType(typeof(double))]
		[DefaultValue(25.0)]
		public ExpressionInfo ShadowIntensity { get; set; }

		/// <summary>Name for the report page</summary>
		public ExpressionInfo PageName { get; set; }

		/// <summary>Text displayed in the document map for the report page</summary>
		public ExpressionInfo DocumentMapLabel { get; set; }

		private PageBreak _pageBreak = new PageBreak();

		/// <summary>Directive to insert page breaks before or after the element</summary>
		public PageBreak PageBreak
		{
			get
			{
				return _pageBreak;
			}
			set
			{
				_pageBreak = value;
			}
		}

		/// <summary>Maximum count of spatial elements that can be displayed by the map</summary>
		[DefaultValue(Defaults.MaximumSpatialElementCount)]
		public int MaximumSpatialElementCount { get; set; }

		/// <summary>Maximum total number of points that can be displayed by the map</summary>
		[DefaultValue(Defaults.MaximumTotalPointCount)]
		public int MaximumTotalPointCount { get; set; }

		/// <summary>
		/// Language used to obtain the map tiles with a localized label
		/// </summary>
		[ExpressionBaseType(typeof(string))]
		[DefaultValue(Defaults.TileLanguage)]
		public ExpressionInfo TileLanguage { get; set; }

		private bool _inWizardMode = true;

		/// <summary>
		/// Whether the map is in Wizard Mode or not
		/// </summary>
		public bool InWizardMode
		{
			get { return _inWizardMode; }
			set { _inWizardMode = value; }
		}

		public static class Defaults
		{
			public const double ShadowIntensity = 25;
			public const AntiAliasing AntiAliasing = PageReportModel.AntiAliasing.All;
			public const TextAntiAliasingQuality TextAntiAliasingQuality = PageReportModel.TextAntiAliasingQuality.High;
			public const int MaximumSpatialElementCount = 20000;
			public const int MaximumTotalPointCount = 1000000;
			public const string TileLanguage = "";
		}

		/// <summary>
		/// Returns all expressions define in the report item.
		/// </summary>
		/// <returns>Collection of expression defined in the report item.</returns>
		public override ExpressionInfo[] GetExpressions()
		{
			// Sub-items that are not set are null and are dropped before their expressions are
			// read. Layers are not included here; they are handled separately below.
			var mapSubItems =
				new MapSubItem[] { MapColorScale, MapDistanceScale, MapViewport }
					.Concat(_mapTitles)
					.Concat(_mapLegends)
					.Where(subItem => subItem != null)
					.SelectMany(subItem => subItem.GetExpressions());
			return base.GetExpressions()
					.Concat(new[] { TileLanguage, ShadowIntensity, TextAntiAliasingQuality, AntiAliasing })
					.Concat(PageBreak != null ? new[] { PageBreak.Disabled, PageBreak.ResetPageNumber } : Enumerable.Empty<ExpressionInfo>())
					.Concat(this.MapBorderSkin?.Style?.GetExpressions() ?? new[] { this.MapBorderSkin?.MapBorderSkinType })
					.Concat(ActionInfo?.GetExpressions() ?? Enumerable.Empty<ExpressionInfo>())
					.Concat(mapSubItems)
					.Concat(from mapLayer in _mapLayers
				            let mapVectorLayer = mapLayer as MapVectorLayer
				            where mapVectorLayer == default(MapVectorLayer) || string.IsNullOrEmpty(mapVectorLayer.MapDataRegionName)
				            from expression in mapLayer.GetExpressions()
				            select expression)
					.Where(x => !(x is null))
					.ToArray();
		}

		/// <summary>
		/// The map exposes no child components: each read returns a new empty collection.
		/// </summary>
		ReportComponentCollection IReportComponentContainer.Components
		{
			get
			{
				return new ReportComponentCollection(new IReportComponent[0]);
			}
		}

		/// <summary>
		/// Each read returns a new empty collection, so items added to it are not kept by the map.
		/// </summary>
		ReportItemCollection IRdlContainer.ReportItems
		{
			get
			{
				return new ReportItemCollection();
			}
		}

		/// <summary>
		/// There are no child report items to sort, so this does nothing.
		/// </summary>
		void IRdlContainer.SortReportItems()
		{
		}
	}

	/// <summary>
	/// Base class for map rules that distribute data values into buckets.
	/// </summary>
	public abstract class MapAppearanceRule
	{
		private readonly IList<MapBucket> _mapBuckets = new List<MapBucket>();

		/// <summary>
		/// The bucket count is parsed as integer expression text with the invariant culture, so the
		/// default of 5 becomes the expression "5".
		/// </summary>
		protected MapAppearanceRule()
		{
			DistributionType = ExpressionInfo.FromString(MapRuleDistributionType.Optimal.ToString());
			BucketCount      = ExpressionInfo.Parse(Defaults.BucketCount.ToString(CultureInfo.InvariantCulture),
			                                        ExpressionResultType.Integer);
			DataValue         = ExpressionInfo.EmptyString;
			DataElementOutput = DataElementOutput.Output;
			// Default legend text places each bucket's start and end values formatted with N0, for
			// example "#FROMVALUE{N0} - #TOVALUE{N0}".
			LegendText        = Defaults.LegendText;
		}

		public ExpressionInfo DataValue { get; set; }

		[ExpressionBaseType(typeof(MapRuleDistributionType))]
		[DefaultValue(MapRuleDistributionType.Optimal)]
		public ExpressionInfo DistributionType { get; set; }

		[ExpressionBaseType(typeof(int))]
		[DefaultValue(Defaults.BucketCount)]
		public ExpressionInfo BucketCount { get; set; }

		/// <summary>
		/// Specifies a fixed value to use as the start value for each bucket, if the distribution type is FixedInterval.
		/// </summary>
		public ExpressionInfo StartValue { get; set; }

		/// <summary>
		/// Specifies a fixed value to use as the end value for each bucket, if the distribution type is FixedInterval.
		/// </summary>
		public ExpressionInfo EndValue { get; set; }

		/// <summary>
		/// Specifies a list of user-defined values to use for the buckets.
		/// </summary>
		public IList<MapBucket> MapBuckets => _mapBuckets;

		/// <summary>
		/// Specifies a name for this item.
		/// </summary>
		public string LegendName { get; set; }

		/// <summary>
		/// Specifies the text for the legend item for this rule.
		/// </summary>
		[ExpressionBaseType(typeof(string))]
		[DefaultValue(Defaults.LegendText)]
		public ExpressionInfo LegendText { get; set; }

		public string DataElementName { get; set; }
		public DataElementOutput DataElementOutput { get; set; }

		/// <summary>
		/// Only the value, distribution and bucket bounds are listed. Start and end values may be
		/// null when unset, and legend text and buckets are not included.
		/// </summary>
		public virtual IEnumerable<ExpressionInfo> GetExpressions()
		{
			yield return DataValue;
			yield return DistributionType;
			yield return BucketCount;
			yield return StartValue;
			yield return EndValue;
		}

		public static class Defaults
		{
			public const MapRuleDistributionType DistributionType = MapRuleDistributionType.Optimal;
			public const int BucketCount = 5;
			public const DataElementOutput DataElementOutput = PageReportModel.DataElementOutput.Output;
			public const string LegendText = "#FROMVALUE{N0} - #TOVALUE{N0}";
		}
	}

	/// <summary>
	/// Bind dataset field
	/// </summary>
	public class MapBindingFieldPair
	{
		/// <summary>
		/// Name of dataset field
		/// </summary>
		public ExpressionInfo FieldName { get; set; }

		/// <summary>
		/// Specifies an expression to bind to a field
		/// </summary>
		public ExpressionInfo BindingExpression { get; set; }

		/// <summary>
		/// Yields the field name first and then the binding expression; either may be null when
		/// unset.
		/// </summary>
		internal IEnumerable<ExpressionInfo> GetExpressions()
		{
			yield return FieldName;
			yield return BindingExpression;
		}
	}
}
