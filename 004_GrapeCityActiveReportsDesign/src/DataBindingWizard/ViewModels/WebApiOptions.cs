/*
 * Carries the caret position and target property for SelectParameterCommand, which inserts the
 * chosen parameter there.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  internal class WebApiOptions
  {
    public WebApiOptions(int position, WebApiProperties property)
    {
      Position = position;
      WebApiProperty = property;
    }

    public int Position { get; set; }
    public WebApiProperties WebApiProperty { get; set; }
  }
}
