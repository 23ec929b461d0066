/*
 * Stores named preference values as objects and enumerates them as name–value pairs.
 */
#nullable disable
using System.Collections;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IPreferencesStore
  {
    object GetPreference(string name);

    void SetPreferenceValue(string name, object value);

    IDictionaryEnumerator GetEnumerator();
  }
}
