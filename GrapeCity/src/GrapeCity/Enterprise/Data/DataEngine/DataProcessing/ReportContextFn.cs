namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    /// <summary>
    /// Makes the context a report (or a subreport, with its parameter values) is processed in.
    /// Written from its callers.
    /// </summary>
    public delegate ReportContext ReportContextFn(Definitions.Report report, DataParameter[] parameters);
}
