/*
 * Hands out report item names that stay unique both against the report's existing components and
 * across names already issued in this session. CreateName asks the designer's NameCreationService
 * for a number and base name. It swaps in a toolbox display name for common item types and raises
 * the number above the last one issued for that type. The per-type counters live until ResetMemory
 * clears them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DesignerHost;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

    internal sealed class ReportWizardNameCreationService : IReportWizardNameCreationService
    {
        private ComponentCollection _components;

        /// <summary>
        /// Highest number issued so far for each type. The component collection does not receive
        /// the new names, so without this map repeated calls would return the same number.
        /// </summary>
        private Dictionary<Type, int> _indexMap;

        private ComponentCollection _existingReportComponents;

        public ReportWizardNameCreationService(ComponentCollection existingReportComponents)
        {
            _existingReportComponents = existingReportComponents ?? new ComponentCollection(Array.Empty<IComponent>());
            CreateMemoryIndex();
        }

        private void CreateMemoryIndex()
        {
            _components = _existingReportComponents;
            _indexMap = new Dictionary<Type, int>();
        }

        public string CreateName(Type type)
        {
            // For example, if the existing components lead GetUniqueId to return 3 for TextBox,
            // the first call records 3. A second call that again gets 3 sees 3 <= 3 and issues 4.
            var (resultNumber, actualNameSource) = NameCreationService.GetUniqueId(_components, type);

            actualNameSource = GetPredefinedReportItemName(type, actualNameSource);

            var itemNumber = resultNumber;
            if (_indexMap.ContainsKey(type))
            {
                var exIdValue = _indexMap[type];
                if (resultNumber <= exIdValue)
                {
                    itemNumber = exIdValue + 1;
                    resultNumber = itemNumber;
                }

                _indexMap[type] = resultNumber;
            }
            else
            {
                _indexMap.Add(type, resultNumber);
            }
            // The number text is removed from the base name and the final number appended, so the
            // predefined display name ends with the issued number.
            return actualNameSource.Replace(resultNumber.ToString(), string.Empty)+itemNumber.ToString();
        }

        /// <summary>
        /// TextBox, Table, Chart (the chart definition type aliased above) and Tablix take their
        /// toolbox display name. Other types, or a blank resource string, keep the name from
        /// GetUniqueId.
        /// </summary>
        private string GetPredefinedReportItemName(Type type, string sourceName)
        {
            var newItemName = string.Empty;
            if (type == typeof(TextBox))
                newItemName = ToolboxResources.TextBox;
            else if (type == typeof(Table))
                newItemName = ToolboxResources.Table;
            else if (type == typeof(Chart))
                newItemName = ToolboxResources.Chart;
            else if (type == typeof(Tablix))
                newItemName = ToolboxResources.Tablix;

            if (string.IsNullOrWhiteSpace(newItemName))
                return sourceName;

            return newItemName;
        }

        /// <summary>
        /// Clears the per-type counters, so later names are again based only on the existing
        /// components.
        /// </summary>
        public void ResetMemory()
        {
            CreateMemoryIndex();
        }
    }
}
