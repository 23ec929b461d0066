/*
 * Enums for web API settings: request body and URL keys, input source, and GET or POST method.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  internal enum WebApiProperties
  {
    RequestBody,
    Url
  }

  internal enum InputSource
  {
    Programmatic,
    Interactive
  }

  internal enum HttpMethod
  {
    Get,
    Post
  }
}
