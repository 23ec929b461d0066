using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
	#region Class MapPointTemplate
	/// <summary>
	/// Represents the appearance related setting of the map element.
	/// </summary>
	public class MapPointTemplate : MapSpatialElementTemplate
	{
		/// <summary>
		/// Label placement setting for the map point details.
		/// </summary>
		public enum MapPointLabelPlacement
		{
			/// <summary>
			/// Display at bottom.
			/// </summary>
			Bottom,
			/// <summary>
			/// Display at top.
			/// </summary>
			Top,
			/// <summary>
			/// Display at left.
			/// </summary>
			Left,
			/// <summary>
			/// Display at right.
			/// </summary>
			Right,
			/// <summary>
			/// Display at center.
			/// </summary>
			Center
		}

		/// <summary>
		/// Represents the default values of the <see cref="MapPointTemplate"/> class.
		/// </summary>
		public static class Defaults
		{
			/// <summary>
			/// The default size for map points.
			/// </summary>
			public const string Size = "5.25pt";

			/// <summary>
			/// The default label placement.
			/// </summary>
			public const MapPointLabelPlacement LabelPlacement = MapPointLabelPlacement.Bottom;

			/// <summary>
			/// The default background color for map points.
			/// </summary>
			public static readonly string BackgroundColor = "#e0ffffff";
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPointTemplate"/> class.
        /// </summary>
        public MapPointTemplate(){
			// The default attribute below repeats this "5.25pt" text, so change both together.
			// Size is typed as a Length expression, so the text keeps its unit.
			Size = Defaults.Size;
			// Label placement is stored as the enum member's name, "Bottom", to match
			// Defaults.LabelPlacement. It is evaluated later against MapPointLabelPlacement, so it
			// must stay a valid member name.
			LabelPlacement = MapPointLabelPlacement.Bottom.ToString();
			// The background colour goes on the inherited Style, not on a property of this class.
			// It is an eight-digit hex string taken as given.
			this.Style.BackgroundColor = Defaults.BackgroundColor;
		}

		/// <summary>
		/// Gets or sets the size setting of map point.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		[DefaultValue(Defaults.Size)]
		public ExpressionInfo Size { get; set; }

		/// <summary>
		/// Gets or sets the label placement setting for map point.
		/// </summary>
		[ExpressionBaseType(typeof(MapPointLabelPlacement))]
		[DefaultValue(MapPointLabelPlacement.Bottom)]
		public ExpressionInfo LabelPlacement { get; set; }

		/// <summary>
		/// Create a clone of this template.
		/// </summary>
		public override object Clone()
		{
			// The clone is built through the constructor, so any member not copied here, Style
			// included, keeps the constructor's default instead of this template's value.
			return new MapPointTemplate
			{
                Size = this.Size,
                LabelPlacement = this.LabelPlacement
			};
		}

		/// <summary>
		/// Returns expressions of this template.
		/// </summary>
		internal override IEnumerable<ExpressionInfo> GetExpressions()
		{
		    // Base expressions come first, then Size and LabelPlacement. Callers see them in that
		    // order.
		    return base.GetExpressions().Concat(new[]
		    {
				Size, LabelPlacement
			});
		}
    }
	#endregion
}
