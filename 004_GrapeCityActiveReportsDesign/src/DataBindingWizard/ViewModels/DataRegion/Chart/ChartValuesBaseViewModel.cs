using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
    /// <summary>
    /// Base view model for values.
    /// </summary>
    internal abstract class ChartValuesBaseViewModel : ActiveModel
    {
        /// <summary>
        /// Gets datasource dataset fields.
        /// </summary>
        public ISchemaField[] Fields { get; }

        /// <summary>
        /// Returns count of selecetd values.
        /// </summary>
        public abstract int CountSelectedValues { get; }

        /// <summary>
        /// Base constructor for chart value view model.
        /// </summary>
        /// <param name="dataSetFields">Datasource dataset fields.</param>
        public ChartValuesBaseViewModel(ISchemaField[] dataSetFields)
        {
            // The array is kept as given, not copied, so it may be null or empty; derived classes
            // treat either as having no fields to offer.
            Fields = dataSetFields;
        }

        /// <summary>
        /// Tries get first not unique value caption.
        /// </summary>
        /// <returns>Not unique value caption.</returns>
        internal abstract string TryGetFirstNotUniqueValueCaption();
    }
}
