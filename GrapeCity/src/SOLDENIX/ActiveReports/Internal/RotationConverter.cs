/*
 * Gives the rotation dropdown a fixed order of standard values: none, then 90, 180 and 270
 * degrees, in place of the base enum converter's list.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class RotationConverter : EnumConverter
    {
        public RotationConverter(System.Type type) : base(type)
        {
        }

        private static readonly Rotation[] OrderedValues =
        {
            Rotation.None,
            Rotation.Rotate90Degrees,
            Rotation.Rotate180Degrees,
            Rotation.Rotate270Degrees,
        };

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(OrderedValues);
        }
    }
}
