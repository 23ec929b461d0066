using System;
using System.ComponentModel;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	///		Provides values for image sizing.
	/// </summary>
	internal sealed class ImageSizingConverter : EnumConverter
	{
		/// <summary>
		///		This class creates a new instance of the ImageSizingConverter.
		/// </summary>
		/// <param name="type">
		///		The data type that provides the values to use when converting the data. 
		/// </param>
		public ImageSizingConverter(Type type) : base(type)
		{
		}

		/// <summary>
		///		Returns an array of values for the image sizing.
		/// </summary>
		/// <param name="context">
		///		An <see cref="ITypeDescriptorContext"/> that provides a format context. 
		/// </param>
		/// <returns>
		///		A <see cref="System.ComponentModel.TypeConverter.StandardValuesCollection" /> 
		///		that holds a standard set of valid values based ImageSizing type. 
		///		This method never returns null.
		/// </returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// An empty list is returned when the instance is not an image.
			var values = new List<ImageSizing>();
			if (context == null || context.Instance == null)
				return new StandardValuesCollection(values);

			var image = context.Instance as Image;
			if (image == null)
				return new StandardValuesCollection(values);

			// Enum.GetValues returns a typed array here, so the null check only guards the cast.
			var valuesArray = Enum.GetValues(typeof(ImageSizing)) as ImageSizing[];
			if (valuesArray == null)
				return new StandardValuesCollection(values);

			values.AddRange(valuesArray);

			// Remove AutoSize for FPL.
			if (ReportDesignHelpers.IsFplReport(image))
				values.Remove(ImageSizing.AutoSize);

			return new StandardValuesCollection(values);
		}
	}
}
