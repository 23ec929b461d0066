using System;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    /// <summary>
    /// Validates schema.
    /// </summary>
    internal static class GetSchemaValidator
    {
        /// <summary>
        /// Validates the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="schema">schema value, if validation occurs. </param>
        /// <returns>Validation error, if any</returns>
        public static string Validate(Func<DataSchema> source, out DataSchema schema)
        {
            // Cleared first so schema is null whenever an error message is returned.
            schema = null;
            try
            {
                schema = source();
                if (schema == null)
                {
                    return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DataSchemaIsEmptyError;
                }
            }
            catch (Exception ex)
            {
                // Exceptions become a formatted message rather than propagating; null means
                // success.
                return string.Format(CommonResources.ErrorRetrievingSchemaMessage, ex.Message);
            }
            return null;
        }
    }
}
