namespace GrapeCity.BI.Data.DataProviders.Json.Schema;

/// <summary>Specifies formatting options.</summary>
public enum Formatting
{
    /// <summary>No special formatting is applied.</summary>
    None,
    /// <summary>Causes child objects to be indented.</summary>
    Indented
}
