/*
 * Wraps a chart data point's Marker for the designer and exposes its Type and Size. Public setters
 * pass values to the base SetValue by name, while the private Impl properties registered in the
 * constructor read and write the wrapped Marker directly.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class DesignMarker : CompositeProperty
	{
		public DesignMarker(DesignDataPoint parent, Marker marker)
			: base(marker, "Marker", parent)
		{
			// Links TypeImpl to the name Type, the same name the Type setter passes to SetValue.
			AddReflectedShadowProperty("TypeImpl", "Type");
			AddReflectedShadowProperty("SizeImpl", "Size");
		}

		/// <summary>
		/// Returns the underlying Marker without the designer wrapper.
		/// </summary>
		public static explicit operator Marker(DesignMarker designMarker)
		{
			return designMarker.WrappedInstance;
		}

		private new Marker WrappedInstance
		{
			get
			{
				return (Marker)base.WrappedInstance;
			}
		}

		private MarkerType TypeImpl
		{
			get
			{
				return WrappedInstance.Type;
			}
			set
			{
				WrappedInstance.Type = value;
			}
		}

		public MarkerType Type
		{
			get
			{
				return TypeImpl;
			}
			set
			{
				SetValue("Type", value, true);
			}
		}

		private Length SizeImpl
		{
			get
			{
				return WrappedInstance.Size;
			}
			set
			{
				WrappedInstance.Size = value;
			}
		}

		public Length Size
		{
			get
			{
				return SizeImpl;
			}
			set
			{
				SetValue("Size", value, true);
			}
		}
	}
}
