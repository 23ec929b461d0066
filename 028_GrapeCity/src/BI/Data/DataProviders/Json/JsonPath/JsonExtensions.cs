/*
 * Query helpers on System.Text.Json elements and documents that select values with a path. Each
 * query builds a bg from the path and enumerates its ud results, passing the element as both of
 * the first two arguments. The JsonDocument overloads pass the call on to RootElement.
 */
using GrapeCity.ActiveReports.Core.DataProviders.I;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.BI.Data.DataProviders.Json.JsonPath
{
  public static class JsonExtensions
  {
    /// <summary>
    /// errorWhenNoMatch is passed to ud unchanged.
    /// </summary>
    public static JsonElement? SelectToken(
      this JsonElement document,
      string path,
      bool errorWhenNoMatch = false)
    {
      bg query = new bg(path);
      JsonElement? token = new JsonElement?();
      // The result is null if nothing matches and the element if exactly one matches; a second
      // match throws a JsonException.
      foreach (JsonElement element in query.ud(document, document, errorWhenNoMatch))
      {
        if (token.HasValue)
          throw new JsonException(dr.aip(8653));
        token = new JsonElement?(element);
      }
      return token;
    }

    public static IEnumerable<JsonElement> SelectTokens(
      this JsonElement document,
      string path,
      bool errorWhenNoMatch = false)
    {
      return new bg(path).ud(document, document, errorWhenNoMatch);
    }

    public static JsonElement? SelectToken(
      this JsonDocument document,
      string path,
      bool errorWhenNoMatch = false)
    {
      return document.RootElement.SelectToken(path, errorWhenNoMatch);
    }

    public static IEnumerable<JsonElement> SelectTokens(
      this JsonDocument document,
      string path,
      bool errorWhenNoMatch = false)
    {
      return document.RootElement.SelectTokens(path, errorWhenNoMatch);
    }
  }
}
