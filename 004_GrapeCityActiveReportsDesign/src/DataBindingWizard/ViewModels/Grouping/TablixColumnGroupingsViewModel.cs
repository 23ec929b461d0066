/*
 * Holds the selected fields and a group collection whose factory builds
 * TablixColumnGroupingViewModel entries from those fields and the report type. No initial items
 * are passed, and the constructor used here allows all editing actions.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class TablixColumnGroupingsViewModel : ActiveModel, WizardManager.IStepWithGroupings
    {
        public GroupingsViewModel<TablixColumnGroupingViewModel> Groupings { get; }
        IEnumerable<IGroupingViewModel> WizardManager.IStepWithGroupings.Groupings => Groupings?.Items;
        public IEnumerable<ISchemaField> Fields { get; }

        public TablixColumnGroupingsViewModel(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType)
        {
            Fields = selectedFields;
            Groupings = new GroupingsViewModel<TablixColumnGroupingViewModel>(() => new TablixColumnGroupingViewModel(selectedFields, reportType));
        }
    }
}
