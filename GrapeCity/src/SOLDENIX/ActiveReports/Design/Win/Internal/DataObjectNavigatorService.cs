using System;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Service used to generate instances of the <see cref="DataObjectNavigator"/> class.
	/// </summary>
	internal sealed class DataObjectNavigatorService : DataObjectNavigatorService2, IDataObjectNavigatorFactory
    {
        /// <summary>
        /// Clipboard format name whose data is a stream holding the GUID of a report library item;
        /// the same name is checked in GetDataObjectNavigator, GetDataObjectNavigatorCategory and
        /// IsToolboxData.
        /// </summary>
        private const string ReportsReportItemGuid = "532E2120-DBDE-4158-A264-3DFB87B24FD6";

        /// <summary>
        /// Creates a new instance of the <see cref="DataObjectNavigator"/> class for the specified object.
        /// </summary>
        /// <param name="forObject">Source object.</param>
        /// <returns><see cref="DataObjectNavigator"/> object.</returns>
        public DataObjectNavigator CreateDataObjectNavigator(object forObject)
		{
			return new DataObjectNavigator(forObject);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="DataObjectNavigator"/> class, initializing it with the specified values.
		/// </summary>
		/// <param name="objectCategory"></param>
		/// <param name="objectType"></param>
		/// <param name="serializedData"></param>
		/// <returns><see cref="DataObjectNavigator"/> object.</returns>
        public DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category objectCategory, Type objectType, 
            object serializedData)
		{
			return new DataObjectNavigator(objectCategory, objectType, serializedData);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="DataObjectNavigator"/> class, initializing it with the specified values.
		/// </summary>
		/// <param name="objectCategory"></param>
		/// <param name="value"></param>
		/// <returns><see cref="DataObjectNavigator"/> object.</returns>
        public DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category objectCategory, object value)
		{
			return new DataObjectNavigator(objectCategory, value);
		}

		/// <summary>
		/// Creates a new instance of <see cref="DataObjectNavigator"/> class using data in the specified data object.
		/// </summary>
		/// <param name="fromDataObject">Source <see cref="IDataObject"/> object.</param>
		/// <returns><see cref="DataObjectNavigator"/> object.</returns>
		public DataObjectNavigator GetDataObjectNavigator(IDataObject fromDataObject)
        {
            // The formats are checked in a fixed order: report item GUID, toolbox item, existing
            // navigator, serialized item collection, library entry, then the first available
            // format as binary data. GetDataObjectNavigatorCategory must keep the same order so
            // both report the same category.
            if (fromDataObject == null)
                throw new ArgumentNullException(nameof(fromDataObject));

            DataObjectNavigator dataNav;

            //check for the internal reportitem guid
            if (fromDataObject.GetDataPresent(ReportsReportItemGuid))
            {
                //the binary data is a stream holding the guid of the report item
                var stream = fromDataObject.GetData(ReportsReportItemGuid) as Stream;
                // If the GetData result is not a Stream, stream is null here and is passed on as
                // it is.
                var guid = ReportDesignHelpers.ReadGuidFromStream(stream);
                var reportsService = GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) as ReportItemToolboxProvider2;
                // Without the toolbox provider service the drop cannot be resolved, so null is
                // returned instead of a navigator without a type.
                if (reportsService == null)
                    return null;
                // Whatever GetReportItem returns becomes the object type; the constructor throws
                // ArgumentNullException if that is null.
                dataNav = new DataObjectNavigator(DataObjectNavigator.Category.ReportItem, 
                    reportsService.GetReportItem(guid), null);
            }
            else
            {
                //check for a toolbox item
                if (fromDataObject.GetDataPresent(typeof(ToolboxItem)))
                {
                    var toolboxItem = fromDataObject.GetData(typeof(ToolboxItem)) as ToolboxItem;
                    if (toolboxItem == null)
                        return null;
					var objectType = ReportDesignHelpers.GetType(toolboxItem);
                    if (objectType == null)
                        return null;
					// Only the item's type is recorded, with no data, so this navigator reports
					// CanDeserialize as false.
					dataNav = new DataObjectNavigator(DataObjectNavigator.Category.ReportItem, objectType, null);
				}
				else
                {
                    //check for an existing data object navigator
                    if (fromDataObject.GetDataPresent(typeof(DataObjectNavigator)))
                        dataNav = fromDataObject.GetData(typeof(DataObjectNavigator)) as DataObjectNavigator;
                    else
                    {
                        // The serialized data is kept as returned by GetData; GetObject
                        // deserializes it only if it is a Stream.
                        if (fromDataObject.GetDataPresent(typeof(SerializedReportItemCollection)))
                            dataNav = new DataObjectNavigator(DataObjectNavigator.Category.ReportItem,
                                typeof(SerializedReportItemCollection), fromDataObject.GetData(typeof(SerializedReportItemCollection)));
                        else if (fromDataObject.GetDataPresent(typeof(ReportItemEntry)))
                            dataNav = new DataObjectNavigator(DataObjectNavigator.Category.ReportsLibraryReportItem,
                                typeof(ReportItemEntry),
                                fromDataObject.GetData(typeof(ReportItemEntry)));
                        else
                        {
                            var formats = fromDataObject.GetFormats();
                            // A data object with no formats yields null instead of an empty binary
                            // navigator.
                            if (formats == null || formats.Length == 0)
                                return null;
                            // Only the first format is used, so which format the data source lists
                            // first decides the binary content.
                            dataNav = new DataObjectNavigator(DataObjectNavigator.Category.BLOB,
                                fromDataObject.GetData(formats[0]));
                        }
                    }
                }
            }

            return dataNav;
        }

		/// <summary>
		/// Returns category of <see cref="DataObjectNavigator"/> that can be created from the specified data object.
		/// </summary>
		/// <param name="fromDataObject">Data object</param>
		/// <returns>Value of <see cref="DataObjectNavigator.Category"/> enum.</returns>
        private static DataObjectNavigator.Category GetDataObjectNavigatorCategory(IDataObject fromDataObject)
        {
            // The category is worked out without building a navigator, so it can be checked during
            // a drag before anything is created.
            if (fromDataObject.GetDataPresent(ReportsReportItemGuid))
                return DataObjectNavigator.Category.ReportItem;
            if (fromDataObject.GetDataPresent(typeof(ToolboxItem)))
            {
                // Empty here matches the cases where GetDataObjectNavigator returns null for a
                // toolbox item.
                if (!(fromDataObject.GetData(typeof(ToolboxItem)) is ToolboxItem toolboxItem))
                    return DataObjectNavigator.Category.Empty;
                var objectType = ReportDesignHelpers.GetType(toolboxItem);
                return objectType == null ? DataObjectNavigator.Category.Empty : DataObjectNavigator.Category.ReportItem;
            }
            if (fromDataObject.GetDataPresent(typeof(DataObjectNavigator)))
                return ((DataObjectNavigator)fromDataObject.GetData(typeof(DataObjectNavigator))).ObjectCategory;
            return fromDataObject.GetDataPresent(typeof(SerializedReportItemCollection)) ? 
                DataObjectNavigator.Category.ReportItem :
                fromDataObject.GetDataPresent(typeof(ReportItemEntry)) ?
                    DataObjectNavigator.Category.ReportsLibraryReportItem :
                    DataObjectNavigator.Category.BLOB;
        }

        /// <summary>
        /// Gets a value that indicates whether the given <see cref="IDataObject"/> contains the toolbox data.
        /// </summary>
        /// <param name="dataObject">Data object.</param>
        /// <returns><b>true</b> if the given <b>IDataObject</b>is not null and contains toolbox data; otherwise, <b>false</b>.</returns>
        public bool IsToolboxData(IDataObject dataObject)
        {
            // Null is reported as false instead of throwing; a library item GUID counts as toolbox
            // data as well.
            return dataObject != null &&
                   (dataObject.GetDataPresent(typeof(ToolboxItem)) ||
                    dataObject.GetDataPresent(ReportsReportItemGuid));
        }

        /// <summary>
        /// Returns a value indicating whether the category of <see cref="DataObjectNavigator"/> that can be created
        /// from the specified data object is equal to the specified one.
        /// </summary>
        /// <param name="dataObject">Data object.</param>
        /// <param name="category"></param>
        /// <returns><b>true</b> if equals; otherwise, <b>false</b>.</returns>
        public bool CheckDataObjectCategory(IDataObject dataObject, DataObjectNavigator.Category category)
        {
            // A null dataObject (Mono's Clipboard.GetDataObject with an empty clipboard) is of no
            // category.
            return dataObject != null && category == GetDataObjectNavigatorCategory(dataObject);
        }
	}
}
