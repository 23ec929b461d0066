/*
 * Provides the wizard's total groupings through IGroupingsProvider, along with the selected
 * fields. The collection allows every editing action and builds each new TotalGrouping from the
 * same fields and report type.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TotalGroupingsViewModel : ActiveModel, WizardManager.IGroupingsProvider
    {
        public GroupingCollection<TotalGrouping> Groupings { get; }

        IEnumerable<IGroupingItem> WizardManager.IGroupingsProvider.Groupings => Groupings?.Items;

        public IEnumerable<ISchemaField> Fields { get; }

        public TotalGroupingsViewModel(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType)
        {
            Fields = selectedFields;
            // No starting items are passed, and the two-argument constructor sets the actions to
            // All.
            Groupings = new GroupingCollection<TotalGrouping>(
                () => new TotalGrouping(selectedFields, reportType));
        }
    }
}
