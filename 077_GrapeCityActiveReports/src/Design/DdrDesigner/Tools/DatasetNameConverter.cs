using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Defines a type converter to convert from and to the System.String type.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DataSetNameConverter : StringConverter
	{
		/// <summary>
		/// Returns a value indicating whether the given context supports a
		/// standard set of values that can be picked from a list, using the
		/// specified context.
		/// </summary>
		/// <param name="context">Context information about a component such as its container,
		/// property grid, and so forth.</param>
		/// <returns>This method always returns true.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

        /// <summary>
        /// Retrieves a collection of standard values from a data source using the specified context. 
        /// </summary>
        /// <param name="context">Context information about a component such as its container,
        /// property grid, and so forth.</param>
        /// <returns>A <see cref="TypeConverter.StandardValuesCollection"/>
        /// </returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            StringCollection values = new StringCollection();

            // A null context gives an empty list rather than null.
            if (context == null)
            {
                return new TypeConverter.StandardValuesCollection(values);
			}

			// host is null if the context has no IDesignerHost, and it is passed on as is.
			var host = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;

			// Names follow the report's DataSets order, and duplicates are kept.
			foreach (DataSet dataSet in DesignerHelpers.GetReportFromServiceProvider(host).DataSets)
			{
				values.Add(dataSet.Name);
			}
			return new TypeConverter.StandardValuesCollection(values);
		}
	}
}
