/*
 * Runs a schema-fetching delegate and reports the outcome as text: null on success, an
 * empty-schema error when it returns null, or a retrieval error containing the exception message,
 * with the schema passed back through receivedSchema.
 */
using System;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	internal static class GetSchemaValidator
	{
		public static string Validate(Func<DataSchema> getSchema, out DataSchema receivedSchema)
		{
			receivedSchema = null;
			try
			{
				receivedSchema = getSchema();
				if (receivedSchema == null)
					return Resources.Ddr.Resources.DataSchemaIsEmptyError;
			}
			catch (Exception ex)
			{
				return string.Format(CommonResources.ErrorRetrievingSchemaMessage, ex.Message);
			}
			return null;
		}
	}
}
