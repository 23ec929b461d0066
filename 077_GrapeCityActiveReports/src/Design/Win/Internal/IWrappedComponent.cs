/*
 * Contract shared by property and collection wrappers: exposes the wrapped object, its property
 * name and owner, named value access, and nested update batching.
 */
#pragma warning disable 1591, 0419, 1587
using System.Windows.Forms;
#pragma warning restore 1591, 0419, 1587

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IWrappedComponent
  {
    object WrappedInstance { get;}
    string Name { get; }
    object Owner { get; }
    object GetValue(string propertyName);
    void SetValue(string propertyName, object value);
    void BeginUpdate();
    void EndUpdate();
  }
}
