/*
 * Holds the list of Excel data sets shown in the wizard and hands them to it through the data-sets
 * provider interface.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;
using DataSetModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataSetModel;
using IValidator = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IValidator;

using System.Collections.Generic;
using GrapeCity.Viewer.Common.Model;

internal class ExcelDataSetsModel : ActiveModel, WizardManager.IDataSetsProvider
{
    public NamedItemCollection<ExcelSourceModel> DataSets { get; }

    IEnumerable<DataSetModel>? WizardManager.IDataSetsProvider.DataSets => DataSets?.Items;

    public ExcelDataSetsModel(
        GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema schema,
        IValidator validator)
    {
        // Every item the collection creates shares the schema and validator captured here.
        DataSets = new NamedItemCollection<ExcelSourceModel>(() => new ExcelSourceModel(schema, validator));
    }
}
