/*
 * Backs the wizard step that lists tablix values. Its GroupingsViewModel creates each new
 * TablixValueViewModel from the same selected fields. The explicit IStepWithGroupings member
 * exposes those items as generic grouping view models, or null when Groupings is null.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues
{
    internal class TablixValuesViewModel : ActiveModel, IStepWithGroupings
    {
        public GroupingsViewModel<TablixValueViewModel> Groupings { get; }

        IEnumerable <IGroupingViewModel> IStepWithGroupings.Groupings => Groupings?.Items;

        public TablixValuesViewModel(IEnumerable<ISchemaField> selectedFields)
        {
            Groupings=new GroupingsViewModel<TablixValueViewModel>(()=>new TablixValueViewModel(selectedFields));
        }
    }
}
