/*
 * Runs conversion of the selected items and reports success as a bool. It also updates packages
 * for the filtered projects, logging through the given UI.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public interface IConversionRunner
    {
        ValueTask<bool> RunConversionAsync(IList<IConvertableProjectItem> selectedItems);

        Task UpdatePackagesAsync(IEnumerable<string> projectFilter, IConversionUI ui);
    }
}
