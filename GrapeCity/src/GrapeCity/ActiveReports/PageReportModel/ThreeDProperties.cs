using System;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// The ThreeDProperties report item defines the appearance of a chart's
    /// third axis.
    /// </summary>
    [Serializable]
    sealed public class ThreeDProperties
    {
        /// <summary>
        /// Specifies whether a chart uses a three-dimensional view.
        /// </summary>
        private bool _enabled;

        /// <summary>
        /// Specifies whether perspective or isometric is used if ThreeDProperties.Enabled is True.
        /// </summary>
        private ThreeDPropertiesProjectionMode _projectionMode;

        /// <summary>
        /// Defines the appearance of the chart scene's rotation around the xaxis.
        /// </summary>
        private int? _rotation;

        /// <summary>
        /// Defines the appearance of the chart scene's rotation around the vertical axis.
        /// </summary>
        private int? _inclination;

        /// <summary>
        /// Defines the appearance of the chart scene's perspective.
        /// </summary>
        private int? _perspective;

        /// <summary>
        /// Defines the appearance of the chart shading.
        /// </summary>
        private ThreeDPropertiesShading _shading;

        /// <summary>
        /// Defines the appearance of the chart wall thickness relative to the 
        /// length of the X-and Y- axis.
        /// </summary>
        private int? _wallThickness;

        /// <summary>
        /// Defines the appearance of chart's three-dimensional style. 
        /// </summary>
        private ThreeDPropertiesDrawingStyle _drawingStyle;

		/// <summary>
		/// Defines the appearance of chart's clustered categories. 
		/// </summary>
		private bool _clustered;

        /// <summary>
        /// .ctor
        /// </summary>
        public ThreeDProperties()
        {

        }

        /// <summary>
        /// Gets or sets a value indicating whether a chart uses a 
        /// three-dimensional view.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether perspective or isometric
        /// is used if ThreeDProperties.Enabled is True.
        /// </summary>
        public ThreeDPropertiesProjectionMode ProjectionMode
        {
            get { return _projectionMode; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(ThreeDPropertiesProjectionMode));
                _projectionMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the rotation of the chart scene around the x-axis.
        /// </summary>
        public int? Rotation
        {
            get { return _rotation; }
            set
            {
                // Scene rotation is limited to -90 to 90 degrees, the same range as Inclination.
                ReportValidator.ValidateInteger(value, -90, 90);
                _rotation = value;
            }
        }

        /// <summary>
        /// Gets or sets the rotation of the chart scene around the vertical axis.
        /// </summary>
        public int? Inclination
        {
            get { return _inclination; }
            set
            {
                ReportValidator.ValidateInteger(value, -90, 90);
                _inclination = value;
            }
        }

        /// <summary>
        /// Get or set the perspective. Together with the ThreeDpproperties.Rotation
        /// and ThreeDpproperties.Inclination properties define the camera view to the
        /// 3D chart.
        /// </summary>
        public int? Perspective
        {
            get { return _perspective; }
            set
            {
                // No range is passed, so any integer or null is accepted here.
                ReportValidator.ValidateInteger(value);
                _perspective = value;
            }
        }

        /// <summary>
        /// Gets or sets the chart shading setting.
        /// </summary>
        public ThreeDPropertiesShading Shading
        {
            get { return _shading; }

            set
            {
                ReportValidator.ValidateEnum(value, typeof(ThreeDPropertiesShading));
                _shading = value;
            }
        }

        /// <summary>
        /// Gets or sets the chart wall thikness relative to the length of the X- and Y-axis.
        /// </summary>
        public int? WallThickness
        {
            get { return _wallThickness; }
            set
            {
                // No range is passed, so the thickness is not bounded by this call.
                ReportValidator.ValidateInteger(value);
                _wallThickness = value;
            }
        }

        /// <summary>
        /// Gets or sets the chart's three-dimensional style.
        /// </summary>
        public ThreeDPropertiesDrawingStyle DrawingStyle
        {
            get { return _drawingStyle; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(ThreeDPropertiesDrawingStyle));
                _drawingStyle = value;
            }
        }
		/// <summary>
		/// Gets or sets the chart's clustered categories.
		/// </summary>
		public bool Clustered
		{
			get { return _clustered; }
			set { _clustered = value; }
		}
    }
}
