/*
 * Gives angle properties a fixed drop-down of 0, 90, 180 and 270 on top of the float conversion
 * inherited from SingleConverter.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools {
    /// <summary>
    /// Converter for angle
    /// </summary>
    internal sealed class AngleConverter : SingleConverter
    {
        private TypeConverter.StandardValuesCollection _standardValues;

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The collection is built on the first request and reused by later calls on the same
            // converter instance.
            if (_standardValues == null)
            {
                float[] values = new float[] {0, 90, 180, 270};
                _standardValues = new StandardValuesCollection(values);
            }
            return _standardValues;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
    }
}
