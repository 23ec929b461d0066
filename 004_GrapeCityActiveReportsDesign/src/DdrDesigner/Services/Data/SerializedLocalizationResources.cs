namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
  using System;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary>
  /// Class to store localization resources, which can be serialized for copying to another report.
  /// </summary>
  [Serializable]
  internal sealed partial class SerializedLocalizationResources : IEnumerable<KeyValuePair<string, Dictionary<string, string>>>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SerializedLocalizationResources"/> class.
    /// </summary>
    public SerializedLocalizationResources()
    {
      this._dic = new Dictionary<string, Dictionary<string, string>>();
    }

    /// <summary>
    /// Gets count of cultures stored in serialized resources.
    /// </summary>
    public int Count
    {
      get { return this._dic.Count; }
    }

    /// <summary>
    /// Sets resource dictionary for specified <paramref name="language"/>.
    /// </summary>
    public Dictionary<string, string> this[string language]
    {
      // Set only; it replaces any existing dictionary for the culture and stores the given
      // instance without copying it.
      set { this._dic[language] = value; }
    }

    /// <summary>
    /// Merges values with other <see cref="SerializedLocalizationResources"/>
    /// </summary>
    public void Merge(SerializedLocalizationResources resources)
    {
      // ignore empty source
      if (resources == null || resources.Count == 0)
      {
        // A null or empty source leaves this instance unchanged.
        return;
      }

      // loop all keys in the other resouces
      foreach(var entry in resources)
      {
        string culture = entry.Key;

        // if target has dictionary for the culture use it, otherwise create a new one
        Dictionary<string, string> targetResources;
        // Cultures missing from the target get a new dictionary, so the target never shares the
        // source's dictionary.
        if (this._dic.ContainsKey(culture))
        {
          targetResources = this._dic[culture];
        }
        else
        {
          targetResources = new Dictionary<string, string>();
          this._dic[culture] = targetResources;
        }

        // copy all values
        foreach (var valueEntry in entry.Value)
        {
          // For a key present in both, the incoming value wins. For example, merging {"en":
          // {"a":"2"}} into {"en": {"a":"1","b":"3"}} gives {"en": {"a":"2","b":"3"}}.
          targetResources[valueEntry.Key] = valueEntry.Value;
        }
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Returns an enumerator that iterates through the cultures and their resource dictionaries.
    /// </summary>
    public IEnumerator<KeyValuePair<string, Dictionary<string, string>>> GetEnumerator()
    {
      // Yields the live inner dictionaries, so changes made to them affect this instance.
      return _dic.GetEnumerator();
    }
  }
}
