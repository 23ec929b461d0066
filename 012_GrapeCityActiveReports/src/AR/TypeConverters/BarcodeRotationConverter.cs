using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	/// <summary>
	/// Type converter for Barcode.Rotation. Enforces ordering of enum members.
	/// Important: Should not be used for marking enums in code!
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class BarcodeRotationConverter : EnumConverter
	{
		/// <summary>
		/// The grid lists rotations in this array's order, whatever the order in which the enum
		/// declares them.
		/// </summary>
		private static readonly Rotation[] OrderedValues =
			{
				Rotation.None,
				Rotation.Rotate90Degrees,
				Rotation.Rotate180Degrees,
				Rotation.Rotate270Degrees
			};

		public BarcodeRotationConverter(Type type) : base(type)
		{
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Only these four values are offered, so an enum member not listed here never shows up
			// in the drop-down.
			return new StandardValuesCollection(OrderedValues);
		}


	}
}
