/*
 * Offers the right angles 0, 90, 180 and 270 as drop-down choices for a single-precision property
 * in a property grid.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class AngleConverter : SingleConverter
	{
		private TypeConverter.StandardValuesCollection _standardValues;
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The collection is built on the first request and kept in the field, so later calls
			// return the same instance.
			if (_standardValues == null)
			{
				float[] rotations = new[] { 0f, 90f, 180f, 270f };
				_standardValues = new TypeConverter.StandardValuesCollection(rotations);
			}
			return _standardValues;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
