/*
 * Abstract base for field-selection models: it holds the data set's schema fields, fixed at
 * construction, and requires subclasses to report the selected value count and any duplicated
 * caption.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class FieldSelectionBase : ActiveModel
	{
		public FieldSelectionBase(ISchemaField[] dataSetFields)
		{
			Fields = dataSetFields;
		}

		public ISchemaField[] Fields { get; }

		public abstract int CountSelectedValues { get; }

		internal abstract string TryGetFirstNotUniqueValueCaption();
	}
}
