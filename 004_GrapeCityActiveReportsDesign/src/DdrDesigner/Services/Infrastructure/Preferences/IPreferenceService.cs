/*
 * Stores preference values by name as objects. GetEnumerator walks them as dictionary entries, so
 * callers get each name with its value.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.Preferences
{
    internal interface IPreferenceService
    {
        object GetPreference(string preferenceName);
        void SetPreferenceValue(string preferenceName, object value);
        IDictionaryEnumerator GetEnumerator();
    }
}
