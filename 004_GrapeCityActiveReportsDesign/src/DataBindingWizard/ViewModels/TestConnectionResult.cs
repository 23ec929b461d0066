/*
 * Result of a connection test: a success carries no message, and a failure carries the error text.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  internal class TestConnectionResult
  {
    public bool IsSuccess { get; private set; }
    public string ErrorMessage { get; private set; }

    /// <summary>
    /// Success() returns this one shared instance each time. The private setters keep it from being
    /// changed outside the class.
    /// </summary>
    private static TestConnectionResult _successInstance = new TestConnectionResult() { IsSuccess = true };

    public static TestConnectionResult Success() => _successInstance;

    public static TestConnectionResult Error(string message) => new TestConnectionResult() { IsSuccess = false, ErrorMessage = message };
  }
}
