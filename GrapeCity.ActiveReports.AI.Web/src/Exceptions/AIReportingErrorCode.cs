namespace GrapeCity.ActiveReports.AI.Web.Exceptions;

/// <summary>
/// Represents categorized errors returned by AI Reporting endpoints.
/// </summary>
public enum AIReportingErrorCode
{
    /// <summary>
    /// Indicates that the required data regions builder is not registered in the service container.
    /// </summary>
    DataRegionsBuilderNotFound,

    /// <summary>
    /// Indicates a failure while creating data regions from the provided specification.
    /// </summary>
    DataRegionsBuildingError,

    /// <summary>
    /// Indicates that the requested report item type is invalid.
    /// </summary>
    InvalidReportItemType,

    /// <summary>
    /// Indicates that the requested data region type is invalid for the current scenario.
    /// </summary>
    InvalidDataRegionType,

    /// <summary>
    /// Indicates that the HTTP method is not allowed for the current endpoint.
    /// </summary>
    MethodNotAllowed,

    /// <summary>
    /// Indicates that the request payload format is invalid or cannot be deserialized.
    /// </summary>
    RequestInIncorrectFormat,

    /// <summary>
    /// Indicates that the configured API endpoint is invalid.
    /// </summary>
    InvalidApiEndPoint,

    /// <summary>
    /// Indicates that the dataset requested by the model is invalid.
    /// </summary>
    InvalidDataSet,

    /// <summary>
    /// Indicates that the requested dataset fields are invalid.
    /// </summary>
    InvalidFields,

    /// <summary>
    /// Indicates that a field type is not supported by the specification or processing pipeline.
    /// </summary>
    UnsupportedFieldType,

    /// <summary>
    /// Indicates that the requested language is not supported.
    /// </summary>
    UnsupportedLanguage,

    /// <summary>
    /// Indicates that the requested unit is not supported.
    /// </summary>
    UnsupportedUnit,

    /// <summary>
    /// Indicates that the request exceeded allowed processing time.
    /// </summary>
    RequestTimedOut,
}
