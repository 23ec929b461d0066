/*
 * Holds the shared values that JsonValueIO uses for JSON booleans, null and undefined (NullValue,
 * which bag writing skips), and wraps strings as JsonVariantString.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization {
  internal static class ValueFactory {
    public static NullValue Undefined;
    public static JsonVariantFalse False;
    public static JsonVariantTrue True;
    public static JsonVariantNull Null;

    public static JsonVariantString String(string str) {
      return new JsonVariantString(str);
    }
  }
}
