/*
 * Handler signature for URL errors, which passes UrlErrorEventArgs.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Document.Section;

public delegate void UrlErrorEventHandler(object sender, UrlErrorEventArgs e);
