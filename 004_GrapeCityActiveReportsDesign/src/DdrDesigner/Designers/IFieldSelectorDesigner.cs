/*
 * Designer hosting a field selector: it toggles and enables the selector, offers schema cache and
 * clipboard services, returns the report definition, filters schema fields, and receives the
 * expression set for a chosen field.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IFieldSelectorDesigner
	{
		bool ShowFieldSelector { get; set; }

		bool FieldSelectorEnabled { get; }
		DataSourceSchemaCache DataSourceSchemaCacheService { get; }
		ClipboardDataService DataObjectService { get; }

		PageReport GetReportDefinition();

		bool IsFieldTypeAllowed(ISchemaField field);

		void OnFieldSelectorSetValue(ISchemaField field, ExpressionInfo value);
	}
}
