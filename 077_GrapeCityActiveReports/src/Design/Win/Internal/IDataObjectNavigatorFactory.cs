/*
 * Builds DataObjectNavigator wrappers around objects, optionally tagged with a category and a
 * type. It also inspects WinForms IDataObject instances for toolbox data or a given category.
 */
#nullable disable
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IDataObjectNavigatorFactory
  {
    DataObjectNavigator CreateDataObjectNavigator(object @object);

    DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, object @object);

    DataObjectNavigator CreateDataObjectNavigator(DataObjectNavigator.Category category, Type type, object @object);

    /// <summary>
    /// Recovers a navigator from an IDataObject, the reverse of the Create overloads.
    /// </summary>
    DataObjectNavigator GetDataObjectNavigator(IDataObject dataObject);

    bool IsToolboxData(IDataObject data);

    bool CheckDataObjectCategory(IDataObject data, DataObjectNavigator.Category category);
  }
}
