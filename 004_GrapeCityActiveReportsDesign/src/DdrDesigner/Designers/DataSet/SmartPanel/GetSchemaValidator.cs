/*
 * Runs a schema-fetching delegate and turns its outcome into an error message: null means success
 * and the schema is set; otherwise a localized message is returned.
 */
using System;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;

internal static class GetSchemaValidator
{
	public static string? Validate(Func<DataSchema> getSchema, out DataSchema? schema)
	{
		schema = null;
		try
		{
			// If the delegate throws, schema stays null and the exception message is put into the
			// formatted error.
			schema = getSchema();
			if (schema == null)
			{
				return GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.DataSchemaIsEmptyError;
			}
		}
		catch (Exception ex)
		{
			return string.Format(CommonResources.ErrorRetrievingSchemaMessage, ex.Message);
		}
		return null;
	}
}
