/*
 * Maintains binding redirects in a config file, either via a version resolver or from reference
 * info.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References
{
    public interface IConfigService
    {
        void UpdateBindingRedirects(string configPath, Func<string, string> resolveVersion);

        void EnsureBindingRedirects(string configPath, IEnumerable<ReferenceInfo> references);
    }
}
