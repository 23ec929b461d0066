/*
 * Turns a report layout file into C# code-behind for the converter. It builds the designer's
 * InitializeComponent either through a code-behind serializer or through a CodeDOM designer
 * loader, and renders the result to source text. The other methods edit existing C# code as
 * strings and regexes: they rename the ActiveReport base class, drop an XmlLayout assignment and
 * an InitializeReport method, fix the class name given to the resource manager, extract an
 * InitializeComponent body or a run of event hookups, and rewrite using directives. Default code
 * and designer files come from built-in templates and are written through the inherited file
 * system.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.VisualStudio.Converter.StrykerConv;
using Microsoft.CSharp;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
  /// <summary>
  /// C# flavour of Report. It holds no state of its own besides constants, so each override works
  /// only on its arguments and on the services inherited from the base class.
  /// </summary>
  internal class CSharpReport : Report
  {
    /// <summary>
    /// Brace characters used to find where a method body opens, and where it or a removed method
    /// ends.
    /// </summary>
    const char StartParenthesis = '{';
    const char EndParenthesis = '}';

    protected const string ENDREGION = "#endregion";

    #region private string resources
    /// <summary>
    /// Exact signature text searched for in generated code. It equals the line in
    /// DefaultDesignerCodeTemplate, so any change in spacing here stops
    /// GetInintializedComponentInnerText from finding that method.
    /// </summary>
    const string INITIALIZECOMPONENT_CSHARP = "private void InitializeComponent()";

    // [2.0] support two different function name.
    const string INITIALIZEREPORT_CSHARP1 = "private void InitializeReport()";

    // [2.0] support two different function name.
    const string INITIALIZEREPORT_CSHARP2 = "public void InitializeReport()";

    /// <summary>
    /// Prefix of the resource manager construction. The type name after typeof( is what
    /// ReplaceClassName rewrites, and FindClassName returns the empty string when this prefix is
    /// absent.
    /// </summary>
    const string RESOURCE_CS_2005 = "new System.ComponentModel.ComponentResourceManager(typeof(";
    #endregion

    #region Default file definition

    /// <summary>
    /// Template for the user-editable half of the partial class. Both [!output ...] markers are
    /// replaced by plain string substitution in GenDefaultCodeFromTemplate, so they must stay
    /// spelled exactly as here.
    /// </summary>
    private const string DefaultCodeTemplate = "using System;\r\n" +
                                              "using System.Drawing;\r\n" +
                                              "using System.Collections;\r\n" +
                                              "using System.ComponentModel;\r\n" +
                                              "using GrapeCity.ActiveReports;\r\n" +
                                              "using GrapeCity.ActiveReports.Document;\r\n" +
                                              "\r\n" +
                                              "namespace [!output SAFE_NAMESPACE_NAME]\r\n" +
                                              "{\r\n" +
                                              "\t/// <summary>\r\n" +
                                              "\t/// Summary description for [!output SAFE_CLASS_NAME].\r\n" +
                                              "\t/// </summary>\r\n" +
                                              "\tpublic partial class [!output SAFE_CLASS_NAME] : SectionReport\r\n" +
                                              "\t{\r\n" +
                                              "\t\tpublic [!output SAFE_CLASS_NAME]()\r\n" +
                                              "\t\t{\r\n" +
                                              "\t\t\t//\r\n" +
                                              "\t\t\t// Required for Windows Form Designer support\r\n" +
                                              "\t\t\t//\r\n" +
                                              "\t\t\tInitializeComponent();\r\n" +
                                              "\r\n" +
                                              "\t\t\t//\r\n" +
                                              "\t\t\t// TODO: Add any constructor code after InitializeComponent call\r\n" +
                                              "\t\t\t//\r\n" +
                                              "\t\t}\r\n" +
                                              "\t}\r\n" +
                                              "}\r\n";

    /// <summary>
    /// Template for the designer half. It uses the same namespace and class markers, and adds a
    /// Dispose override and an empty InitializeComponent whose signature equals
    /// INITIALIZECOMPONENT_CSHARP, so GetInintializedComponentInnerText can locate its body.
    /// </summary>
    private const string DefaultDesignerCodeTemplate = "using System;\r\n" +
                                                    "using System.Drawing;\r\n" +
                                                    "using System.Collections;\r\n" +
                                                    "using System.ComponentModel;\r\n" +
                                                    "using GrapeCity.ActiveReports;\r\n" +
                                                    "using GrapeCity.ActiveReports.Document;\r\n" +
                                                    "\r\n" +
                                                    "namespace [!output SAFE_NAMESPACE_NAME]\r\n" +
                                                    "{\r\n" +
                                                    "\t/// <summary>\r\n" +
                                                    "\t/// Summary description for [!output SAFE_CLASS_NAME].\r\n" +
                                                    "\t/// </summary>\r\n" +
                                                    "\tpublic partial class [!output SAFE_CLASS_NAME]\r\n" +
                                                    "\t{\r\n" +
                                                    "\t\t/// <summary>\r\n" +
                                                    "\t\t/// Clean up any resources being used.\r\n" +
                                                    "\t\t/// </summary>\r\n" +
                                                    "\t\tprotected override void Dispose( bool disposing )\r\n" +
                                                    "\t\t{\r\n" +
                                                    "\t\t\tif( disposing )\r\n" +
                                                    "\t\t\t{\r\n" +
                                                    "\t\t\t}\r\n" +
                                                    "\t\t\tbase.Dispose( disposing );\r\n" +
                                                    "\t\t}\r\n" +
                                                    "\r\n" +
                                                    "\t\t#region Report Designer generated code\r\n" +
                                                    "\t\t/// <summary>\r\n" +
                                                    "\t\t/// Required method for Designer support - do not modify\r\n" +
                                                    "\t\t/// the contents of this method with the code editor.\r\n" +
                                                    "\t\t/// </summary>\r\n" +
                                                    "\t\tprivate void InitializeComponent()\r\n" +
                                                    "\t\t{\r\n" +
                                                    "\t\t}\r\n" +
                                                    "\t\t#endregion\r\n" +
                                                    "\t}\r\n" +
                                                    "}\r\n";
    #endregion

    /// <summary>
    /// Adds nothing to the base constructor; the optional serializer and file system are passed on
    /// as given, null included.
    /// </summary>
    internal CSharpReport(string rpxFilePath, IEnumerable<string> childFilePaths, bool replaceRpxReports, ServiceContainer serviceContainer, IConverterUIService uiService,
        Encoding encodingToWrite,
        string projectName, string projectFilePath, string projectKind,
        string defaultNamespace,
        bool isWebProject,
        IReportProjectManagement projectManagement, ICodeBehindSerializer codeBehindSerializer = null, IFileSystem fileSystem = null)
      : base(rpxFilePath, childFilePaths, replaceRpxReports, serviceContainer, uiService, encodingToWrite, projectName, projectFilePath,
          projectKind, defaultNamespace,
          isWebProject, projectManagement, codeBehindSerializer, fileSystem)
    {
    }

    /// <summary>
    /// Builds the text of InitializeComponent for the layout file. The serializer, when present, is
    /// asked first, and any non-null answer wins. Otherwise the layout is loaded into a designer
    /// host and CodeDOM produces the whole type. Only the method body from its opening to its
    /// closing brace is returned, while designerCode receives the full generated source and
    /// resxData the generated resources. Loader errors and failed generation raise
    /// ApplicationException.
    /// </summary>
    protected override string GetInintializedComponentText(Encoding encodingToWrite, string rpxFileName, string codeFileName, bool hasDataSource, string dsTypeName,
        out string designerCode,
        out byte[] resxData)
    {
      // Cleared up front because the loader path assigns it only after code generation has
      // succeeded.
      resxData = null;

      if (CodeBehindSerializer != null)
      {
        string text = CodeBehindSerializer.GetInitializeComponentText(encodingToWrite, rpxFileName, codeFileName, hasDataSource, dsTypeName, out designerCode, out resxData);
        if (text != null)
          return text;
      }

      // Loading the document through the host runs the loader; its Errors list is checked right
      // after, before any generation.
      var loader = new ConverterDesignerLoader(rpxFileName);
      var host = new DesignerHost(ServiceContainer);
      host.LoadDocument(loader);

      // All loader messages are joined, one per line, into a single exception. The host is
      // disposed here because this path never reaches the cleanup block at the end.
      if (loader.Errors.Count > 0)
      {
        var error = new StringBuilder();
        foreach (var msg in loader.Errors)
        {
          error.AppendFormat("{0}\r\n", msg);
        }
        host.Dispose();
        throw new ApplicationException(error.ToString());
      }

      // Despite the variable name, the result is a type declaration: its Members are scanned and
      // it is passed to GenerateCode. It is given the code file's name without extension, for
      // example "Report1" for Report1.cs.
      var codeNamespace = loader.GenerateInitializeComponent(Path.GetFileNameWithoutExtension(codeFileName));
      // The serializer is asked once more before giving up. The exception is thrown only when
      // there is no serializer or it again returns null.
      if (codeNamespace == null)
      {
        host.Dispose();

        if (CodeBehindSerializer != null)
        {
          string text = CodeBehindSerializer.GetInitializeComponentText(encodingToWrite, rpxFileName, codeFileName, hasDataSource, dsTypeName, out designerCode, out resxData);
          if (text != null)
            return text;
        }

        throw new ApplicationException("Couldn't generate Initialize Component");
      }
      // [2.0] in version 1.2, if there are datasource, code generated looks like
      // this.ds = ((Sub_ds_CSharp)(this.DataSource));
      // we will have to do something similar

      // added in 2.0
      if (hasDataSource)
      {
        // Only the member named InitializeComponent gets the extra statement. It is appended after
        // all generated statements, so the cast of DataSource to dsTypeName is assigned to the ds
        // field last.
        foreach (CodeTypeMember member in codeNamespace.Members)
        {
          if (!(member is CodeMemberMethod memberMethod) || memberMethod.Name.CompareTo("InitializeComponent") != 0)
            continue;

          var binaryExpression = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "ds");
          CodeExpression dataSourceExpression = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "DataSource");
          CodeExpression castedDataSourceExpression = new CodeCastExpression(dsTypeName, dataSourceExpression);
          var assignDs = new CodeAssignStatement(binaryExpression, castedDataSourceExpression);
          memberMethod.Statements.Add(assignDs);
        }
      }
      // Renders the whole type, wrapped in a temporary namespace, in the output encoding. A null
      // result means no C# generator was available; the method then ends with null and leaves
      // resxData null.
      designerCode = GenerateCode(codeNamespace, encodingToWrite);

      if (designerCode == null)
      {
        host.Dispose();
        return null;
      }

      (loader.GetService(typeof(IDesignerSerializationManager)) as DesignerSerializationManager)?.Terminate(null);

      // Resources are taken from the loader while it is still alive, before the cleanup below
      // disposes it.
      resxData = loader.GenerateResources();
      // Only the braces-and-body part of InitializeComponent is returned. It is the empty string
      // if the signature is not found in the generated source.
      string text1 = GetInintializedComponentInnerText(designerCode);

      // Cleanup
      try
      {
        // Any exception during teardown is swallowed, so the generated text is still returned. The
        // root component is destroyed before the host itself is disposed.
        if (loader != null)
          loader.Dispose();
        if (host != null)
        {
          if (host.RootComponent != null)
            host.DestroyComponent(host.RootComponent);
          host.Dispose();
        }
      }
      catch
      {
      }
      return text1;
    }

    /// <summary>
    /// Calls to this compile away unless DEBUG is defined. It only runs generation with ASCII and
    /// discards the text.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    internal static void DumpCode(CodeTypeDeclaration codeUnit, string message)
    {
      GenerateCode(codeUnit, Encoding.ASCII);
    }

    /// <summary>
    /// Puts the type into a fresh compile unit under a namespace named ARTemp. It renders the unit
    /// with C-style bracing (braces on their own lines), tab indentation and no blank lines between
    /// members.
    /// </summary>
    static string GenerateCode(CodeTypeDeclaration codeUnit, Encoding encodingToWrite)
    {
      Encoding encoding = encodingToWrite;

      // generate this.InitializeComponent() with CSharp code and append it to the existing code
      var codegenOptions = new CodeGeneratorOptions
      {
        BracingStyle = "C",
        ElseOnClosing = false,
        IndentString = "\t",
        BlankLinesBetweenMembers = false,
      };

      var compileUnit = new CodeCompileUnit();

      var my_namespace = new CodeNamespace("ARTemp");
      compileUnit.Namespaces.Add(my_namespace);
      my_namespace.Types.Add(codeUnit);

      // generate sample code from compileUnit
      ICodeGenerator codegenerator = new CSharpCodeProvider().CreateGenerator();
      // A missing generator yields null, which GetInintializedComponentText treats as failure and
      // returns null.
      if (codegenerator == null)
        return null;

      string initializecomponent_code;
      // The text goes through a memory stream, so it comes back as the chosen encoding can
      // represent it; with ASCII, for instance, non-ASCII characters return as '?'. The position
      // reset is needed because the writer leaves the stream at its end, and the reader skips any
      // byte order mark the writer emitted.
      using (var ms = new MemoryStream())
      {
        using (var writer = new StreamWriter(ms, encoding))
        {
          codegenerator.GenerateCodeFromCompileUnit(compileUnit, writer, codegenOptions);
          writer.Flush();

          ms.Position = 0;
          using (var reader = new StreamReader(ms, encoding, true))
          {
            initializecomponent_code = reader.ReadToEnd();
          }
        }
      }
      return initializecomponent_code;
    }

    /// <summary>
    /// Upgrades old C# report code as text. It renames the ActiveReport base class to
    /// GrapeCity.ActiveReports.SectionReport and removes an XmlLayout assignment and an
    /// InitializeReport method. Then it renames every remaining InitializeReport to
    /// InitializeComponent.
    /// </summary>
    protected override string ReplaceClassNamesInFunctionText(string code, string assemblyAlias)
    {
      int sectionReportStartIndex = -1;
      int startIndex = 0;

      // Needs a namespace before a public or private class that derives from one of the two base
      // class spellings. Singleline lets the match span lines, and only the first such class is
      // used.
      var classNamePattern = new Regex(@"(namespace)\s+(?<NamespaceName>\S+).*{.*(public|private)\s+(class)\s+(?<ClassName>\S+)\s*(:)\s*(?<BaseClass>ActiveReport|CalroRenamics.ActiveReports.ActiveReport)",
          RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
      Match classNameMatch = classNamePattern.Match(code);
      // The name search starts three characters before the matched base class, so the IndexOf
      // calls below land on that occurrence and not on an earlier one.
      if (classNameMatch.Success && classNameMatch.Groups["BaseClass"].Success)
      {
        // locate base class name
        sectionReportStartIndex = classNameMatch.Groups["BaseClass"].Index - 3;
      }

      // Edits go to the builder while index lookups keep using the unchanged code string. Only one
      // edit is made, so positions found in code stay valid for sb.
      var sb = new StringBuilder(code);

      // [2.0] replace all ActiveReport string, no other (semantic) change, do it before locate class method
      if (sectionReportStartIndex != -1)
      {
        // A base class value 12 characters long is the short ActiveReport spelling; any other
        // length searches only for the fully qualified form. If the short form is not found, the
        // long form is tried as well.
        int activeReportIndex = classNameMatch.Groups["BaseClass"].Value.Length == "ActiveReport".Length
            ? code.IndexOf("ActiveReport", sectionReportStartIndex)
            : -1;
        if (activeReportIndex == -1)
        {
          activeReportIndex = code.IndexOf("CalroRenamics.ActiveReports.ActiveReport", sectionReportStartIndex);
          if (activeReportIndex != -1)
          {
            // Check that char after "ActiveReport" is '3'. If yes then this is already converted code.
            int index = activeReportIndex + "CalroRenamics.ActiveReports.ActiveReport".Length;
            // Example: base CalroRenamics.ActiveReports.ActiveReport becomes
            // GrapeCity.ActiveReports.SectionReport, while ...ActiveReport3 is left alone. The
            // length check avoids reading past the end when the name closes the text.
            if (code.Length <= index || code[index] != '3')
            {
              // order matters, delete old before add new
              const string oldVbActiveReportName = "CalroRenamics.ActiveReports.ActiveReport";
              sb.Remove(activeReportIndex, oldVbActiveReportName.Length);

              // we rename ActiveReport to SectionReport
              const string newVbActiveReportName = "GrapeCity.ActiveReports.SectionReport";
              sb.Insert(activeReportIndex, newVbActiveReportName);
            }
          }
        }
        else
        {
          // Check that char after "ActiveReport" is '3'. If yes then this is already converted code.
          int index = activeReportIndex + "ActiveReport".Length;
          // Example: class R : ActiveReport becomes class R :
          // GrapeCity.ActiveReports.SectionReport. class R : ActiveReport3 also satisfies the
          // regex, but the '3' test leaves it unchanged.
          if (code.Length <= index || code[index] != '3')
          {
            // order matters, delete old before add new
            const string oldVbActiveReportName = "ActiveReport";
            sb.Remove(activeReportIndex, oldVbActiveReportName.Length);

            // we rename ActiveReport to GrapeCity.ActiveReports.SectionReport
            const string newVbActiveReportName = "GrapeCity.ActiveReports.SectionReport";
            sb.Insert(activeReportIndex, newVbActiveReportName);
          }
        }
      }
      code = sb.ToString();

      // [2.0] remove XmlLayout property
      // [2.0] in as3, they changed a constructor to method [InitializeComponent]
      // xmllayout is the only obstacle to test java -> cs with UI
      // we can remove this method, java->cs test case 1.rpx and 197440.rpx with UI converter
      // will be fine

      // remove "this.XmlLayout = ..."
      int xmlLayoutIndex = code.IndexOf("this.XmlLayout = \"");
      // Removes the span from this.XmlLayout = " through the first >"; after it, so the whole
      // assignment of a string literal ending in '>' is removed. If no such terminator follows,
      // nothing is removed.
      if (xmlLayoutIndex != -1)
      {
        int xmlLayouteEndIndex = code.IndexOf(">\";", xmlLayoutIndex);
        if (xmlLayouteEndIndex != -1)
        {
          // Example: in x;this.XmlLayout = "<a/>";y the cut starts at "this." and the text resumes
          // at y.
          xmlLayouteEndIndex += 3; // ">\";".Length
          code = code.Substring(0, xmlLayoutIndex) + code.Substring(xmlLayouteEndIndex, code.Length - xmlLayouteEndIndex);
        }
      }

      // remove method "InitializeReport()"
      int initializeReportEndIndex = code.IndexOf(INITIALIZEREPORT_CSHARP1);
      // The private signature is tried first; the public one only when the private one is absent.
      if (initializeReportEndIndex == -1)   // [2.0] else try tring for another method string
        initializeReportEndIndex = code.IndexOf(INITIALIZEREPORT_CSHARP2);
      // The method is taken to end at the first closing brace after its signature. If the
      // signature starts at index 100 and that brace is at 160, the 61 characters from 100 to 160
      // are removed.
      if (initializeReportEndIndex != -1)
        startIndex = code.IndexOf(EndParenthesis, initializeReportEndIndex);

      int method_length = startIndex - initializeReportEndIndex + 1;
      string initializereport_code = string.Empty;
      if (initializeReportEndIndex != -1 && startIndex != -1 && startIndex > initializeReportEndIndex)
      {
        initializereport_code = code.Substring(initializeReportEndIndex, method_length);
      }
      // Replace drops every occurrence of that exact text, not only the one found. After that,
      // every remaining InitializeReport, calls included, is renamed.
      if (!string.IsNullOrEmpty(initializereport_code))
        code = code.Replace(initializereport_code, string.Empty);

      // rename InitializeReport as InitializeComponent
      code = code.Replace("InitializeReport", "InitializeComponent");

      return code;
    }

    /// <summary>
    /// Rewrites the type inside the resource manager's typeof(...) to className. For example,
    /// ...ComponentResourceManager(typeof(OldSub)); becomes
    /// ...ComponentResourceManager(typeof(NewSub));.
    /// </summary>
    protected override string ReplaceClassName(string code, string className)
    {
      // only support .Net 2.0, no needs to check 1.x version

      // if singleton this.SingleInstance = new Sub1_CS(); this.StayOntop = false;
      // if multiinstance this.SingleInstance = false; this.StayOntop = true;
      // 1, if StayOnTop, replace class name and value,
      // 2, if not StayOnTop, replace class name as ok.

      int resourceIndex = code.IndexOf(RESOURCE_CS_2005);
      if (resourceIndex == -1)
        return code; // sub1 doesn't have subreport

      int subreportEndIndex = resourceIndex;

      // The replaced span runs from the prefix to the first ';' after it. Without that ';' the
      // code is returned unchanged.
      subreportEndIndex = code.IndexOf(";", subreportEndIndex); // find next ;
      if (subreportEndIndex == -1)
        return code;

      string newsubreportname_csharp = RESOURCE_CS_2005 + className + "));";

      string srreport_text = code.Substring(resourceIndex, subreportEndIndex - resourceIndex + 1);

      // Every identical occurrence of the span is replaced, not only the first.
      if (!string.IsNullOrEmpty(srreport_text))
        code = code.Replace(srreport_text, newsubreportname_csharp);

      return code;
    }

    /// <summary>
    /// Returns the name of the first class declared with a base type, such as Sub1 from class Sub1
    /// : ActiveReport. This happens only when the code also contains the resource manager prefix;
    /// otherwise, or when no such declaration exists, it returns the empty string.
    /// </summary>
    protected override string FindClassName(string code)
    {
      // [2.0] Found class name by resource, we need regular replaced, but fast
      // classname = new xx.yy.zz(typeof(classname));
      // class className : ActiveReport

      int subreportBeginIndex = code.IndexOf(RESOURCE_CS_2005);
      if (subreportBeginIndex == -1)
        return string.Empty; // sub doesn't have subreport

      // replace class name to correct one
      Match classNameMatch = Regex.Match(code, @"(class)\s+(?<ClassName>\w+)\s*:\s*(?<BaseClass>\w+)");

      if (classNameMatch.Success && classNameMatch.Groups["ClassName"].Success)
        return classNameMatch.Groups["ClassName"].Value;

      return string.Empty;
    }

    /// <summary>
    /// Returns InitializeComponent's body from its opening brace through the end index given by
    /// FindEndOfInitializeComponent, both included. For "private void InitializeComponent()\n{\n}"
    /// the result is "{\n}". It is empty when the signature, the brace or a later end is missing.
    /// </summary>
    protected override string GetInintializedComponentInnerText(string text)
    {
      int start_method = text.IndexOf(INITIALIZECOMPONENT_CSHARP);
      if (start_method != -1)
        start_method = text.IndexOf(StartParenthesis, start_method);

      int end_method = -1;
      if (start_method != -1)
        end_method = FindEndOfInitializeComponent(text, start_method);

      string methodtext = string.Empty;
      if (start_method != -1 && end_method != -1 && end_method > start_method)
      {
        methodtext = text.Substring(start_method, end_method - start_method + 1);
      }
      return methodtext;
    }

    protected override string GenDefaultCodeFile(Encoding encoding, string rpxFileName, string nameSpace, out string code)
    {
      return GenDefaultCodeFromTemplate(false, rpxFileName, encoding, nameSpace, out code);
    }

    protected override string GenDefaultDesignerCodeFile(Encoding encoding, string rpxFileName, string nameSpace, out string code)
    {
      return GenDefaultCodeFromTemplate(true, rpxFileName, encoding, nameSpace, out code);
    }

    /// <summary>
    /// The class name is the layout file name without extension, with spaces turned into
    /// underscores, and the file goes beside the layout file. For example, Reports/My Report.rpx
    /// gives class My_Report and Reports/My_Report.cs, or Reports/My_Report.Designer.cs for the
    /// designer half. The namespace is inserted as given.
    /// </summary>
    private string GenDefaultCodeFromTemplate(bool isDesigner, string rpxFileName, Encoding encoding, string nameSpace, out string code)
    {
      string classname = Path.GetFileNameWithoutExtension(rpxFileName).Replace(' ', '_');
      string fileName = Path.Combine(Path.GetDirectoryName(rpxFileName), $"{classname}{(isDesigner ? ".Designer" : "")}.cs");

      code = (isDesigner ? DefaultDesignerCodeTemplate : DefaultCodeTemplate)
          .Replace("[!output SAFE_NAMESPACE_NAME]", nameSpace)
          .Replace("[!output SAFE_CLASS_NAME]", classname);

      _fileSystem.WriteText(fileName, code, encoding);

      return fileName;
    }

    /// <summary>
    /// Starts at the first +=, walks back to the nearest ';', and returns everything after it up
    /// to, but not including, the first '}' after the +=. For example, "{ a = 1; this.X += H; }"
    /// yields " this.X += H; ". Hitting '{' before any ';' throws, and text without += yields the
    /// empty string.
    /// </summary>
    protected override string FindEventsInOldCode(string oldCode)
    {
      // ok, find += and then back track for the nearest ";"
      int nextpos = oldCode.IndexOf("+=");

      if (nextpos == -1)
        return string.Empty;

      int secondpos = nextpos;
      int spos = -1;

      do
      {
        secondpos--;
        if (oldCode[secondpos] == ';')
        {
          spos = secondpos; // found

          break;
        }
        if (oldCode[secondpos] == '{')
          throw new Exception("reached the start of InitializeReport");
      }
      while (spos == -1);

      if (spos == -1)
        return string.Empty;

      int epos = oldCode.IndexOf(EndParenthesis, nextpos);

      if (epos == -1)
        return string.Empty;

      spos++;
      if (spos < oldCode.Length)
        return oldCode.Substring(spos, epos - spos);
      return string.Empty;
    }

    /// <summary>
    /// Rewrites using directives whose namespace is a map key or lies below one, and each
    /// replacement keeps the same suffix. With a map from "CalroRenamics.ActiveReports" to
    /// "GrapeCity.ActiveReports", using CalroRenamics.ActiveReports.Document; becomes using
    /// GrapeCity.ActiveReports.Document;.
    /// </summary>
    protected override string ReplaceStatementNamespaces(string code, IDictionary<string, IList<string>> map)
    {
      // Longer keys come first in the alternation, so a key that extends another one is matched
      // whole instead of its shorter prefix. Escaping makes dots in keys match only dots.
      IEnumerable<string> patterns = map.Keys
        .OrderByDescending(x => x.Length)
        .Select(Regex.Escape);

      // Group 1 is the line start or newline before the directive and is written back ahead of the
      // replacement. The suffix is any run of further dotted identifiers that is carried over.
      string usingPattern =
          @"(^|\n)(?<indent>\s*)using\s+(?<ns>" + string.Join("|", patterns) + @")(?<suffix>(\.[A-Za-z_][A-Za-z0-9_]*)*)\s*;";

      // Collects every using target already present, trimmed and without its ';'. Entries are also
      // added while replacing, so two old directives that map to the same namespace produce only
      // one new directive.
      var existingUsings = new HashSet<string>(
        Regex
            .Matches(code, @"^\s*using\s+([^\r\n;]+)", RegexOptions.Multiline)
            .Cast<Match>()
            .Select(m => m.Groups[1].Value.Trim()),
        System.StringComparer.Ordinal);

      return Regex.Replace(
        code,
        usingPattern,
        match =>
        {
          string key = match.Groups["ns"].Value;
          string suffix = match.Groups["suffix"].Value;

          if (!map.TryGetValue(key, out var replacements))
            return match.Value;

          var addedUsings = new List<string>();
          // A key mapped to several namespaces expands into several directives joined by \r\n. For
          // example, replacements A and B with suffix .Document give "using A.Document;\r\nusing
          // B.Document;".
          foreach (string replacement in replacements)
          {
            string finalNamespace = replacement + suffix;
            if (existingUsings.Add(finalNamespace))
              addedUsings.Add("using " + finalNamespace + ";");
          }

          // If every target already exists, the whole match is dropped, including any newline it
          // consumed at its start, so the old directive's line disappears.
          if (addedUsings.Count == 0)
            return string.Empty;

          return match.Groups[1].Value + string.Join("\r\n", addedUsings);
        },
        RegexOptions.Multiline);
    }
  }
}
