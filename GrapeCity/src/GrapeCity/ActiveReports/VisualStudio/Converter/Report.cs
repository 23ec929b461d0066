/*
 * Converts one report item of a Visual Studio project (a layout file with optional code-behind, or
 * a report written purely in code) and offers static checks that decide whether project items need
 * converting. The checks read RESX XML for GrapeCity.ActiveReports references, walk the EnvDTE
 * code model comparing base class names against CodeProcessor name lists, and scan file text with
 * regexes or substring searches. CreateReport picks a language subclass, and Modify closes open
 * editors before calling ModifyImpl. For .RPX files, ModifyImpl regenerates the code-behind
 * through the abstract methods, then either replaces the layout with a code file plus .resx or
 * rewrites the layout in place. For other files it edits code elements and child RESX files,
 * renaming picture properties in both. _rpxItem, _rpxFileName, _codeItem and _codeFileName are
 * shared state, and replacing the layout reassigns all four, so later steps see the new code file
 * as the main item.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.ComponentModel.Design.Serialization;
    using System.Collections.Generic;
    using System.Collections;
    using System.Linq;
    using System.Xml;
    using System.Text.RegularExpressions;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    using EnvDTE;
    using EnvDTE80;

    using GrapeCity.ActiveReports.General;
    using GrapeCity.ActiveReports.VisualStudio.Converter.FileStructure;
    using GrapeCity.ActiveReports.VisualStudio.Converter.UI;
    using GrapeCity.ActiveReports.VisualStudio.Tools;
    using GrapeCity.ActiveReports.VisualStudio.WebSite;
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Implements conversion of the report.
    /// </summary>
    public abstract class Report : IConvertableProjectItem, IDisposable
    {
        /// <summary>
        /// Containing project of the main item, captured once in the constructor; used to read
        /// DefaultNamespace, add files and find or create App_GlobalResources.
        /// </summary>
        private readonly Project _project;
        /// <summary>
        /// Encoding for every file this class writes: the rewritten layout, generated code,
        /// converted RESX and the resource file written by GetResourceFile.
        /// </summary>
        private readonly Encoding _encodingToWrite;
        /// <summary>
        /// True when the caller requests replacement or ForceReportReplacement finds an existing
        /// .RPX plus .CS/.VB pair; the CreateReport overload can only switch it on, never off.
        /// </summary>
        private bool _replaceRpxReports;
        /// <summary>
        /// Main item being converted; after ReplaceRpxReport it refers to the newly added code file
        /// item instead of the deleted layout.
        /// </summary>
        private ProjectItem _rpxItem;
        /// <summary>
        /// File name of the main item; its extension selects the branch in ModifyImpl, and
        /// ReplaceRpxReport reassigns it to the generated code file.
        /// </summary>
        private string _rpxFileName;
        /// <summary>
        /// Code-behind item: the first child found by the constructor, or the item passed to the
        /// CreateReport overload; set to null once ReplaceRpxReport deletes it.
        /// </summary>
        private ProjectItem _codeItem;
        /// <summary>
        /// Path of the code-behind file; may be null or empty when the report has no child items,
        /// which makes GetCodeBehind generate code instead of reading it.
        /// </summary>
        private string _codeFileName;

        /// <summary>
        /// Services handed to the DesignerHost in UpdateRpx when the layout is loaded for in-place
        /// rewriting.
        /// </summary>
        private readonly ServiceContainer _serviceContainer;
        /// <summary>
        /// Used only by ShowMessageBox; may be null, in which case nothing is shown.
        /// </summary>
        private readonly IUIService _uiService;
        /// <summary>
        /// Computed once from the main item; when true, generated resources go under the project's
        /// App_GlobalResources folder instead of beside the report.
        /// </summary>
        private readonly bool _vsWebProject;

        /// <summary>
        /// Generates the InitializeComponent code of the report.
        /// </summary>
        /// <param name="resxData">output value of resource data.</param>
        /// <param name="memberVariables">output value of member variable declarations.</param>
        /// <returns>Generated code.</returns>
        protected abstract string GetInintializedComponentText(Encoding encodingToWrite, string rpxFileName, string codeFileName, bool hasDataSource, string dsTypeName, bool getMemberVariables, out byte[] resxData, out string memberVariables);

        /// <summary>
        /// Replaces class names in functions like InitializeReport.
        /// </summary>
        /// <param name="code">Old code.</param>
        /// <param name="replaceText">New code.</param>
        /// <param name="assemblyAlias">AR assembly alias.</param>
        /// <returns>New code.</returns>
        protected abstract string ReplaceClassNamesInFunctionText(string code, string replaceText, string assemblyAlias);

        /// <summary>
        /// Replaces class name.
        /// </summary>
        /// <param name="code">Old code.</param>
        /// <param name="className">Old class name.</param>
        /// <returns>New code.</returns>
        protected abstract string ReplaceClassName(string code, string className);

        /// <summary>
        /// Finds class name.
        /// </summary>
        /// <param name="code">Code.</param>
        /// <returns>Old class name.</returns>
        protected abstract string FindClassName(string code);

        /// <summary>
        /// Gets inner text of InitializeComponent function.
        /// </summary>
        /// <param name="text">Function name.</param>
        /// <returns>Function code.</returns>
        protected abstract string GetInintializedComponentInnerText(string text);

        /// <summary>
        /// Generates default structure for the code behind file.
        /// </summary>
        /// <param name="encoding">Encoding of code behind file.</param>
        /// <param name="rpxFileName">Path to rpx file.</param>
        /// <param name="nameSpace">Namespace of code file.</param>
        /// <param name="code">Output code behind code.</param>
        /// <returns>Path of code behind file.</returns>
        protected abstract string GenDefaultCodeFile(Encoding encoding, string rpxFileName, string nameSpace, out string code);

        /// <summary>
        /// Finds events in old code.
        /// </summary>
        /// <param name="oldCode">Source code.</param>
        /// <returns>Old class events.</returns>
        protected abstract string FindEventsInOldCode(string oldCode);

        /// <summary>
        /// Writes log message to console.
        /// </summary>
        /// <param name="message">Log message.</param>
        [Conditional("NUNIT")]
        private static void Log(string message)
        {
            // The Conditional attribute removes every call to Log, including evaluation of its
            // argument, unless the NUNIT symbol is defined at compile time.
            Console.WriteLine(message);
        }

        /// <summary>
        /// Returns true when a child RESX of the item references GrapeCity.ActiveReports in a data
        /// type or assembly alias; the first child ending in .RESX decides the result, and items
        /// without such a child return false.
        /// </summary>
        internal static bool ContainsResourceToConvert(ProjectItem projectItem)
        {
            // Items without a sub-item collection cannot own a RESX file.
            if (projectItem.ProjectItems == null)
            {
                return false;
            }

            foreach (ProjectItem item in projectItem.ProjectItems)
            {
                var fileName = item.FileNames[0];
                // Case-insensitive extension test, so "Report1.resx" and "REPORT1.RESX" both
                // qualify.
                if (fileName.EndsWith(".RESX", StringComparison.InvariantCultureIgnoreCase))
                {
                    var resXDocument = new XmlDocument();
                    // FileShare.Read lets the file be read while other readers keep it open.
                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (var input = ARReportConverter.CreateStreamReader(stream, null))
                    {
                        resXDocument.Load(input);
                        var doc = resXDocument.DocumentElement;
                        // A document with no root element cannot contain the searched nodes.
                        if (doc == null)
                        {
                            return false;
                        }
                        // contains() matches anywhere in the attribute, e.g.
                        // type="GrapeCity.ActiveReports.SectionReportModel.Picture,
                        // GrapeCity.ActiveReports" matches; the return inside the loop means later
                        // RESX children are never inspected.
                        return doc.SelectSingleNode("//data[contains(@type,'GrapeCity.ActiveReports')]") != null ||
                               doc.SelectSingleNode("//assembly[contains(@alias,'GrapeCity.ActiveReports')]") != null;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Decides code-based conversion only against CodeProcessor.Ar7ClassNamesNeedConvert; the
        /// first top-level element that is a class or namespace fixes the answer, while other
        /// element kinds such as imports are passed over.
        /// </summary>
        internal static bool IsCodeBased(ProjectItem projectItem)
        {
            if (projectItem == null) return false;
            // Items without a code model, such as non-code files, are not code-based.
            if (!HasCodeModel(projectItem)) return false;
            foreach (CodeElement element in projectItem.FileCodeModel.CodeElements)
            {
                switch (element.Kind)
                {
                    case vsCMElement.vsCMElementClass:
                        return ContainsReportNameToConvert(element as CodeClass2, true, CodeProcessor.Ar7ClassNamesNeedConvert);
                    case vsCMElement.vsCMElementNamespace:
                        // For a namespace, any direct child class whose own or one-level-deeper
                        // base matches is enough; nested namespaces cast to null and count as no
                        // match.
                        return element.Children.Cast<CodeElement>().Any(x => ContainsReportNameToConvert(x as CodeClass2, true, CodeProcessor.Ar7ClassNamesNeedConvert));
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike IsCodeBased, a non-matching class or namespace does not end the search; every
        /// top-level element is tried until one class needs conversion.
        /// </summary>
        internal static bool ContainsReportToConvert(ProjectItem projectItem)
        {
            if (!HasCodeModel(projectItem)) return false;
            foreach (CodeElement element in projectItem.FileCodeModel.CodeElements)
            {
                switch (element.Kind)
                {
                    case vsCMElement.vsCMElementClass:
                        if (ContainsReportToConvert(element as CodeClass2))
                        {
                            return true;
                        }
                        break;
                    case vsCMElement.vsCMElementNamespace:
                        // Only direct children are examined, so a class inside a nested namespace
                        // is never reached.
                        foreach (CodeElement childElement in element.Children)
                        {
                            if (ContainsReportToConvert(childElement as CodeClass2))
                            {
                                return true;
                            }
                        }
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// A class needs conversion if any of four tests passes, tried in this order: base names in
        /// ArClassNamesNeedConvert, base names in Ar7ClassNamesNeedConvert, implicit corner-radius
        /// assignments in its files, then the text "ImageData" in its files; the last two read
        /// every partial file from disk.
        /// </summary>
        private static bool ContainsReportToConvert(CodeClass2 codeClass)
        {
            if (codeClass == null)
            {
                return false;
            }

            if (ContainsReportNameToConvert(codeClass, true, CodeProcessor.ArClassNamesNeedConvert))
            {
                return true;
            }

            if (ContainsReportNameToConvert(codeClass, true, CodeProcessor.Ar7ClassNamesNeedConvert)) return true;
            if (ContainsReportImplicitAssignments(codeClass)) return true;
            if (ContainsImageData(codeClass)) return true;
            return false;
        }

        /// <summary>
        /// Checks the class's direct bases by name, then, only when checkBaseClass is true,
        /// recurses one level into each base class and each nested class with checkBaseClass false,
        /// so recursion never goes deeper than one step. Example: for class A : B where B : Base,
        /// with Base in names, A's base "B" fails, then B is checked without further recursion and
        /// its base "Base" matches.
        /// </summary>
        private static bool ContainsReportNameToConvert(CodeClass2 codeClass, bool checkBaseClass, string[] names)
        {
            if (codeClass == null)
            {
                return false;
            }

            foreach (CodeElement baseCodeClass in codeClass.Bases)
            {
                // Comparison is by simple Name and case-insensitive, handled by IsReportClassName.
                if (IsReportClassName(baseCodeClass.Name, names))
                {
                    return true;
                }

                // Bases that are not classes in the code model cast to null and return false.
                if (checkBaseClass && ContainsReportNameToConvert(baseCodeClass as CodeClass2, false, names))
                {
                    return true;
                }
            }

            if (checkBaseClass)
            {
                // Non-class children such as methods and fields cast to null and are skipped by
                // the null check.
                foreach (CodeElement item in codeClass.Children)
                {
                    if (ContainsReportNameToConvert(item as CodeClass2, false, names))
                    {
                        return true;
                    }
                }
            }

            ProjectItem item2 = null;
            // Reading ProjectItem from the code model can throw; any exception is taken to mean
            // there is no file to inspect.
            try
            {
                item2 = codeClass.ProjectItem;
            }
            catch (Exception)
            {
                return false;
            }

            if (item2 != null)
            {
                try
                {
                    // The text-scanning fallback runs only when the containing project's Kind
                    // equals this GUID, and it runs at every recursion level, including for bases
                    // and nested classes.
                    if (item2.ContainingProject.Kind == "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}"
                        && ContainsReportToConvertVbWorkaround(codeClass))
                    {
                        return true;
                    }
                }
                catch (COMException) { }
                catch (System.Security.SecurityException) { }
                catch (System.IO.IOException) { }
            }

            return false;
        }

        /// <summary>
        /// Plain, case-sensitive substring search across the files of every partial part, so
        /// "ImageData" in a comment or string also counts; files that fail with IOException are
        /// skipped.
        /// </summary>
        private static bool ContainsImageData(CodeClass2 codeClass)
        {
            foreach (var codeElement in codeClass.Parts.OfType<CodeElement>().Where(p => p.ProjectItem != null))
            {
                string codeFileName = codeElement.ProjectItem.FileNames[0];
                string content;
                try
                {
                    // Each file is decoded with the encoding GetEncodingForFile picks for it, so
                    // reading and rewriting use matching encodings.
                    content = File.ReadAllText(codeFileName, ARReportConverter.GetEncodingForFile(codeFileName, false));
                }
                catch (IOException) { continue; }
                if (content.Contains("ImageData")) return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when any key regex of
        /// ScriptUpdater.RegexToMatchCornersRadiusImplicitAssignment matches the text of any part's
        /// file; the replacement values of that collection are not used here.
        /// </summary>
        private static bool ContainsReportImplicitAssignments(CodeClass2 codeClass)
        {
            foreach (var codeElement in codeClass.Parts.OfType<CodeElement>().Where(p => p.ProjectItem != null))
            {
                string codeFileName = codeElement.ProjectItem.FileNames[0];
                string content;
                try
                {
                    content = File.ReadAllText(codeFileName, ARReportConverter.GetEncodingForFile(codeFileName, false));
                }
                catch (IOException)
                {
                    continue;
                }
                // Each regex is tried against the whole file text; one match in any file is
                // enough.
                foreach (var regexWithReplacement in ScriptUpdater.RegexToMatchCornersRadiusImplicitAssignment)
                {
                    if (regexWithReplacement.Key.Matches(content).Count > 0) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Text-based fallback for the code model: searches each part's lines between the element's
        /// start and end points for an Inherits clause naming a class from ArClassNamesNeedConvert.
        /// </summary>
        private static bool ContainsReportToConvertVbWorkaround(CodeClass2 codeClass)
        {
            // Builds one alternation from the name list with dots escaped; for names "A.B" and "C"
            // the pattern is \bInherits\s+(A\.B|C).
            var inheritsRegex = new Regex(@"\bInherits\s+(" + string.Join("|", CodeProcessor.ArClassNamesNeedConvert).Replace(".", "\\.") + ")");
            foreach (var codeElement in codeClass.Parts.OfType<CodeElement>().Where(p => p.ProjectItem != null))
            {
                string codeFileName = codeElement.ProjectItem.FileNames[0];
                string[] codeFile;
                try
                {
                    codeFile = File.ReadAllLines(codeFileName, ARReportConverter.GetEncodingForFile(codeFileName, false));
                }
                catch (IOException) { continue; }
                // Start and end lines come from the code model and are used directly as indexes
                // into the array of lines read from disk.
                var startLine = codeElement.StartPoint.Line;
                var endLine = codeElement.EndPoint.Line;
                // The bound on codeFile.Length stops the loop if the element's end line lies past
                // the last line read.
                for (var lineNumber = startLine; lineNumber <= endLine && lineNumber < codeFile.Length; lineNumber++)
                {
                    var line = codeFile[lineNumber];
                    if (inheritsRegex.Matches(line).Count > 0) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calls func up to `times` times and returns its first result; a COMException causes a 150
        /// ms sleep and a message pump before the next attempt, other exceptions propagate, and if
        /// every attempt fails default(T) is returned (false for bool). Example: times = 2 gives at
        /// most two calls and about 300 ms of waiting.
        /// </summary>
        private static T WithRetries<T>(int times, Func<T> func)
        {
            for (var i = 0; i < times; i++)
            {
                try
                {
                    return func();
                }
                catch (COMException) { }
                Thread.Sleep(150);
                // Processes pending window messages on the calling thread between attempts.
                Application.DoEvents();
            }
            return default(T);
        }

        /// <summary>
        /// Null items and items whose FileCodeModel is null have no code model; two failed COM
        /// attempts also yield false through WithRetries.
        /// </summary>
        private static bool HasCodeModel(ProjectItem projectItem)
        {
            if (projectItem == null) return false;
            return WithRetries(2, () => projectItem.FileCodeModel != null);
        }

        /// <summary>
        /// Case-insensitive linear search; an empty list or a null className returns false.
        /// </summary>
        private static bool IsReportClassName(string className, string[] names)
        {
            foreach (string possibleClassName in names)
            {
                if (possibleClassName.Equals(className, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Converts a report defined purely in code. Order: rewrite the main item's functions with
        /// ScriptUpdater.RegexToMatchAR3, run the processor on the main item, then convert each
        /// child RESX and run the processor on each other child, and finally rewrite code
        /// statements for picture properties renamed in those RESX files.
        /// </summary>
        private void ModifyCodeBasedReport(CodeProcessor codeProcessor, ProcessingMode processingMode)
        {
            // Without a code model nothing is converted, not even the child items.
            if (_rpxItem.FileCodeModel == null)
            {
                return;
            }

            var codeAlias = codeProcessor.GetAssemblyAlias(_rpxItem);

            // ModifyCodeElement recurses through namespaces and classes, so every function in the
            // file is rewritten.
            foreach (CodeElement element in _rpxItem.FileCodeModel.CodeElements)
            {
                ModifyCodeElement(element, codeAlias, ScriptUpdater.RegexToMatchAR3);
            }

            codeProcessor.ModifyCode(_rpxItem, processingMode);
            if (_rpxItem.ProjectItems != null)
            {
                // One dictionary is shared by all RESX children, so renames found in any of them
                // are applied to the main item and every child code item.
                var replacedPictureProperties = new Dictionary<string, string>();
                foreach (ProjectItem item in _rpxItem.ProjectItems)
                {
                    var fileName = item.FileNames[0];
                    if (fileName.EndsWith(".RESX", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ConvertResxFile(fileName, _encodingToWrite, replacedPictureProperties);
                    }
                    else
                    {
                        codeProcessor.ModifyCode(item, processingMode);
                    }
                }
                // Code rewriting runs only when at least one ImageData or ImageBytes entry was
                // renamed.
                if (replacedPictureProperties.Count > 0)
                {
                    ReplacePictureImageDataInCode(codeAlias, replacedPictureProperties);
                }
            }
        }

        /// <summary>
        /// Loads the RESX, converts every second-level node (the children of each top-level node,
        /// e.g. each &lt;data&gt; or &lt;assembly&gt; under &lt;root&gt;), then saves over the same
        /// path with outEncoding. Renamed picture entries are added to replacedPictureProperties
        /// for the caller.
        /// </summary>
        internal static void ConvertResxFile(string filePath, Encoding outEncoding, Dictionary<string, string> replacedPictureProperties)
        {
            var document = new XmlDocument();

            // Shared across all converted elements, so a prefix found on one element is also
            // renamed on the siblings after it.
            var badXmlPrefixes = new HashSet<string>();

            using (var stream = File.OpenRead(filePath))
            using (var sr = ARReportConverter.CreateStreamReader(stream, null))
                document.Load(sr);
            // document.ChildNodes also yields the XML declaration and comments, whose empty child
            // lists add no work.
            foreach (XmlNode xmlElement in document.ChildNodes)
            {
                foreach (XmlNode dataXmlElement in xmlElement.ChildNodes)
                {
                    ConvertResxElement(document, dataXmlElement, replacedPictureProperties, badXmlPrefixes);
                }
            }

            var fileName = filePath;
            // Only the encoding is set; other writer settings keep their defaults.
            var settings = new XmlWriterSettings { Encoding = outEncoding };
            using (var writer = XmlHelper.CreateXmlWriter(fileName, settings))
            {
                document.Save(writer);
            }
        }

        /// <summary>
        /// Applies a series of independent rewrites to one RESX node, so several can hit the same
        /// node; after an .ImageData or .ImageBytes rewrite all other attributes are gone, so the
        /// type-attribute step below no longer applies to it.
        /// </summary>
        private static void ConvertResxElement(XmlDocument doc, XmlNode element, Dictionary<string, string> replacedPictureProperties, HashSet<string> badXmlPrefixes)
        {
            if (element.Attributes != null)
            {
                var xmlNamespaceAttribute = element.Attributes.Cast<XmlAttribute>().FirstOrDefault(attr => attr.Value == "http://www.w3.org/XML/1998/namespace");
                if (xmlNamespaceAttribute != null && xmlNamespaceAttribute.Prefix == "xmlns")
                {
                    badXmlPrefixes.Add(xmlNamespaceAttribute.LocalName);
                    element.Attributes.Remove(xmlNamespaceAttribute);
                }
                // Attributes using a recorded prefix are moved to the reserved "xml" prefix, so
                // x:space becomes xml:space; ToList materialises the matches before ForEach runs.
                element.Attributes.Cast<XmlAttribute>().Where(x => badXmlPrefixes.Contains(x.Prefix)).ToList().ForEach(x => x.Prefix = "xml");
            }

            if (element.Name == "data" && element.Attributes != null && element.Attributes["name"] != null && element.Attributes["name"].Value == "$this.Script")
            {
                // The embedded report script is passed through the same ScriptUpdater used for
                // layout files in UpdateRpx.
                element.InnerText = ScriptUpdater.UpdateScript(element.InnerText);
            }

            // Picture data entries are renamed and re-encoded; the dictionary records old to new
            // name, e.g. "picture1.ImageData" maps to "picture1.ImageBase64String".
            if (element.Name == "data" && element.Attributes != null && element.Attributes["name"] != null &&
                element.Attributes["name"].Value != null && element.Attributes["name"].Value.EndsWith(".ImageData"))
            {
                var oldName = element.Attributes["name"].Value;
                ReplacePictureImageDataInResx(element, doc, oldName);
                replacedPictureProperties[oldName] = oldName.Replace(".ImageData", ".ImageBase64String");
            }

            // Raw byte entries get the same rename to ImageBase64String but keep their bytes
            // unchanged.
            if (element.Name == "data" && element.Attributes != null && element.Attributes["name"] != null &&
                element.Attributes["name"].Value != null && element.Attributes["name"].Value.EndsWith(".ImageBytes"))
            {
                var oldName = element.Attributes["name"].Value;
                ReplacePictureImageBytesInResx(element, doc, oldName);
                replacedPictureProperties[oldName] = oldName.Replace(".ImageBytes", ".ImageBase64String");
            }

            if (element.Name == "data" && element.Attributes != null && element.Attributes["name"] != null &&
                element.Attributes["name"].Value != null && element.Attributes["name"].Value.EndsWith(".RTF"))
            {
                // Rich text content is filtered so it holds only characters allowed in XML.
                element.InnerText = StripInvalidXMLCharacters(element.InnerText);
            }

            if (element.Name == "assembly" && element.Attributes != null && element.Attributes["alias"] != null)
            {
                // The alias goes through ConvertProjectTask.MapAssembly, and a name attribute is
                // created if missing and set to GetFullName of the mapped alias.
                element.Attributes["alias"].Value = ConvertProjectTask.MapAssembly(element.Attributes["alias"].Value);
                if (element.Attributes["name"] == null)
                {
                    element.Attributes.Append(doc.CreateAttribute("name"));
                }
                element.Attributes["name"].Value = GetFullName(element.Attributes["alias"].Value);
            }

            if (element.Name == "data" && element.Attributes != null &&
                element.Attributes["type"] != null)
            {
                // Type values of the form "TypeName, AssemblyName" get the assembly part mapped,
                // e.g. "System.IO.MemoryStream, mscorlib" becomes "System.IO.MemoryStream, " +
                // MapAssembly("mscorlib").
                var value = element.Attributes["type"].Value;
                var values = value.Split(',');
                // Fully qualified type strings with Version, Culture or PublicKeyToken split into
                // more than two parts and are left as they are.
                if (values.Length == 2)
                {
                    var newName = ConvertProjectTask.MapAssembly(values[1].Trim());
                    element.Attributes["type"].Value = values[0].Trim() + ", " + newName;
                }
            }
        }

        /// <summary>
        /// Keeps tab, line feed, carriage return and characters in the listed ranges, dropping all
        /// others such as control characters below 0x20; null or empty input returns an empty
        /// string.
        /// </summary>
        private static string StripInvalidXMLCharacters(string s)
        {
            if (String.IsNullOrEmpty(s)) return String.Empty;

            // Capacity and maximum capacity equal the input length, which is enough because the
            // output is never longer than the input.
            StringBuilder result = new StringBuilder(s.Length, s.Length);

            foreach (char ch in s.ToCharArray())
                if ((ch == 0x9) || (ch == 0xA) || (ch == 0xD) ||
                    ((ch >= 0x20) && (ch <= 0xD7FF)) ||
                    ((ch >= 0xE000) && (ch <= 0xFFFD)) ||
                    ((ch >= 0x10000) && (ch <= 0x10FFFF)))
                    result.Append(ch);

            return result.ToString();
        }


        /// <summary>
        /// Decodes the value child's base64 text after stripping spaces, tabs and line breaks,
        /// deserializes it as a MemoryStream through MemoryStreamBinder, then replaces all
        /// attributes with a single name attribute ending in .ImageBase64String and the value with
        /// the stream bytes from offset 5 onward.
        /// </summary>
        private static void ReplacePictureImageDataInResx(XmlNode elem, XmlDocument doc, string oldName)
        {
            var base64OfImage = elem.FirstChild.InnerText.Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
            MemoryStream ms;
            try
            {
                // The binder admits only MemoryStream, so any other serialized type fails here and
                // falls through to the catch.
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new MemoryStreamBinder() };
                ms = (MemoryStream)formatter.Deserialize(new MemoryStream(Convert.FromBase64String(base64OfImage)));
            }
            catch
            {
                // On any failure five zero bytes are used, so skipping five bytes below leaves an
                // empty base64 string.
                ms = new MemoryStream(new byte[] { 0, 0, 0, 0, 0 });
            }

            // ToList copies the attributes first so the collection can be changed while looping;
            // type and mimetype are dropped along with the old name.
            foreach (var attr in elem.Attributes.Cast<XmlAttribute>().ToList())
            {
                elem.Attributes.Remove(attr);
            }
            var newAttr = doc.CreateAttribute("name");
            newAttr.Value = oldName.Replace(".ImageData", ".ImageBase64String");
            elem.Attributes.Append(newAttr);
            // new Base64FormattingOptions() is the None value, so the base64 is written on one
            // line without inserted breaks.
            elem.FirstChild.InnerText = Convert.ToBase64String(ms.ToArray(), 5, (int)ms.Length - 5, new Base64FormattingOptions());
        }

        /// <summary>
        /// Like the ImageData case but with no deserialization: the decoded bytes are written back
        /// whole, and text that does not decode becomes an empty value.
        /// </summary>
        private static void ReplacePictureImageBytesInResx(XmlNode elem, XmlDocument doc, string oldName)
        {
            var base64OfImage = elem.FirstChild.InnerText.Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
            byte[] image;
            try
            {
                image = Convert.FromBase64String(base64OfImage);
            }
            catch
            {
                image = new byte[0];
            }
            foreach (var attr in elem.Attributes.Cast<XmlAttribute>().ToList())
            {
                elem.Attributes.Remove(attr);
            }
            var newAttr = doc.CreateAttribute("name");
            newAttr.Value = oldName.Replace(".ImageBytes", ".ImageBase64String");
            elem.Attributes.Append(newAttr);
            elem.FirstChild.InnerText = Convert.ToBase64String(image, 0, image.Length, new Base64FormattingOptions());
        }

        /// <summary>
        /// Builds four regexes per renamed property, a C# Stream cast, a C# byte[] cast, a VB CType
        /// to Stream and a VB CType to Byte(), each replacing the resource load with a GetString
        /// assignment to the new name. Example: this.picture1.ImageData =
        /// ((System.IO.Stream)(resources.GetObject("picture1.ImageData"))); becomes
        /// this.picture1.ImageBase64String = resources.GetString("picture1.ImageBase64String");
        /// </summary>
        private void ReplacePictureImageDataInCode(string codeAlias, IDictionary<string, string> replacedPictureProperties)
        {
            // Regex keys compare by reference, so adding patterns with identical text never
            // collides.
            var regexes = new Dictionary<Regex, string>();
            foreach (var kvp in replacedPictureProperties)
            {
                var regex = new Regex(@"this."
                                      + kvp.Key +
                                      @"(\s*)" +
                                      @"(=)(\s*)" +
                                      @"(\()(\(*)(System.IO.Stream)(\))(\)*)(\(*)" +
                                      @"(resources.GetObject)(\()(\" +
                                      @""")" + kvp.Key +
                                      @"(\" +
                                      @""")(\))(\)*)(\;)",
                                      RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
                regexes.Add(regex,
                            @"this." + kvp.Value +
                            @" = resources.GetString(""" + kvp.Value + @""");");
                var regex2 = new Regex(@"this."
                                       + kvp.Key +
                                       @"(\s*)" +
                                       @"(=)(\s*)" +
                                       @"(\()(\(*)((System.)*Byte\[\])(\))(\)*)(\(*)" +
                                       @"(resources.GetObject)(\()(\" +
                                       @""")" + kvp.Key +
                                       @"(\" +
                                       @""")(\))(\)*)(\;)",
                                       RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
                regexes.Add(regex2,
                            @"this." + kvp.Value +
                            @" = resources.GetString(""" + kvp.Value + @""");");
                // VB example: Me.picture1.ImageData =
                // CType(resources.GetObject("picture1.ImageData"), System.IO.Stream) becomes
                // Me.picture1.ImageBase64String =
                // resources.GetString("picture1.ImageBase64String").
                var regex3 = new Regex("Me." + kvp.Key + @"(\s*)" +
                                @"(=)(\s*)" +
                                @"(\(*)" +
                                @"(CType)(\()" +
                                @"(resources.GetObject)(\()" +
                                @"(\" + @""")" + kvp.Key + @"(\" +
                                @""")(\))" + @"(\s*)" +
                                @"(\,)(\s*)" + @"(System.IO.Stream)(\))(\)*)",
                                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
                regexes.Add(regex3,
                            @"Me." + kvp.Value +
                            @" = resources.GetString(""" + kvp.Value + @""")");
                var regex4 = new Regex("Me." + kvp.Key + @"(\s*)" +
                                @"(=)(\s*)" +
                                @"(\(*)" +
                                @"(CType)(\()" +
                                @"(resources.GetObject)(\()" +
                                @"(\" + @""")" + kvp.Key + @"(\" +
                                @""")(\))" + @"(\s*)" +
                                @"(\,)(\s*)" + @"((System.)*Byte\(\))(\))(\)*)",
                                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
                regexes.Add(regex4,
                            @"Me." + kvp.Value +
                            @" = resources.GetString(""" + kvp.Value + @""")");
            }

            // Child items are rewritten before the main item; the caller only gets here after
            // confirming ProjectItems is not null.
            foreach (ProjectItem item in _rpxItem.ProjectItems)
            {
                ReplacePictureImageDataInCodeItem(item, codeAlias, regexes);
            }
            ReplacePictureImageDataInCodeItem(_rpxItem, codeAlias, regexes);
        }

        /// <summary>
        /// Items with no code model are skipped; otherwise every function reached through
        /// namespaces and classes is rewritten.
        /// </summary>
        private void ReplacePictureImageDataInCodeItem(ProjectItem projectItem, string codeAlias, Dictionary<Regex, string> regexes)
        {
            var fileCodeModel = projectItem.FileCodeModel;
            if (fileCodeModel == null) return;
            foreach (CodeElement element in fileCodeModel.CodeElements)
            {
                ModifyCodeElement(element, codeAlias, regexes);
            }
        }

        /// <summary>
        /// Gets a full assembly name for the passed reference name.
        /// </summary>
        /// <param name="referenceName">reference name of an assembly .</param>
        /// <returns>the full name of an assembly.</returns>
        private static string GetFullName(string referenceName)
        {
            // Only an assembly loaded from the global assembly cache has its full display name
            // used; otherwise, or if reading FullName throws, the reference name is returned
            // unchanged.
            Assembly asm = LoadAssembly(referenceName, null);
            if (asm != null && asm.GlobalAssemblyCache)
            {
                try
                {
                    return asm.FullName;
                }
                catch { }
            }
            return referenceName;
        }

        /// <summary>
        /// Loads the given assembly.
        /// </summary>
        /// <param name="referenceName">Reference name of assembly.</param>
        /// <param name="fullPath">Full path of assembly.</param>
        /// <returns>Loaded assembly.</returns>
        private static Assembly LoadAssembly(string referenceName, string fullPath)
        {
            // Fallback loader by partial name; I/O and bad-image failures give null instead of
            // throwing.
            Func<Assembly> LoadWithPartialName = () =>
            {
                try { return Assembly.LoadWithPartialName(referenceName); } catch (IOException) { } catch (BadImageFormatException) { }
                return null;
            };
            // First tries Assembly.Load with the full name from AssemblyNames.GetAssemblyFullName
            // and falls back to partial-name loading on I/O or bad-image errors; other exceptions
            // propagate.
            Func<Assembly> loadReferencedAssembly = () =>
            {
                try
                {
                    return Assembly.Load(AssemblyNames.GetAssemblyFullName(referenceName));
                }
                catch (IOException)
                {
                    return LoadWithPartialName();
                }
                catch (BadImageFormatException)
                {
                    return LoadWithPartialName();
                }
            };

            // A missing or empty path, as in the call from GetFullName, goes straight to
            // name-based loading.
            if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
            {
                return loadReferencedAssembly();
            }
            else
            {
                try
                {
                    // A path load that fails with I/O or bad-image errors also falls back to
                    // name-based loading.
                    return Assembly.LoadFrom(fullPath);
                }
                catch (IOException)
                {
                    return loadReferencedAssembly();
                }
                catch (BadImageFormatException)
                {
                    return loadReferencedAssembly();
                }
            }
        }

        /// <summary>
        /// Walks namespaces and classes recursively and rewrites each function's full text, from
        /// start point to end point, with ScriptUpdater.RegexMatchAndReplace; properties, variables
        /// and other element kinds are left alone.
        /// </summary>
        private static void ModifyCodeElement(CodeElement codeElement, string assemblyAlias, IDictionary<Regex, string> regexes)
        {
            switch (codeElement.Kind)
            {
                case vsCMElement.vsCMElementNamespace:
                    foreach (CodeElement childElement in codeElement.Children)
                    {
                        ModifyCodeElement(childElement, assemblyAlias, regexes);
                    }
                    break;
                case vsCMElement.vsCMElementClass:
                    foreach (CodeElement childElement in codeElement.Children)
                    {
                        ModifyCodeElement(childElement, assemblyAlias, regexes);
                    }
                    break;
                case vsCMElement.vsCMElementFunction:
                    CodeFunction2 func = codeElement as CodeFunction2;
                    EditPoint2 startFuncEditPoint = func.StartPoint.CreateEditPoint() as EditPoint2;
                    EditPoint2 endFuncEditPoint = func.EndPoint.CreateEditPoint() as EditPoint2;
                    // The text from the function's start point to its end point includes the
                    // signature and body.
                    string funcContent = startFuncEditPoint.GetText(func.EndPoint);
                    funcContent = ScriptUpdater.RegexMatchAndReplace(funcContent, regexes, null);
                    // The text is replaced even when no regex matched, and the autoformat option
                    // lets the editor reformat the replaced range.
                    startFuncEditPoint.ReplaceText(endFuncEditPoint, funcContent, (int)vsEPReplaceTextOptions.vsEPReplaceTextAutoformat);
                    break;
                case vsCMElement.vsCMElementProperty:
                    break;
                case vsCMElement.vsCMElementVariable:
                    break;
            }
        }

        /// <summary>
        /// Creates a new report object.
        /// </summary>
        /// <param name="rpxItem">ProjectItem of Rpx type.</param>
        /// <param name="replaceRpxReports">If true the rpx file will be replaced with rdlx file.</param>
        /// <param name="svc">ServiceContainer object.</param>
        /// <param name="uiService">UIService object.</param>
        /// <param name="encodingToWrite">Encoding of rpx and code object.</param>
        /// <returns>New created Report object.</returns>
        public static Report CreateReport(ProjectItem rpxItem, bool replaceRpxReports, ServiceContainer svc, IUIService uiService, Encoding encodingToWrite)
        {
            // The project language GUID selects the subclass, one value giving VBReport and the
            // other CSharpReport; any other language throws ApplicationException.
            switch (ProjectHelper.GetProjectLanguage(rpxItem.ContainingProject))
            {
                case "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}":
                    return new VBReport(rpxItem, replaceRpxReports, svc, uiService, encodingToWrite);
                case "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}":
                    return new CSharpReport(rpxItem, replaceRpxReports, svc, uiService, encodingToWrite);
                default :
                    throw new ApplicationException("Language currently not supported.");
            }
        }

        /// <summary>
        /// Creates a new report object.
        /// </summary>
        /// <param name="rpxItem">ProjectItem of Rpx type.</param>
        /// <param name="replaceRpxReports">If true the rpx file will be replaced with rdlx file.</param>
        /// <param name="codeItem">ProjectItem of code type.</param>
        /// <param name="svc">ServiceContainer object.</param>
        /// <param name="uiService">UIService object.</param>
        /// <param name="encodingToWrite">Encoding of rpx and code object.</param>
        /// <returns>New created Report object.</returns>
        public static Report CreateReport(ProjectItem rpxItem, bool replaceRpxReports, ProjectItem codeItem, ServiceContainer svc, IUIService uiService, Encoding encodingToWrite)
        {
            // The constructor has already chosen the first child as the code item; this overload
            // then overwrites _codeItem with the given item, which may be null.
            var report = CreateReport(rpxItem, replaceRpxReports, svc, uiService, encodingToWrite);
            report._codeItem = codeItem;
            if (codeItem != null)
            {
                // With an explicit code file the forced-replacement check is repeated for that
                // file; |= means the flag can only turn on.
                report._codeFileName = codeItem.FileNames[0];
                report._replaceRpxReports |= report.ForceReportReplacement();
            }
            return report;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rpxItem">ProjectItem of Rpx type.</param>
        /// <param name="replaceRpxReports">If true the rpx file will be replaced with rdlx file.</param>
        /// <param name="serviceContainer">ServiceContainer object.</param>
        /// <param name="uiService">UIService object.</param>
        /// <param name="encodingToWrite">Encoding of rpx and code object.</param>
        internal Report(ProjectItem rpxItem, bool replaceRpxReports, ServiceContainer serviceContainer, IUIService uiService, Encoding encodingToWrite)
        {
            // FileNames[0] is the main file path; the web-site flag and containing project are
            // fixed for the object's lifetime.
            _rpxItem = rpxItem;
            _rpxFileName = _rpxItem.FileNames[0];
            _vsWebProject = WebProjectHelper.IsWebSiteProject(rpxItem);
            _project = _rpxItem.ContainingProject;
            _encodingToWrite = encodingToWrite;
            _uiService = uiService;

            _serviceContainer = serviceContainer;
            // try to find code file in sub-item
            if (_rpxItem.ProjectItems != null)
            {
                // Only the first child is taken as the code-behind file; the loop breaks after one
                // iteration.
                foreach (ProjectItem projectItem in _rpxItem.ProjectItems)
                {
                    _codeFileName = projectItem.FileNames[0];
                    _codeItem = projectItem;
                    break;
                }
            }
            // Replacement is forced even if the caller passed false when ForceReportReplacement
            // succeeds.
            _replaceRpxReports = replaceRpxReports || ForceReportReplacement();
        }

        private bool ForceReportReplacement()
        {
            // Example: Report1.rpx with an existing child Report1.cs forces replacement;
            // File.Exists returns false for a null code file name, so a layout with no code-behind
            // is not forced.
            var checkRpxFile = File.Exists(_rpxFileName) && _rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase);
            var codeCheckResult = File.Exists(_codeFileName) && (_codeFileName.EndsWith(".CS", StringComparison.InvariantCultureIgnoreCase) || _codeFileName.EndsWith(".VB", StringComparison.InvariantCultureIgnoreCase));
            return checkRpxFile && codeCheckResult;
        }

        #region public properties

        /// <summary>
        /// Frees memory.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The containing project.
        /// </summary>
        public Project ContainingProject { get { return _project; } }

        /// <summary>
        /// The filename of the main file.
        /// </summary>
        public string MainFile { get { return _rpxFileName; } }

        /// <summary>
        /// The code behind file.
        /// </summary>
        public IList<string> ChildFiles
        {
            get
            {
                // After ReplaceRpxReport clears _codeFileName, or when the code file is the main
                // file, there are no child files to report.
                if (_rpxFileName == _codeFileName || string.IsNullOrEmpty(_codeFileName))
                {
                    return new string[0];
                }
                return new string[] { _codeFileName };
            }
        }

        /// <summary>
        /// Does the conversion.
        /// </summary>
        public bool Modify(IConvertationContext context)
        {
            // Without a code processor for the project nothing is touched and false is returned.
            var codeProcessor = context.FindCodeProcessor(ContainingProject);
            if (codeProcessor == null) return false;

            // Open editors are closed first, with vsSaveChangesPrompt asking the user about
            // unsaved edits, so the later file rewrites work on what is on disk.
            if (_rpxItem.Document != null)
                _rpxItem.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
            if (_codeItem != null && _codeItem.Document != null)
                _codeItem.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
            // Modify always runs a full update; ProcessingMode is passed unchanged to every
            // CodeProcessor.ModifyCode call.
            ModifyImpl(codeProcessor, ProcessingMode.FullUpdate);
            return true;
        }

        /// <summary>
        /// Reads rpx file path.
        /// </summary>
        /// <returns>Rpx file path.</returns>
        public override string ToString()
        {
            // The main file path doubles as the display text; after replacement it is the new code
            // file path.
            return _rpxFileName;
        }

        /// <summary>
        /// Gets display name of rpx file.
        /// </summary>
        /// <returns>Rpx file path.</returns>
        public string GetDisplayName()
        {
            return _rpxFileName;
        }

        /// <summary>
        /// Indicates if this object should be skipped during conversion.
        /// </summary>
        public bool CanBeSkipped { get { return false; } }
        #endregion public properties

        /// <summary>
        /// Exposed so subclasses and UpdateRpx share the container given at construction.
        /// </summary>
        protected ServiceContainer ServiceContainer { get { return _serviceContainer; } }

        private void ModifyImpl(CodeProcessor codeProcessor, ProcessingMode processingMode)
        {
            // Any main file not ending in .RPX is treated as a code-based report.
            if (!_rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
            {
                ModifyCodeBasedReport(codeProcessor, processingMode);
            }
            else
            {
                string codeFile;
                // code is null when no code-behind exists and replacement is off; GetCodeBehind
                // may also produce a path for a new generated file.
                string code = GetCodeBehind(out codeFile);

                byte[] resourceFile = null;
                // Empty or null code skips code-behind regeneration, leaving resourceFile null.
                if (!string.IsNullOrEmpty(code))
                {
                    UpdateCodeBehind(codeProcessor, codeFile, ref code, out resourceFile);
                }

                // Replacement needs code; with no code-behind and replacement off, the layout is
                // rewritten in place instead.
                if (_replaceRpxReports && code != null)
                {
                    ReplaceRpxReport(codeFile, code);
                    // Must follow ReplaceRpxReport because the generated .resx is added under the
                    // new main item.
                    AddResourcesFile(resourceFile, codeFile);
                }
                else
                {
                    UpdateRpx();
                }

                // After a replacement _codeItem is null, so control reaches the else branch.
                if (_codeItem != null)
                {
                    codeProcessor.ModifyCode(_codeItem, processingMode);
                }
                else if (!_rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
                {
                    codeProcessor.ModifyCode(_rpxItem, processingMode);
                }
            }
        }

        /// <summary>
        /// Returns the code-behind text and its path. An existing file is read as is; when none
        /// exists, code is generated under the project's default namespace only if replacement is
        /// on, otherwise codeFile stays empty and null is returned.
        /// </summary>
        private string GetCodeBehind(out string codeFile)
        {
            codeFile = _codeFileName;
            string code = null;
            if (string.IsNullOrEmpty(codeFile))
            {
                // Used when the project has no DefaultNamespace property or reading it throws.
                string nameSpace = "Default";
                try
                {
                    var defaultNamespaceProperty = _project.Properties.Item("DefaultNamespace");
                    if (defaultNamespaceProperty != null)
                    {
                        // The as cast yields null if the property value is not a string.
                        nameSpace = defaultNamespaceProperty.Value as string;
                    }
                }
                catch
                {
                }

                if (_replaceRpxReports)
                {

                    codeFile = GenDefaultCodeFile(_encodingToWrite, _rpxFileName, nameSpace, out code);
                }
            }
            else
            {
                using (var fs = new FileStream(_codeFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var sr = ARReportConverter.CreateStreamReader(fs, null))
                    code = sr.ReadToEnd();
            }
            return code;
        }

        /// <summary>
        /// Writes resource data through GetResourceFile and adds the file to the project: under
        /// App_GlobalResources for web sites (only if that folder exists), otherwise as a child of
        /// the main item. Every exception is swallowed, so a failure leaves the report converted
        /// without its resources.
        /// </summary>
        private void AddResourcesFile(byte[] resourceFile, string codeFile)
        {
            try
            {
                if (resourceFile != null)
                {
                    string resourceFileName = GetResourceFile(codeFile, resourceFile);
                    // An empty name means no file was written.
                    if (resourceFileName != string.Empty)
                    {
                        if (_vsWebProject)
                        {
                            ProjectItem item = DTEHelper.GetProjectItem(_project.ProjectItems, "App_GlobalResources");

                            if (item != null)
                            {
                                item.ProjectItems.AddFromFile(resourceFileName);
                            }
                        }
                        else
                        {
                            // After ReplaceRpxReport, _rpxItem is the new code item, so the .resx
                            // nests under it.
                            _rpxItem.ProjectItems.AddFromFile(resourceFileName);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the layout into a designer host, fails with the joined loader errors or when the
        /// root is not a SectionReport, runs the script through ScriptUpdater, and saves the layout
        /// over the original file.
        /// </summary>
        private void UpdateRpx()
        {
            ConverterDesignerLoader loader = new ConverterDesignerLoader(_rpxFileName);
            DesignerHost host = new DesignerHost(ServiceContainer);
            host.LoadDocument(loader);

            if (loader.Errors.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                // Each loader error goes on its own CRLF-terminated line of the exception message.
                foreach (string error in loader.Errors)
                    sb.AppendFormat("{0}\r\n", error);
                throw new ApplicationException(sb.ToString());
            }
            SectionReport rpt = host.RootComponent as SectionReport;
            if (rpt == null)
            {
                throw new ApplicationException(string.Format(Resources.CouldNotParseRpxFile, _rpxFileName));
            }

            rpt.Script = ScriptUpdater.UpdateScript(rpt.Script);

            var fileName = _rpxFileName;
            // Entitize writes newline characters in text as character references, so line breaks
            // in the script survive the XML round trip; the file is written in the configured
            // encoding.
            var settings = new XmlWriterSettings { NewLineHandling = NewLineHandling.Entitize, Encoding = _encodingToWrite };
            using (var writer = XmlHelper.CreateXmlWriter(fileName, settings))
            {
                rpt.SaveLayout(writer);
            }
        }

        /// <summary>
        /// Deletes the old code-behind and layout items, writes the regenerated code, and adds it
        /// as the new main item. Deleting first matters because codeFile is often the same path as
        /// the deleted code-behind and is then recreated with the new text.
        /// </summary>
        private void ReplaceRpxReport(string codeFile, string code)
        {
            if (_codeItem != null)
            {
                _codeItem.Delete();
                _codeItem = null;
                _codeFileName = null;
            }
            _rpxItem.Delete();
            // With empty code no file is written, but AddFromFile below is still called with the
            // path.
            if (!string.IsNullOrEmpty(code))
            {
                // FileMode.Create truncates an existing file or creates a new one.
                using (FileStream fs = new FileStream(codeFile, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (TextWriter writer = new StreamWriter(fs, _encodingToWrite))
                    writer.Write(code);
            }
            _rpxItem = _project.ProjectItems.AddFromFile(codeFile);
            _rpxFileName = codeFile;
        }

        /// <summary>
        /// Regenerates the code-behind. It reads the data source type from a ds field, decides
        /// whether existing private field declarations already exist, gets generated
        /// InitializeComponent text and resource data from the subclass, and splices it in with
        /// ReplaceClassNamesInFunctionText. It then inserts member declarations if needed and
        /// renames the class via FindClassName and ReplaceClassName. Subclasses other than
        /// CSharpReport and VBReport get no patterns, so code is left unchanged.
        /// </summary>
        private void UpdateCodeBehind(CodeProcessor codeProcessor, string codeFile, ref string code, out byte[] resourceFile)
        {
            resourceFile = null;

            // Get data source type name.
            string dsTypeName = string.Empty;
            bool hasDataSource = false;

            Regex rdsType = null;
            if (this is CSharpReport)
            {
                // Example: "public MyDataSet ds = null;" gives dsTypeName "MyDataSet" and
                // hasDataSource true.
                rdsType = new Regex("(public)\\s+(?<TypeName>\\S+)\\s*ds\\s*=\\s*null;");
            }
            else if (this is VBReport)
            {
                // VB form, e.g. "Public ds As MyDataSet = Nothing".
                rdsType = new Regex("(Public)\\s+ds\\s*As\\s*(?<TypeName>\\S+)\\s*=\\s*Nothing");
            }
            if (rdsType != null)
            {
                Match mDsType = rdsType.Match(code);
                if (mDsType.Success)
                {
                    if (mDsType.Groups["TypeName"].Success)
                    {
                        dsTypeName = mDsType.Groups["TypeName"].Value;
                        hasDataSource = true;
                    }
                }
            }

            // Extract InitializeComponent member variables.
            bool extractMemberVariables = true;
            Regex rdeclare2 = null;
            if (this is CSharpReport)
            {
                // A match such as "private Label label1 = null;" means fields already exist, so
                // generated declarations are not inserted.
                rdeclare2 = new Regex("(private)\\s+(?<TypeName>\\S+)\\s*(?<MemberVariable>\\S+)\\s*=\\s*null;");
            }
            else if (this is VBReport)
            {
                // VB form, e.g. "Private WithEvents label1 As Label = Nothing".
                rdeclare2 = new Regex("(Private)\\s+(WithEvents)\\s+(?<MemberVariable>\\S+)\\s*As\\s*(?<TypeName>\\S+)\\s*=\\s*Nothing");
            }
            if (rdeclare2 != null)
            {
                Match mDeclare2 = rdeclare2.Match(code);
                if (mDeclare2.Success)
                {
                    extractMemberVariables = false;
                }
                else
                {
                    Regex rss = null;
                    if (this is CSharpReport)
                    {
                        // Looser fallback matching a single private field without initializer,
                        // e.g. "private Label label1;".
                        rss = new Regex("(private)\\s+(?<TypeName>\\S+)\\s*(?<MemberVariable>\\S+);");
                    }
                    else if (this is VBReport)
                    {
                        rss = new Regex("(Private)\\s+(?<MemberVariable>\\S+)\\s*As\\s*(?<TypeName>\\S+)");
                    }
                    if (rss != null)
                    {
                        mDeclare2 = rss.Match(code);
                        if (mDeclare2.Success)
                        {
                            extractMemberVariables = false;
                        }
                    }
                }

                string memberVariables;
                // memberVariables is used only when extractMemberVariables is true; resourceFile
                // receives the generated resource data later written by AddResourcesFile.
                string replaceText = GetInintializedComponentText(_encodingToWrite, _rpxFileName, codeFile, hasDataSource, dsTypeName, extractMemberVariables, out resourceFile, out memberVariables);

                // The assembly alias comes from the main item, so the generated text is matched
                // against that alias.
                code = ReplaceClassNamesInFunctionText(code, replaceText, codeProcessor.GetAssemblyAlias(_rpxItem));

                // Insert new members declarations after the class declaration.
                if (extractMemberVariables)
                {
                    Regex rdeclarationFirst = null;
                    if (this is CSharpReport)
                    {
                        // Example: "class Report1 : SectionReport {" followed by whitespace; the
                        // trailing \s* makes the insertion land after that whitespace, just before
                        // the first member.
                        rdeclarationFirst = new Regex("(class)\\s+(?<ClassName>\\w+)\\s*:\\s*(?<BaseClass>\\S+)\\s*({)\\s*");
                    }
                    else if (this is VBReport)
                    {
                        // VB inserts after the designer-generated region directive instead of
                        // after the class header.
                        rdeclarationFirst = new Regex("(#Region \"ActiveReports Designer generated code\")\\s*");
                    }
                    if (rdeclarationFirst != null)
                    {
                        Match declarationFirst = rdeclarationFirst.Match(code);
                        if (declarationFirst.Success)
                        {
                            // Declarations go right after the match, followed by two line breaks
                            // and two tabs before the existing text.
                            code = code.Insert(declarationFirst.Index + declarationFirst.Length, memberVariables + "\r\n\r\n\t\t");
                        }
                    }
                }

                string className = FindClassName(code);
                // An empty result means no class name was found and the code keeps its current
                // name.
                if (className != string.Empty)
                {
                    code = ReplaceClassName(code, className);
                }
            }
        }

        //////////////////// for resource files embedding in code start ////////////////////////////
        protected string GetResourceFile(string codeFileName, byte[] resourceData)
        {
            // Null or empty data writes nothing and returns an empty name, which AddResourcesFile
            // treats as no file.
            if (resourceData == null || resourceData.Length == 0)
            {
                return string.Empty;
            }
            string codeFileDirectory = Path.GetDirectoryName(codeFileName);
            string resourceFileName = Path.GetFileNameWithoutExtension(codeFileName);
            if (codeFileDirectory == null)
            {
                codeFileDirectory = string.Empty;
            }
            // Example: C:\p\Report1.cs gives C:\p\Report1.resx.
            resourceFileName = Path.Combine(codeFileDirectory, resourceFileName + ".resx");
            try
            {
                if (_vsWebProject)
                {
                    ProjectItem item = DTEHelper.GetProjectItem(_project.ProjectItems, "App_GlobalResources");

                    if (item == null)
                    {
                        // A web site without the folder gets it created; if creation also yields
                        // null, the computed name is returned without writing the file.
                        item = _project.ProjectItems.AddFolder("App_GlobalResources", "");
                    }

                    if (item == null)
                    {
                        return resourceFileName;
                    }
                    int lastIdx = resourceFileName.LastIndexOf('\\');
                    if (lastIdx < 0)
                    {
                        return resourceFileName;
                    }
                    // Built by plain concatenation: the project FileName, then
                    // "App_GlobalResources", then the "\Report1.resx" tail taken from the last
                    // backslash.
                    resourceFileName = _project.FileName + "App_GlobalResources" + resourceFileName.Substring(lastIdx, resourceFileName.Length - lastIdx);
                }

                // An existing file is truncated, otherwise created; BinaryWriter writes the byte
                // array as is, so the encoding does not alter the bytes.
                using (FileStream fileStream = new FileStream(resourceFileName, File.Exists(resourceFileName) ? FileMode.Truncate : FileMode.CreateNew, FileAccess.Write, FileShare.Read))
                using (BinaryWriter writer = new BinaryWriter(fileStream, _encodingToWrite))
                    writer.Write(resourceData, 0, resourceData.Length);
            }
            catch (Exception)
            {
                // Any failure while locating or writing the file yields an empty name rather than
                // an exception.
                resourceFileName = string.Empty;
            }
            return resourceFileName;
        }
        //////////////////// for resource files embedding in code end ////////////////////////////

        protected static int FindEndOfInitializeComponent(string code, int startIndex)
        {
            int index = 0;
            int matched = 0;
            for (int i = code.Length - 1; i > 0; i--)
            {
                if (code[i] == '}')
                {
                    matched++;
                }

                // 3 last '}' closed 1)function InitializeComponent 2)class 3)namespace.
                if (matched == 3)
                {
                    // It is the begining of updated text.
                    index = i;
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// Calls to ShowMessageBox are compiled only in DEBUG builds, and nothing is shown when no
        /// UI service was supplied.
        /// </summary>
        [Conditional("DEBUG")]
        private void ShowMessageBox(string text, string caption)
        {
            if (_uiService != null)
            {
                _uiService.ShowMessage(text, caption);
            }
        }

        /// <summary>
        /// Restricts BinaryFormatter in ReplacePictureImageDataInResx to MemoryStream; any other
        /// type name throws, which that method's catch turns into the five-zero-byte fallback.
        /// </summary>
        private sealed class MemoryStreamBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the type's full name is compared; the assembly name in the stream is
                // ignored and the local MemoryStream type is returned.
                if (typeName == typeof(MemoryStream).FullName)
                {
                    return typeof(MemoryStream);
                }
                throw new System.Runtime.Serialization.SerializationException("Unexpected type: " + typeName);
            }
        }
    }
}
