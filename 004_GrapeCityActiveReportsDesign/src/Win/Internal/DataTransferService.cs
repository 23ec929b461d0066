namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.IO;

    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;

    /// <summary>
    /// The data object navigator service implementation.
    /// </summary>
    internal sealed class DataTransferService : ClipboardDataService
    {
        // must equal GUID of ReportsCom.ReportItem
        private const string ReportsReportItemGuid = "532E2120-DBDE-4158-A264-3DFB87B24FD6";
        public const string ClipboardFormat = "application/x-activereports-clipboard";

        #region ClipboardDataService Members

        /// <summary>
        /// Creates new empty DataObjectNavigator instance.
        /// </summary>
        /// <returns>Empty DataObjectNavigator instance.</returns>
        public DataObjectNavigator CreateDataObjectNavigator(object forObject)
        {
            return new DataObjectNavigator(forObject);
        }

        /// <summary>
        /// Creates new DataObjectNavigator instance.
        /// </summary>
        /// <param name="category">DataObjectNavigator category.</param>
        /// <param name="forObjectType">DataObjectNavigator target type.</param>
        /// <param name="serializedData">Serialized data to be used.</param>
        /// <returns>DataObjectNavigator instance corresponding to the given data object.</returns>
        /// <seealso cref="DataObjectNavigator"/>
        public DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, Type forObjectType, object serializedData)
        {
            return new DataObjectNavigator(category, forObjectType, serializedData);
        }

        /// <summary>
        /// Creates new DataObjectNavigator instance.
        /// </summary>
        /// <param name="category">DataObjectNavigator category.</param>
        /// <param name="forObject">DataObjectNavigator target object.</param>
        /// <returns>DataObjectNavigator instance corresponding to the given data object.</returns>
        /// <seealso cref="DataObjectNavigator"/>
        public DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, object forObject)
        {
            return new DataObjectNavigator(category, forObject);
        }

        /// <summary>
        /// Creates new DataObjectNavigator instance.
        /// </summary>
        /// <param name="fromDataObject">DataObject instance that contains associated information.</param>
        /// <returns>DataObjectNavigator instance.</returns>
        /// <seealso cref="DataObjectNavigator"/>
        public DataObjectNavigator GetDataObjectNavigator(IDataObject fromDataObject)
        {
            if (fromDataObject == null)
            {
                throw new ArgumentNullException("fromDataObject");
            }

            DataObjectNavigator dataObjectNavigator = null;

            // The formats are checked in a fixed order and the first one present wins; the same
            // order is kept in GetDataObjectNavigatorCategory.
            if (fromDataObject.GetDataPresent(ReportsReportItemGuid))
            {
                // The toolbox item provider is looked up only after the guid is read; without the
                // provider, null is returned.
                Guid reportItemGuid = DesignerUtilities.ReadGuidFromStream(fromDataObject.GetData(ReportsReportItemGuid) as Stream);
                ToolboxItemProvider toolboxItemProvider = GlobalServices.Instance.GetService(typeof(ToolboxItemProvider)) as ToolboxItemProvider;

                if (toolboxItemProvider == null)
                {
                    return null;
                }

                dataObjectNavigator = new DataObjectNavigator(DataObjectNavigator.Category.ReportItem,
                    toolboxItemProvider.GetReportItem(reportItemGuid), null);
            }
            else if (fromDataObject.GetDataPresent(typeof(ToolboxItem)))
            {
                ToolboxItem item = fromDataObject.GetData(typeof(ToolboxItem)) as ToolboxItem;

                if (item == null)
                {
                    return null;
                }

                Type itemType = DesignerUtilities.GetType(item);
                if (itemType == null)
                {
                    return null;
                }

                dataObjectNavigator = new DataObjectNavigator(DataObjectNavigator.Category.ReportItem, itemType, null);
            }
            else if (fromDataObject.GetDataPresent(typeof(DataObjectNavigator)))
            {
                dataObjectNavigator = fromDataObject.GetData(typeof(DataObjectNavigator)) as DataObjectNavigator;
            }

            else if (fromDataObject.GetDataPresent(ClipboardFormat))
            {
                // This is a report item collection serialized into bytes.
                byte[] data = (byte[])fromDataObject.GetData(ClipboardFormat);
                // Returns directly, skipping the shared return at the end.
                return new DataObjectNavigator(DataObjectNavigator.Category.ReportItem, typeof(SerializedReportItemCollection), SerializedReportItemCollection.FromBytes(data));
            }

            else if (fromDataObject.GetDataPresent(typeof(SerializedReportItemCollection)))
            {
                // The lookup runs under the assembly resolve helper because reading this format
                // can need assemblies to be loaded.
                dataObjectNavigator = AssemblyResolveHelper.SafeInvoke(() =>
                {
                    return new DataObjectNavigator(DataObjectNavigator.Category.ReportItem, typeof(SerializedReportItemCollection), fromDataObject.GetData(typeof(SerializedReportItemCollection)));
                });
            }


            else if (fromDataObject.GetDataPresent(typeof(PageReportItem)))
            {
                dataObjectNavigator = new DataObjectNavigator(DataObjectNavigator.Category.ReportsLibraryReportItem, typeof(PageReportItem), fromDataObject.GetData(typeof(PageReportItem)));
            }
            else
            {
                // Fall back to the raw data of the first available format.
                string[] formats = fromDataObject.GetFormats();

                // With no formats there is nothing to wrap, so null is returned.
                if (formats == null || formats.Length == 0)
                {
                    return null;
                }
                // Unknown data is wrapped as a BLOB taken from the first format listed.
                dataObjectNavigator = new DataObjectNavigator(DataObjectNavigator.Category.BLOB, fromDataObject.GetData(formats[0]));
            }
            return dataObjectNavigator;
        }

        /// <summary>
        /// Gets the DataObjectNavigator category of the given data object. Useful
        /// for optimization purposes to avoid heavy processing if it is not necessary.
        /// </summary>
        /// <param name="fromDataObject">Data object to get the category from.</param>
        /// <returns>DataObjectNavigator category.</returns>
        private static DataObjectNavigator.Category GetDataObjectNavigatorCategory(IDataObject fromDataObject)
        {
            // Mirrors GetDataObjectNavigator.
            if (fromDataObject.GetDataPresent(ReportsReportItemGuid))
            {
                return DataObjectNavigator.Category.ReportItem;
            }
            else if (fromDataObject.GetDataPresent(typeof(ToolboxItem)))
            {
                ToolboxItem item = fromDataObject.GetData(typeof(ToolboxItem)) as ToolboxItem;

                if (item == null)
                {
                    return DataObjectNavigator.Category.Empty;
                }

                if (DesignerUtilities.GetType(item) != null)
                {
                    return DataObjectNavigator.Category.ReportItem;
                }
                else
                {
                    return DataObjectNavigator.Category.Empty;
                }
            }
            else if (fromDataObject.GetDataPresent(typeof(DataObjectNavigator)))
            {
                // Casts directly, so data in this format that is not a navigator throws.
                return ((DataObjectNavigator)(fromDataObject.GetData(typeof(DataObjectNavigator)))).ObjectCategory;
            }
            else if (fromDataObject.GetDataPresent(ClipboardFormat))
            {
                return DataObjectNavigator.Category.ReportItem;
            }

            else if (fromDataObject.GetDataPresent(typeof(SerializedReportItemCollection)))
            {
                return DataObjectNavigator.Category.ReportItem;
            }
            else if (fromDataObject.GetDataPresent(typeof(PageReportItem)))
            {
                return DataObjectNavigator.Category.ReportsLibraryReportItem;
            }
            else
            {
                return DataObjectNavigator.Category.BLOB;
            }
        }

        /// <summary>
        /// Determines whether the given data object contains toolbox data or not.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <returns>True if the given data object contains toolbox data, false - otherwise.</returns>
        public bool IsToolboxData(IDataObject dataObject)
        {
            if (dataObject != null)
            {
                // Only toolbox items and report item guids count; serialized collections do not.
                return (dataObject.GetDataPresent(typeof(ToolboxItem)) ||
                        dataObject.GetDataPresent(ReportsReportItemGuid));
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the given IDataObject for the given DataObjectNavigator category.
        /// </summary>
        /// <param name="dataObject">Data object to check.</param>
        /// <param name="category">DataObjectNavigator category to check for.</param>
        /// <returns>True if the given DataObjectNavigator category is contained in the given object, false - otherwise.</returns>
        public bool CheckDataObjectCategory(IDataObject dataObject, DataObjectNavigator.Category category)
        {
            return (category == GetDataObjectNavigatorCategory(dataObject));
        }

        #endregion
    }
}
