namespace GrapeCity.ActiveReports.Win.Internal
{
}
