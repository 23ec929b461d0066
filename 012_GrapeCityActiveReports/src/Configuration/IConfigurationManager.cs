/*
 * Common shape of the configuration sources; the source managers may yield null for any member,
 * which ReportingConfiguration treats as a signal to try the next source.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Configuration
{
    public interface IConfigurationManager
    {
        ReportItemsConfigurationDictionary ReportItems { get; }

        IList<DataProviderInfo> DataProviders { get; }

        NameValueCollection Settings { get; }

        IEnumerable<Rendering.Components.Map.TileProviders.TileProviderInfo> TileProviders { get; }

        FontsConfiguration FontFactory { get; }
    }
}
