/*
 * Creates an IDataRegionsBuilder configured from a name-value settings collection.
 */
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Specification
{
    public interface IDataRegionsBuilderFactory
    {
        IDataRegionsBuilder Create(NameValueCollection settings);
    }
}
