/*
 * Produces only the InitializeComponent body of a section report, as C# or as VB source. Each
 * entry point sets the class and namespace names on a new serialization manager and runs the
 * component serializer with the matching language writer. It keeps the designer code and the resx
 * output, then cuts the method body out of the designer text. A null return means the method or
 * its end was not found.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp;
using GrapeCity.ActiveReports.RoslynSerializer.Common.VB;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  public static class RoslynRpxConverter
  {
    private const string CSharpMethodSig = "private void InitializeComponent()";
    private const string VbMethodSig = "Private Sub InitializeComponent()";
    private const string VbEndSub = "End Sub";

    public static string SerializeToCSharp(SectionReport report, string className, out string resx, string namespaceName = "ARTemp")
    {
      var manager = new SectionReportSerializationManager();
      manager.State.ClassName = className;
      manager.State.Namespace = namespaceName;
      ComponentSerializer.Serialize(CSharpCodeSerializer.Instance, manager, report, string.Empty, string.Empty, out var sourceCsCode, out var designerCode, out resx);
      var body = ExtractCSharpBody(designerCode);
      return body;
    }

    public static string SerializeToVB(SectionReport report, string className, out string resx, string namespaceName = "ARTemp")
    {
      var manager = new SectionReportSerializationManager();
      manager.State.ClassName = className;
      manager.State.Namespace = namespaceName;
      ComponentSerializer.Serialize(VbCodeSerializer.Instance, manager, report, string.Empty, string.Empty, out var sourceCsCode, out var designerCode, out resx);
      var body = ExtractVbBody(designerCode);
      return body;
    }

    /// <summary>
    /// Returns the text from the first opening brace after the signature through its matching
    /// closing brace, with both braces included. For example, "private void InitializeComponent() {
    /// a(); { b(); } }" yields "{ a(); { b(); } }".
    /// </summary>
    private static string ExtractCSharpBody(string text)
    {
      int methodPos = text.IndexOf(CSharpMethodSig, System.StringComparison.Ordinal);
      if (methodPos < 0)
      {
        return null;
      }
      else
      {
        var openBracePos = text.IndexOf('{', methodPos);
        if (openBracePos < 0)
        {
          return null;
        }
        else
        {
          var closeBracePos = FindMatchingBrace(text, openBracePos);
          if (closeBracePos < 0)
          {
            return null;
          }
          var body = text.Substring(openBracePos, closeBracePos - openBracePos + 1);
          return body;
        }
      }
    }

    private static string ExtractVbBody(string text)
    {
      int methodPos = text.IndexOf(VbMethodSig, System.StringComparison.OrdinalIgnoreCase);
      if (methodPos < 0)
      {
        return null;
      }
      else
      {
        // The search runs backward from the end of the text toward the signature, so the last End
        // Sub in the document is used. The result starts at the signature and stops just before
        // End Sub.
        var endSubPos = text.LastIndexOf(VbEndSub, text.Length - 1, text.Length - 1 - methodPos, System.StringComparison.OrdinalIgnoreCase);
        if (endSubPos < 0 || endSubPos <= methodPos)
          return null;
        else
          return text.Substring(methodPos, endSubPos - methodPos);
      }
    }

    private static int FindMatchingBrace(string text, int openBraceIndex)
    {
      // Tracks nesting depth starting at the opening brace and returns the index where the depth
      // drops back to zero. Every brace character counts, including any inside literals or
      // comments, and -1 means the text ended first.
      var cnt = 0;
      for (int i = openBraceIndex; i < text.Length; i++)
      {
        if (text[i] == '{')
        {
          cnt++;
        }
        else if (text[i] == '}')
        {
          cnt--;
          if (cnt == 0)
            return i;
        }
      }

      return -1;
    }
  }
}
