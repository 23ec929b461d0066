namespace GrapeCity.ActiveReports.Core.Rdl.Serialization {
  /// <summary>
  /// Shared value instances. None of the fields are assigned here, so each holds null unless it is
  /// set elsewhere.
  /// </summary>
  internal static class ValueFactory {
    public static NullValue Undefined;
    public static JsonFalse False;
    public static JsonTrue True;
    public static JsonNull Null;

    public static JsonString String(string str) {
      return new JsonString(str);
    }
  }
}
