namespace GrapeCity.ActiveReports.Chart.Designer
{
    /// <summary>
    /// Handles an event that asks for the credentials of a data source (written from its callers: the
    /// section report's LocateCredentials event and the viewers' report wrappers).
    /// </summary>
    public delegate void LocateCredentialsEventHandler(object sender, LocateCredentialsEventArgs e);
}
