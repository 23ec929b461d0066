/*
 * Holds a theme's display name and its full manifest resource name; the constructor takes the
 * resource name first.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ThemeDescriptor
  {
    public string Name { get; }

    public string Uri { get; }

    public ThemeDescriptor(string uri, string name)
    {
      Uri = uri;
      Name = name;
    }
  }
} // namespace GrapeCity.ActiveReports.Design.Win.Internal
