using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Class for specifying a common interface between custom sources in a those report 
    /// designers that notice the new OnChangeExternalDataSourceValue 
    /// infrastructure that is only production as a by product
    /// of the CBuilder project.
    /// 
    /// Enables an externally declared assembly to instantiate a compatible Data Source
    /// that can supply the relevant Fields collection property in the service
    /// instance and still be treated as a DataSourceDefinition specified by a AssemblyQualifiedName.
    /// 
    /// This supports a mechanism designer prop change between a report the has a synthetic
    /// DataSource and its pointer definition and a report that maintains actual report Fields
    /// in the DataFields collection.
    /// 
    /// The classic designer is not supported in this way.
    ///
    /// </summary>
    internal interface IFieldCollectionProvider
    {
        /// <summary>
        /// DataSourceDesigner provider (has method that discover the Fields TypeDescriptor-static mention)
        /// </summary>
        ReadOnlyCollection<IFieldInfo> Fields { get; }
    }
}
