/*
 * Ties the data set list to one shared tree query editor. The editor shows the selected item's
 * query, and a path picked in the editor is written back into that item. A new item starts with
 * the path of the editor's first field at the moment it is created. The _preventPathUpdate flag
 * surrounds each programmatic SetPath, so the editor's SelectedPath listener does not echo the
 * value back into an item.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.Viewer.Common.Model;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;

  internal class JsonXmlDataSetsViewModel : ActiveModel, IStepWithDataSets
  {
    public DataSetsViewModel<TreeQueryViewModelXml> DataSets { get; }
    public TreeQueryEditorViewModel QueryEditor { get; }

    public JsonXmlDataSetsViewModel(IValidator validator, Action<Action<ParameterInfo>, string> selectParameterFn, Func<Query, QueryValidationSettings> getQueryValidationSettings)
    {
      QueryEditor = new TreeQueryEditorViewModel()
      {
        MultipleQueriesEnabled = false
      };
      DataSets = new DataSetsViewModel<TreeQueryViewModelXml>(
        () => new TreeQueryViewModelXml(validator, QueryEditor, selectParameterFn, QueryEditor.Fields.FirstOrDefault()?.Path, getQueryValidationSettings));
      // On each selection change the editor is loaded from the new item, or with an empty string
      // when nothing is selected. The item's Query changes are then relayed as this model's change
      // notification.
      DataSets.Listen(x => x.SelectedItem, () =>
      {
        _preventPathUpdate = true;
        QueryEditor.SetPath(DataSets.SelectedItem?.Query ?? string.Empty);
        _preventPathUpdate = false;
        DataSets.SelectedItem?.Listen(s => s.Query, () => RaisePropertyChanged());
      });

      _preventPathUpdate = true;
      QueryEditor.SetPath(DataSets.SelectedItem?.Query ?? string.Empty);
      _preventPathUpdate = false;

      // Writes a path picked by the user into the selected item. It does nothing while the flag is
      // set during programmatic loads.
      QueryEditor.Listen(x => x.SelectedPath, () =>
      {
        if (_preventPathUpdate)
          return;
        DataSets.SelectedItem.Query = QueryEditor.SelectedPath;
        RaisePropertyChanged();
      });
    }
    private bool _preventPathUpdate;

    IEnumerable<IDataSetViewModel> IStepWithDataSets.DataSets => DataSets?.Items;
  }
}
