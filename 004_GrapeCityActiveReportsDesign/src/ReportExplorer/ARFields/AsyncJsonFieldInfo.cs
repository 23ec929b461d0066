/*
 * Builds a background task that lists the columns of a JSON data source as FieldInfo items. It
 * opens a JsonDataSource, moves to the first record through the resource locator, and reads the
 * column names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;

namespace GrapeCity.ActiveReports.Design.ReportExplorer.ARFields
{
  internal static class AsyncJsonFieldInfo
  {
    public static AsyncFieldsTask Create(
      DataSource dataSource,
      ResourceLocator resourceLocator,
      Control owner)
    {
      return new AsyncFieldsTask(owner, GetFieldsFn(dataSource, resourceLocator));
    }

    private static Func<List<FieldInfo>> GetFieldsFn(
      DataSource dataSource,
      ResourceLocator resourceLocator)
    {
      // The connection string and path are read when the task is created. Later edits to
      // dataSource do not change what the task loads.
      string connectionString = dataSource.JsonConnectionString;
      string jsonPath = dataSource.JsonPath;
      return () =>
      {
        using (JsonDataSource jsonDataSource = new JsonDataSource()
        {
          ConnectionString = connectionString,
          JsonPath = jsonPath
        })
        {
          jsonDataSource.MoveFirst(resourceLocator);
          return jsonDataSource.GetColumns().Select(column => new FieldInfo()
          {
            Name = column,
            DataField = column
          }).ToList();
        }
      };
    }
  }
}
