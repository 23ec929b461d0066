using System;
using GrapeCity.ActiveReports.PageReportModel.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///     Describes the three dimensional appearance and shape of the chart elements.
	/// </summary>
	[Serializable]
	public sealed class ThreeDProperties
	{
		private bool _enabled;
		private ThreeDPropertiesProjectionMode _projectionMode;
		private int? _rotation;
		private int? _inclination;
		private int? _perspective;
		private ThreeDPropertiesShading _shading;
		private int? _wallThickness;
		private ThreeDPropertiesDrawingStyle _drawingStyle;
		private bool _clustered;

		/// <summary>
		///     Specifies whether the chart is drawn in 2D or 3D.
		/// </summary>
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		///     Specifies how, or a combination of methods, the chart is projected on the 2D drawing.
		/// </summary>
		public ThreeDPropertiesProjectionMode ProjectionMode
		{
			get
			{
				return _projectionMode;
			}
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(ThreeDPropertiesProjectionMode));
				_projectionMode = value;
			}
		}

		/// <summary>
		///     Defines the rotation, in degrees, of a chart about a vertical axis within a chart in three-dimensions.
		/// </summary>
		public int? Rotation
		{
			get
			{
				return _rotation;
			}
			set
			{
				// Rotation and Inclination share the -90 to 90 degree range; null leaves the value
				// unset.
				ValidationUtils.ValidateInteger(value, -90, 90);
				_rotation = value;
			}
		}

		/// <summary>
		/// Defines the rotation, in degrees, of a chart about a horizontal axis within a chart in three-dimensions.
		/// </summary>
		public int? Inclination
		{
			get
			{
				return _inclination;
			}
			set
			{
				ValidationUtils.ValidateInteger(value, -90, 90);
				_inclination = value;
			}
		}

		/// <summary>
		///     Defines the method to project items within a chart to give them a perspective appearance. The effect is similar to
		///     camera foreshortening.
		/// </summary>
		public int? Perspective
		{
			get
			{
				return _perspective;
			}
			set
			{
				// Perspective gets no explicit bounds, unlike Rotation and Inclination.
				ValidationUtils.ValidateInteger(value);
				_perspective = value;
			}
		}

		/// <summary>
		///     Defines the 3D shading applied to bar and column charts through their available visualization styles.
		/// </summary>
		public ThreeDPropertiesShading Shading
		{
			get
			{
				return _shading;
			}
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(ThreeDPropertiesShading));
				_shading = value;
			}
		}

		/// <summary>
		///     Defines the thickness in percentage of category interval, of the back wall displayed on charts that have an X and Y
		///     axis.
		/// </summary>
		public int? WallThickness
		{
			get
			{
				return _wallThickness;
			}
			set
			{
				// WallThickness is a percentage of the category interval but has no explicit upper
				// bound here.
				ValidationUtils.ValidateInteger(value);
				_wallThickness = value;
			}
		}

		/// <summary>
		///     Defines the shape of the chart-type items, such as bars and columns, within a chart.
		/// </summary>
		public ThreeDPropertiesDrawingStyle DrawingStyle
		{
			get
			{
				return _drawingStyle;
			}
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(ThreeDPropertiesDrawingStyle));
				_drawingStyle = value;
			}
		}

		/// <summary>
		/// Specifies whether series bars are clustered for column and bar charts.
		/// </summary>
		public bool Clustered
		{
			get { return _clustered; }
			set { _clustered = value; }
		}
	}
}
