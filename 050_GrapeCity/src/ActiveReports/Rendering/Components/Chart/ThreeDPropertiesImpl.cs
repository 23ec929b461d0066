/*
 * Exposes a report definition's 3D chart settings through the read-only IThreeDProperties
 * interface. Each getter reads the wrapped ThreeDProperties on every access, so a later change to
 * that object shows through. Enum-valued settings are converted by casting, which maps them by
 * their underlying number rather than by name.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
	/// <summary>
	/// Sealed implementation of <see cref="IThreeDProperties"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ThreeDPropertiesImpl : IThreeDProperties
	{
		/// <summary>
		/// Rejecting null here lets every getter dereference the wrapped object without its own
		/// check.
		/// </summary>
		public ThreeDPropertiesImpl(ThreeDProperties properties)
		{
            if (properties == null)
                throw new ArgumentNullException("properties");
            this._properties = properties;
		}

		public bool Enabled
		{
			get
			{
				return this._properties.Enabled;
			}
		}

		public ThreeDPropertiesProjectionMode ProjectionMode
		{
			get
			{
				// A cast between enum types keeps the numeric value. A source value that has no
				// matching member comes through as an unnamed value of the target enum.
				return (ThreeDPropertiesProjectionMode)this._properties.ProjectionMode;
			}
		}

		public int? Rotation
		{
			get
			{
				// A null value passes through unchanged, so any default is left to the caller.
				return this._properties.Rotation;
			}
		}

		public int? Inclination
		{
			get
			{
				return this._properties.Inclination;
			}
		}

		public int? Perspective
		{
			get
			{
				return this._properties.Perspective;
			}
		}

		public ThreeDPropertiesShading Shading
		{
			get
			{
				return (ThreeDPropertiesShading)this._properties.Shading;
			}
		}

		public int? WallThickness
		{
			get
			{
				return this._properties.WallThickness;
			}
		}

		public ThreeDPropertiesDrawingStyle DrawingStyle
		{
			get
			{
				return (ThreeDPropertiesDrawingStyle)this._properties.DrawingStyle;
			}
		}

		public bool Clustered
		{
			get
			{
				return this._properties.Clustered;
			}
		}

		private readonly ThreeDProperties _properties;
	}
}
