/// <summary>
/// Services a CustomReportItem developer could create (and register with the framework) 
/// for extending designer capabilities.
/// </summary>
namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Allows access to the properties of  CustomReportItem, 
    /// and RegisterDesigner methods of CustomReportItemEnvironmentConfigurationService
    /// Designer interfaces may retrieve what the current active Report's using of a CustomReportItem
    /// maximum, non-repeating and can be found in the sets of information on RelationalFieldNames,
    /// DeclaredGroupNames, and ReportNames
    /// Then must be reset in order to ready for a differant ReportItem design/evaluation cycle
    /// </summary>
    internal interface IReportContextInfo
    {
        /// <summary>
        /// get the current status of the use of CustomReportItem
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// retrieve the unique groupnames on the sections which the current CustomReportItem 
        /// have been found in
        /// the maximal number of these on a Report and persists through a ported environemnt
        /// the same, that is, Wizard Setting/Value Settings can be store in GroupCollection,
        /// and the rational use of a Group will define this property value for that Report
        /// </summary>
        string[] GroupNames { get; }

        /// <summary>
        /// get unique relational FieldNames for the current report referencing the current CustomReportItem
        /// the maximal number of these as well as persisted on the CustomReportItems which are for the current Report
        /// </summary>
        string[] RelationalFieldNames { get; }

        /// <summary>
        /// get unique report class names for the current report referencing the current CustomReportItem
        /// the maximal number of these as well as persisted on the CustomReportItems which are for the current Report
        /// </summary>
        string[] ReportClassNames { get; }

        /// <summary>
        /// Reset internal status and property setting for GroupNames, RelationalFieldNames and ReportClsss names so that bthe CustomReportItem within the same session in the beginning is in a standby mode 
        /// the active interested Report's Assembly Class GUID will set to empty
        /// This internal status is the beginning point of a designer evaluation cycle.
        /// </summary>
        void Reset();
    }
}
