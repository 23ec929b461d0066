/*
 * Contract tagged with a Guid that adds a data provider extension to a project, given name,
 * display name and type.
 */
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
  /// <exclude />
  [Guid("9BE60A20-D0F6-4119-9A80-8E3562E9AEE9")]
  public interface IRegisterDataProviderService
  {
    void AddExtension(object project, string name, string displayName, string type);
  }
}
