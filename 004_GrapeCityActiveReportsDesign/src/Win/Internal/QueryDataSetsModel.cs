/*
 * Keeps a list of query data sets in step with a single schema tree editor. Selecting a data set
 * loads its query into the editor, and picking a path in the editor writes that path back as the
 * selected data set's query.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;
using DataSetModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataSetModel;
using IValidator = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IValidator;

using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Viewer.Common.Model;

internal class QueryDataSetsModel : ActiveModel, WizardManager.IDataSetsProvider
{
    IEnumerable<DataSetModel>? WizardManager.IDataSetsProvider.DataSets => DataSets?.Items;
    public NamedItemCollection<QueryModel> DataSets { get; }
    public SchemaTreeViewModel QueryEditor { get; }
    /// <summary>
    /// Set while the editor is being loaded from a data set, so the SelectedPath handler does not
    /// write that same path straight back.
    /// </summary>
    private bool _preventPathUpdate;
    public QueryDataSetsModel(
        IValidator validator,
        Action<Action<ParameterInfo2>, string> selectParameterFn,
        Func<PageReportModel.Query, WizardManager.QueryValidationSettings> getQueryValidationSettings)
    {
        QueryEditor = new SchemaTreeViewModel { MultipleQueriesEnabled = false };
        // A new data set starts with the path of the editor's first field, or null when the tree
        // has no fields.
        DataSets = new NamedItemCollection<QueryModel>(() => new QueryModel(
            validator,
            QueryEditor,
            selectParameterFn,
            QueryEditor.Fields.FirstOrDefault()?.Path,
            getQueryValidationSettings));
        DataSets.Listen(x => x.SelectedItem, () => {
            _preventPathUpdate = true;
            QueryEditor.SetPath(DataSets.SelectedItem?.Query ?? string.Empty);
            _preventPathUpdate = false;

            var selectedDataset = DataSets.SelectedItem;
            if (selectedDataset == null)
            {
                return;
            }
            // Query edits on the newly selected data set raise a change notification on this
            // model.
            selectedDataset.Listen(s => s.Query, () =>
            {
                RaisePropertyChanged();
            });
        });
        _preventPathUpdate = true;
        QueryEditor.SetPath(DataSets.SelectedItem?.Query ?? string.Empty);
        _preventPathUpdate = false;
        QueryEditor.Listen(x => x.SelectedPath, () =>
        {
            if (_preventPathUpdate)
            {
                return;
            }
            // Assumes a data set is selected whenever the user changes the editor path.
            DataSets.SelectedItem!.Query = QueryEditor.SelectedPath;

            RaisePropertyChanged();
        });
    }
}
