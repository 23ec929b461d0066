/*
 * Chooses which handler turns an AI result descriptor into wizard models, based on the
 * descriptor's DataRegionBuilderType: tables go to AITableHandler, charts to AIChartHandler and
 * tablixes to AITablixHandler.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers
{
    /// <summary>
    /// AI result handler.
    /// </summary>
    internal static class AIResutHandler
    {
        /// <summary>
        /// Create wizard models.
        /// </summary>
        /// <param name="resultDescriptor">Result descriptor.</param>
        /// <param name="sourceFields">Model source fields.</param>
        /// <returns>Wizard models.</returns>
        public static IEnumerable<WizardBaseModel> CreateWizardModels(BaseResultDescriptor resultDescriptor, FieldsSettingsModel sourceFields)
        {
            // Each branch needs both the declared builder type and the matching descriptor class.
            // If they disagree, or the type is none of the three, control falls through to the
            // empty result instead of failing. The handlers' sequences are returned as they are,
            // so building and validation run only when the caller enumerates them.
            if (resultDescriptor.DataRegionBuilderType == AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Table)
            {
                if (resultDescriptor is TableResultDescriptor tableResultDescriptor)
                {
                    return AITableHandler.CreateTableViewModels(tableResultDescriptor.Model.Tables, sourceFields);
                }
            }

            if (resultDescriptor.DataRegionBuilderType == AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Chart)
            {
                if (resultDescriptor is ChartResultDescriptor chartResultDescriptor)
                {
                    return AIChartHandler.CreateChartViewModels(chartResultDescriptor.Model.Charts, sourceFields);
                }
            }

            if (resultDescriptor.DataRegionBuilderType == AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Tablix)
            {
                if (resultDescriptor is TablixResultDescriptor tablixResultDescriptor)
                {
                    return AITablixHandler.CreateTablixViewModels(tablixResultDescriptor.Model.Tablixes, sourceFields);
                }
            }

            // Returns an empty sequence rather than null, so callers can enumerate without a
            // check.
            return Enumerable.Empty<WizardBaseModel>();
        }
    }
}
