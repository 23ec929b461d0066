/*
 * Base for the wizard factories that create report items. CreateComponent accepts exactly four
 * model types and names each new item through the optional name service. If there is no service,
 * or it returns null, the item gets an empty name.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
    internal abstract class BaseElementsFactory
    {
        public BaseElementsFactory(IReportWizardNameCreationService nameCreationService)
        {
            NameCreationService = nameCreationService;
        }

        /// <summary>
        /// May be null; every use goes through ?. with an empty-string fallback.
        /// </summary>
        private IReportWizardNameCreationService NameCreationService { get; }

        /// <summary>
        /// Types are compared exactly, so a subclass of a supported type falls through to the
        /// ArgumentException.
        /// </summary>
        internal ReportItem CreateComponent(Type type)
        {
            if (type == typeof(TextBox))
            {
                return new TextBox { Name = NameCreationService?.CreateName(type) ?? string.Empty };
            }

            if (type == typeof(Table))
            {
                return new Table { Name = NameCreationService?.CreateName(type) ?? string.Empty };
            }

            if (type == typeof(Core.ReportItems.Chart.Definition.Chart))
            {
                return new Core.ReportItems.Chart.Definition.Chart { Name = NameCreationService?.CreateName(type) ?? string.Empty };
            }

            if (type == typeof(Tablix))
            {
                return new Tablix { Name = NameCreationService?.CreateName(type) ?? string.Empty };
            }

            throw new ArgumentException($"Unsupported type is detected: {type.Name}");
        }
    }
}
