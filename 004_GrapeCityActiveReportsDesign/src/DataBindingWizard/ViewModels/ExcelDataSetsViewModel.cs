/*
 * Wraps the list of Excel data set editors for the wizard step. Each added item is a new
 * ExcelDataSetViewModel built from the same schema and validator, and the step interface exposes
 * the list's items.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  using System.Collections.Generic;
  using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
  using GrapeCity.Viewer.Common.Model;
  using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;

  internal class ExcelDataSetsViewModel : ActiveModel, IStepWithDataSets
  {
    public DataSetsViewModel<ExcelDataSetViewModel> DataSets { get; }

    IEnumerable<IDataSetViewModel> IStepWithDataSets.DataSets => DataSets?.Items;

    public ExcelDataSetsViewModel(DataSchema schema, IValidator validator)
    {
      DataSets = new DataSetsViewModel<ExcelDataSetViewModel>(() => new ExcelDataSetViewModel(schema, validator));
    }
  }
}
