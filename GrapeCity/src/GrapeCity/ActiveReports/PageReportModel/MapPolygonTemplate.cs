using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.PageReportModel
{
	#region Class MapPolygonTemplate
	/// <summary>
	/// Represents the appearance settings of a polygon layer.
	/// </summary>
	public sealed class MapPolygonTemplate : MapSpatialElementTemplate
	{
		#region Enumerations
		/// <summary>
		/// Label placement setting for the map polygon details.
		/// </summary>
		public enum PolygonLabelPlacement
		{
			/// <summary>
			/// Display at middle center.
			/// </summary>
			MiddleCenter,
			/// <summary>
			/// Display at middle left.
			/// </summary>
			MiddleLeft,
			/// <summary>
			/// Display at middle right.
			/// </summary>
			MiddleRight,
			/// <summary>
			/// Display at top center.
			/// </summary>
			TopCenter,
			/// <summary>
			/// Display at top left.
			/// </summary>
			TopLeft,
			/// <summary>
			/// Display at top right.
			/// </summary>
			TopRight,
			/// <summary>
			/// Display at bottom center.
			/// </summary>
			BottomCenter,
			/// <summary>
			/// Display at bottom left.
			/// </summary>
			BottomLeft,
			/// <summary>
			/// Display at bottom right.
			/// </summary>
			BottomRight
		}

		/// <summary>
		/// Determines whether the label for the polygon should be displayed or not. No label will be displayed if the <see cref="PolygonShowLabel.False"/>.
		/// </summary>
		public enum PolygonShowLabel
		{
			/// <summary>
			/// Displays the label if the polygon does not have a center point or a map point which is different from the style of the polygon.
			/// </summary>
			Auto,
			/// <summary>
			/// Displays the label.
			/// </summary>
			True,
			/// <summary>
			/// No label will be displayed.
			/// </summary>
			False
		}
		#endregion

		#region Defaults

		/// <summary>
		/// Represents the default values of the <see cref="MapPolygonTemplate"/> class.
		/// </summary>
		public new static class Defaults
		{
			/// <summary>
			/// The default label placement.
			/// </summary>
			public const PolygonLabelPlacement LabelPlacement = PolygonLabelPlacement.MiddleCenter;

			/// <summary>
			/// The default value of scale factor.
			/// </summary>
			public const double ScaleFactor = 1d;

			/// <summary>
			/// The default value of the center point offset X.
			/// </summary>
			public const double CenterPointOffsetX = 0d;

			/// <summary>
			/// The default value of the center point offset Y.
			/// </summary>
			public const double CenterPointOffsetY = 0d;

			/// <summary>
			/// The default value of the label visibility.
			/// </summary>
			public const PolygonShowLabel ShowLabel = PolygonShowLabel.Auto;
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="MapPolygonTemplate"/> class.
		/// </summary>
		public MapPolygonTemplate()
		{
			// ShowLabel is stored as the enum name "Auto", matching Defaults.ShowLabel, and
			// evaluated against PolygonShowLabel.
			ShowLabel = PolygonShowLabel.Auto.ToString();
			// The invariant culture keeps the number text culture-neutral. In a culture that
			// writes decimals with a comma, 1.5 would otherwise become "1,5" and fail to parse as
			// a Float. The default 1 gives "1".
			ScaleFactor = ExpressionInfo.Parse(Defaults.ScaleFactor.ToString(CultureInfo.InvariantCulture),
			    ExpressionResultType.Float);
			// "MiddleCenter" must stay a valid PolygonLabelPlacement member name and match the
			// attribute default.
			LabelPlacement = PolygonLabelPlacement.MiddleCenter.ToString();
            // The offset defaults 0 give "0" and are parsed as Float, like ScaleFactor, so all
            // three numeric settings share one result type.
            CenterPointOffsetX = ExpressionInfo.Parse(Defaults.CenterPointOffsetX.ToString(CultureInfo.InvariantCulture),
                ExpressionResultType.Float);
            // Same rule as the X offset: the invariant text "0" parsed as a Float.
            CenterPointOffsetY = ExpressionInfo.Parse(Defaults.CenterPointOffsetY.ToString(CultureInfo.InvariantCulture),
                ExpressionResultType.Float);
        }

		/// <summary>
		/// Gets or sets the scale factor of the map polygon or map center point.
		/// </summary>
		[ExpressionBaseType(typeof(double))]
		[DefaultValue(Defaults.ScaleFactor)]
		public ExpressionInfo ScaleFactor { get; set; }

		/// <summary>
		/// Gets or sets the center points offset setting X of the map polygon.
		/// </summary>
		[ExpressionBaseType(typeof(double))]
		[DefaultValue(Defaults.CenterPointOffsetX)]
        public ExpressionInfo CenterPointOffsetX { get; set; }

		/// <summary>
		/// Gets or sets the center points offset setting Y of the map polygon.
		/// </summary>
		[ExpressionBaseType(typeof(double))]
		[DefaultValue(Defaults.CenterPointOffsetY)]
        public ExpressionInfo CenterPointOffsetY { get; set; }

		/// <summary>
		/// Gets or sets a setting whether the label for the map polygon should be displayed or not.
		/// </summary>
		[ExpressionBaseType(typeof(PolygonShowLabel))]
		[DefaultValue(Defaults.ShowLabel)]
		public ExpressionInfo ShowLabel { get; set; }

		/// <summary>
		/// Gets or sets the label placement setting of the map center point or map text.
		/// </summary>
		[ExpressionBaseType(typeof(PolygonLabelPlacement))]
		[DefaultValue(PolygonLabelPlacement.MiddleCenter)]
		public ExpressionInfo LabelPlacement { get; set; }

		/// <summary>
		/// Create a clone of this template.
		/// </summary>
		public override object Clone()
		{
			// The clone goes through the constructor, so the inherited Style and any member not
			// listed keep the constructor defaults rather than this template's values.
			return new MapPolygonTemplate
			{
                ScaleFactor = this.ScaleFactor,
				CenterPointOffsetX = this.CenterPointOffsetX,
				CenterPointOffsetY = this.CenterPointOffsetY,
				ShowLabel = this.ShowLabel,
				LabelPlacement = this.LabelPlacement
			};
		}

		/// <summary>
		/// Base expressions come first, then ScaleFactor, the X and Y offsets, ShowLabel and
		/// LabelPlacement, in that fixed order.
		/// </summary>
		internal override IEnumerable<ExpressionInfo> GetExpressions()
		{
		    return base.GetExpressions().Concat(new[]
		    {
				ScaleFactor, CenterPointOffsetX, CenterPointOffsetY, ShowLabel, LabelPlacement
			});
		}
    }
	#endregion
}
