// The designer's clipboard service is named ClipboardDataService by the designers, the loader and the
// report explorer that register and ask for it: the same interface.
global using ClipboardDataService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.IDataObjectService;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
    /// <summary>
    /// Creates and reads data object navigators for drag and drop and the clipboard.
    /// </summary>
    internal interface IDataObjectService
    {
        DataObjectNavigator CreateDataObjectNavigator(object forObject);
        DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, object forObject);
        /// <summary>
        /// Builds a navigator from serialized data and a type, without a live instance.
        /// </summary>
        DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, Type forObjectType, object serializedData);

        DataObjectNavigator GetDataObjectNavigator(IDataObject fromDataObject);

        /// <summary>
        /// Tells whether the data object came from the toolbox.
        /// </summary>
        bool IsToolboxData(IDataObject dataObject);

        bool CheckDataObjectCategory(IDataObject dataObject, DataObjectNavigator.Category category);
    }
}
