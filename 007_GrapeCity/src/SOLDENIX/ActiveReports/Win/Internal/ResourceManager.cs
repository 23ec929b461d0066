namespace SOLDENIX.ActiveReports.Win.Internal
{
}
