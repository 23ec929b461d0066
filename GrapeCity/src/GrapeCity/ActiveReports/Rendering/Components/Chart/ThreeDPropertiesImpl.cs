#region Using directives
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using ThreeDPropertiesDrawingStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ThreeDPropertiesDrawingStyle;
using ThreeDPropertiesProjectionMode = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ThreeDPropertiesProjectionMode;
using ThreeDPropertiesShading = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ThreeDPropertiesShading;
#endregion

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
	/// <summary>Represents the properties that are used to control the 3D appearance of the chart.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ThreeDPropertiesImpl : IThreeDProperties
	{
		/// <summary>
		/// The wrapper holds no copy of the settings; every getter reads the model object at call
		/// time, so later changes to it show through.
		/// </summary>
		private readonly ThreeDProperties _properties;

		/// <summary>Initializes new instance of <see cref="T:GrapeCity.ActiveReports.Rendering.Components.Chart.ThreeDPropertiesImpl" /> class.</summary>
		/// <remarks>Access to the properties holds by <see cref="T:GrapeCity.ActiveReports.PageReportModel.ChartArea" /> object via <see cref="P:GrapeCity.ActiveReports.PageReportModel.ChartArea.ThreeDProperties" /> property.</remarks>
		/// <param name="properties">Object that holds the properties.</param>
		public ThreeDPropertiesImpl(ThreeDProperties properties)
		{
			// Rejecting null here lets every getter dereference the model without a check.
			if (properties == null)
			{
				throw new System.ArgumentNullException("properties");
			}

			this._properties = properties;
		}

		/// <summary>Gets the value indicating whether the 3D appearance is enabled.</summary>
		/// <value>The value indicating whether the chart is displayed in 3D.</value>
		public bool Enabled
		{
			get
			{
				return this._properties.Enabled;
			}
		}

		/// <summary>Gets a value that specifies how the three-dimensional space of the chart is projected onto a two-dimensional surface.</summary>
		/// <value>
		/// One of <see cref="P:GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IThreeDProperties.ProjectionMode" /> enumeration values.
		/// </value>
		public ThreeDPropertiesProjectionMode ProjectionMode
		{
			// The cast maps by underlying numeric value, so the model and interface enumerations
			// must keep matching member values.
			get { return (ThreeDPropertiesProjectionMode)this._properties.ProjectionMode; }
		}

		/// <summary>Gets a value representing the number of degrees that the 3D chart is rotated around the Y-axis. The value range is -90 through 90 degrees.</summary>
		/// <value>
		/// Rotation in degrees.
		/// </value>
		public int? Rotation
		{
			// Null is passed through unchanged and means the rotation is not set; the -90 to 90
			// range is not enforced here.
			get { return this._properties.Rotation; }
		}

		/// <summary>Gets a value representing the number of degrees that the 3D chart is rotated around the X-axis. The value range is -90 through 90 degrees.</summary>
		/// <value>
		/// Rotation in degrees.
		/// </value>
		public int? Inclination
		{
			get { return this._properties.Inclination; }
		}

		/// <summary>Gets a value indicating the perspective of the 3D chart.</summary>
		/// <value>
		/// The perspective value. This value should be between 0 and 100.
		/// </value>
		public int? Perspective
		{
			// The 0 to 100 range is only documented; no clamping happens here.
			get { return this._properties.Perspective; }
		}

		/// <summary>Gets a value that specifies the type of shading that is applied to the chart.</summary>
		/// <value>
		/// One of <see cref="P:GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IThreeDProperties.Shading" /> enumeration values.
		/// </value>
		public ThreeDPropertiesShading Shading
		{
			// Same numeric-value cast as ProjectionMode; a model value with no matching member
			// still casts without error.
			get { return (ThreeDPropertiesShading)this._properties.Shading; }
		}

		/// <summary>Gets a value representing the thickness of walls of a 3D chart.</summary>
		/// <value>
		/// Value which represents the thickness of walls.
		/// </value>
		public int? WallThickness
		{
			get { return this._properties.WallThickness; }
		}

		/// <summary>Gets a value that specifies the drawing style of a 3D chart.</summary>
		/// <value>
		/// One of <see cref="P:GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IThreeDProperties.DrawingStyle" /> enumeration values.
		/// </value>
		public ThreeDPropertiesDrawingStyle DrawingStyle
		{
			// Relies on the model and interface drawing style enumerations sharing numeric values.
			get { return (ThreeDPropertiesDrawingStyle)this._properties.DrawingStyle; }
		}

		/// <summary>Gets a value indicating whether data points in the same series are drawn along the same axis.</summary>
		/// <value>
		/// If value is true, the data points in the same series are drawn on the same axis; false, data point are drawn on the different axes.
		/// </value>
		public bool Clustered
		{
			get
			{
				return this._properties.Clustered;
			}
		}
	}
}
