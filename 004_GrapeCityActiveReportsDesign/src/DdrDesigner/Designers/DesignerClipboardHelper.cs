/*
 * Checks whether the system clipboard holds a report-item payload that can be pasted. It asks the
 * given clipboard service to classify the clipboard's data object and to return its navigator,
 * then casts the navigator's serialized data. The out parameter receives that collection whenever
 * the cast succeeds, even when the method returns false.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
    using GrapeCity.ActiveReports.Design.Win.Internal;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class DesignerClipboardHelper
    {
        internal static bool CanPasteClipboard(ClipboardDataService dataObjectService, out SerializedReportItemCollection serializedCollection)
        {
            // Assigned first so the out parameter is set on every return path, including when the
            // service is null.
            serializedCollection = null;

            // Get Tool Clipboard management service
            if (dataObjectService != null)
            {
                // Call the paste feature to create a data object from the serialized text.
                IDataObject dataObj = Clipboard.GetDataObject();
                if (dataObj != null && dataObjectService.CheckDataObjectCategory(dataObj, DataObjectNavigator.Category.ReportItem))
                {
                    DataObjectNavigator objNav = dataObjectService.GetDataObjectNavigator(dataObj);

                    if (objNav != null && objNav.ObjectType == typeof(SerializedReportItemCollection))
                    {
                        if ((serializedCollection = objNav.SerializedData as SerializedReportItemCollection) != null)
                        {
                            // A collection with two or more items still comes back through the out
                            // parameter but yields false; only a single-item payload counts as
                            // pasteable.
                            return serializedCollection.Count == 1;
                        }
                    }
                }
            }

            return false;
        }
    }
}
