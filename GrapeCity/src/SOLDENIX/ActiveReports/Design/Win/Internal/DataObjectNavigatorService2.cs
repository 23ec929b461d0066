/*
 * Creates and recognizes DataObjectNavigator instances. Three creation overloads narrow by
 * category and then by item type, and each takes an originator object. The remaining members
 * inspect a Windows Forms IDataObject.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface DataObjectNavigatorService2
    {
        DataObjectNavigator CreateDataObjectNavigator(object originator);
        DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, object originator);
        DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, System.Type itemType, object originator);
        /// <summary>
        /// IDataObject here is System.Windows.Forms.IDataObject, the format-keyed container Windows
        /// Forms uses for clipboard and drag-and-drop data.
        /// </summary>
        DataObjectNavigator GetDataObjectNavigator(IDataObject data);
        bool IsToolboxData(IDataObject data);
        bool CheckDataObjectCategory(IDataObject data, DataObjectNavigator.Category category);
    }
    
}
