/*
 * Removes filter-matched entries from a config file, returning a string-keyed dictionary.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References
{
    public interface IPackagesConfigService
    {
        IDictionary<string, string> Remove(string configPath, Func<string, bool> filter);
    }
}
