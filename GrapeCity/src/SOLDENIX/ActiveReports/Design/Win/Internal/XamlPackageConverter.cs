using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// RTF to a XAML package (the zip that WPF's text range saves: Xaml/Document.xaml and its images), through WPF's own
  /// RTF reader. WPF is not in Mono: off Windows the call ends in the missing assembly's error.
  /// </summary>
  internal static class XamlPackageConverter
  {
    public static MemoryStream RtfToXamlPackage(string rtfContent)
    {
      var document = new FlowDocument();
      var range = new TextRange(document.ContentStart, document.ContentEnd);
      using (var rtf = new MemoryStream(Encoding.UTF8.GetBytes(rtfContent ?? string.Empty)))
        range.Load(rtf, DataFormats.Rtf);
      var xaml = new MemoryStream();
      range.Save(xaml, DataFormats.XamlPackage);
      xaml.Position = 0;
      return xaml;
    }
  }
}
