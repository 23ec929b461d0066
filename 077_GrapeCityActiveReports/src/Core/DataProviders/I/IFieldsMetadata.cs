namespace GrapeCity.ActiveReports.Core.DataProviders.I
{
    using System.Collections.Generic;
    using GrapeCity.BI.Data.DataProviders.Json;

    /// <summary>
    /// FieldsIndexes maps field names to the integer keys used in FieldsInfo.
    /// </summary>
    internal interface IFieldsMetadata
    {
        IDictionary<int, FieldMetadata> FieldsInfo { get; }

        IDictionary<string, int> FieldsIndexes { get; }

        /// <summary>
        /// Determines field type.
        /// </summary>
        /// <param name="expression">Expression.</param>
        /// <returns>Token type of expression.</returns>
        JTokenType DetermineFieldType(string expression);
    }
}
