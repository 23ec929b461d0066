/*
 * Converts older ActiveReports report items in a project, either an .rpx layout with its
 * code-behind or a code-based C# or VB report, into the current report format. Static probes
 * (ContainsResourceToConvert, IsCodeBased, ContainsReportToConvert) parse files with Roslyn or
 * XPath to decide whether an item needs converting. The conversion entry point is
 * IConvertableProjectItem.Modify, which gets the project's CodeProcessor, closes open editors and
 * runs ModifyImpl. ModifyImpl sends non-.rpx main files down the code-based path and otherwise
 * rewrites the code-behind and then either replaces the .rpx with code files or rewrites its
 * layout. _rpxFileName and _codeFileName change during replacement, so later steps and MainFile
 * see the new file. Language-specific text handling comes from the abstract members that
 * CSharpReport and VBReport implement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using GrapeCity.ActiveReports.General;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using System.Diagnostics;
using System.Resources;
using System.Threading;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.ComponentModel;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using Path = System.IO.Path;
using CSharpSyntax = Microsoft.CodeAnalysis.CSharp.Syntax;
using VbSyntax = Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Base for one convertible report item. The constructor classifies the child files, and then
    /// one Modify call drives the whole conversion through the private helpers below.
    /// </summary>
    public abstract class Report : IConvertableProjectItem, IDisposable
    {
        private readonly string _projectName;
        private readonly string _projectFilePath;
        private readonly string _projectKind;
        private readonly string _defaultNamespace;
        private readonly bool _isWebProject;
        private readonly IReportProjectManagement _projectManagement;
        private readonly Encoding _encodingToWrite;
        /// <summary>
        /// True when the .rpx is to be replaced by code files rather than rewritten in place; the
        /// constructor also forces it on when both an .rpx and a code file exist on disk.
        /// </summary>
        private bool _replaceRpxReports;
        private string _rpxFileName; // current value can differ from ctor param if report is replaced
        /// <summary>
        /// Last non-designer .cs/.vb child file found by the constructor; ReplaceRpxReport sets it
        /// to null after deleting that item.
        /// </summary>
        private string _codeFileName;
        /// <summary>
        /// Last child .cs/.vb file whose name without extension ends in ".Designer"; GetCodeBehind
        /// reads it for the designer half.
        /// </summary>
        private string _designerCodeFileName;

        /// <summary>
        /// Copy of every child path passed to the constructor, which may include the main file
        /// itself; it is empty when null was passed.
        /// </summary>
        private readonly IList<string> _allChildFilePaths;
        private readonly ServiceContainer _serviceContainer;
        private readonly IConverterUIService _uiService;
        protected readonly ICodeBehindSerializer CodeBehindSerializer;
        /// <summary>
        /// Given by the caller or else RealFileSystem.Instance; the existence checks, code-behind
        /// reads and replacement writes go through it.
        /// </summary>
        private protected readonly IFileSystem _fileSystem;

        /// <summary>
        /// Called by UpdateCodeBehind to build the new designer code and resx bytes from the .rpx
        /// layout, using the data source type when one was found.
        /// </summary>
        protected abstract string GetInintializedComponentText(Encoding encodingToWrite, string rpxFileName, string codeFileName, bool hasDataSource, string dsTypeName, out string designerCode, out byte[] resxData);
        /// <summary>
        /// Applied to the whole code-behind with an empty alias after the private fields are
        /// stripped, to rename old ActiveReports class references.
        /// </summary>
        protected abstract string ReplaceClassNamesInFunctionText(string code, string assemblyAlias);
        protected abstract string ReplaceClassName(string code, string className);
        /// <summary>
        /// Result is compared with string.Empty in UpdateCodeBehind; an empty result skips
        /// ReplaceClassName.
        /// </summary>
        protected abstract string FindClassName(string code);

        /// <summary>
        /// Extracts the statements of the InitializeComponent SubRoutine and replaces the this.(Me.) substrings to 
        /// the class object name as the call of the report creation by code does not use the this.(Me.)
        /// </summary>
        /// <param name="text">InitializeComponent subrountine statements.</param>
        /// <returns>Description of the SubRoutine without the this (or Me)</returns>
        protected abstract string GetInintializedComponentInnerText(string text);

        /// <summary>
        /// Used by GetCodeBehind only when no code file exists and replacement is on; returns the
        /// generated file path and outputs its contents.
        /// </summary>
        protected abstract string GenDefaultCodeFile(Encoding encoding, string rpxFileName, string nameSpace, out string code);
        protected abstract string GenDefaultDesignerCodeFile(Encoding encoding, string rpxFileName, string nameSpace, out string code);

        protected abstract string FindEventsInOldCode(string oldCode);
        protected abstract string ReplaceStatementNamespaces(string code, IDictionary<string, IList<string>> map);

        [Conditional("NUNIT")]
        private static void Log(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Only the first .RESX path in the list is loaded and it alone decides the result: a file
        /// with no root element or with none of the three markers returns false without looking at
        /// later files. DTD processing and external resolution are turned off while loading.
        /// </summary>
        public static bool ContainsResourceToConvert(IEnumerable<string> childFilePaths)
        {
            foreach (var childFile in childFilePaths)
            {
                if (childFile.EndsWith(".RESX", StringComparison.InvariantCultureIgnoreCase))
                {
                    XmlDocument doc = new XmlDocument();
                    var readerSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (var fileStream = new FileStream(childFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (var streamReader = Report.CreateStreamReader(fileStream))
                    using (var xmlTextReader = XmlReader.Create(streamReader, readerSettings))
                    {
                        doc.Load(xmlTextReader);

                        var elem = doc.DocumentElement;
                        if (elem == null) return false;

                        // True when a data type or an assembly alias names
                        // GrapeCity.ActiveReports, or when report parameters were serialized under
                        // $this.Parameters.
                        return elem.SelectSingleNode("//data[contains(@type,'GrapeCity.ActiveReports')]") != null
                            || elem.SelectSingleNode("//assembly[contains(@alias,'GrapeCity.ActiveReports')]") != null
                            || elem.SelectSingleNode("//data[contains(@name,'$this.Parameters')]") != null;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True only for a .cs or .vb file in which some class directly lists a base whose simple
        /// name matches Ar7ClassNamesNeedConvert, compared case-insensitively. Any other extension
        /// returns false without reading the file.
        /// </summary>
        public static bool IsCodeBased(string filePath)
        {
            if (!IsCodeFile(filePath))
            {
                return false;
            }

            var content = Report.ReadAllText(filePath);
            if (filePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
            {
                var tree = CSharpSyntaxTree.ParseText(content);
                var root = tree.GetRoot();
                return root.DescendantNodes().OfType<ClassDeclarationSyntax>().Any(c => CSharpClassHasBase(c, CodeProcessor.Ar7ClassNamesNeedConvert));
            }
            else
            {
                var tree = VisualBasicSyntaxTree.ParseText(content);
                var root = tree.GetRoot();
                return root.DescendantNodes().OfType<ClassBlockSyntax>().Any(c => VbClassHasBase(c, CodeProcessor.Ar7ClassNamesNeedConvert));
            }
        }

        /// <summary>
        /// Decides in three stages: base names matching ArClassNamesNeedConvert, then base names
        /// matching Ar7ClassNamesNeedConvert, then a text scan of every file in allFilePaths. A
        /// main file that is not .cs or .vb returns false before the other files are looked at.
        /// </summary>
        public static bool ContainsReportToConvert(string mainFilePath, IEnumerable<string> allFilePaths)
        {
            if (!IsCodeFile(mainFilePath))
            {
                return false;
            }

            var content = Report.ReadAllText(mainFilePath);
            var baseClassNames = mainFilePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase)
                ? GetCSharpBaseClassNames(content)
                : GetVbBaseClassNames(content);
            if (baseClassNames.Any(n => IsReportClassName(n, CodeProcessor.ArClassNamesNeedConvert)))
            {
                return true;
            }

            if (baseClassNames.Any(n => IsReportClassName(n, CodeProcessor.Ar7ClassNamesNeedConvert)))
            {
                return true;
            }

            // Materialized once so both scans below enumerate the same list.
            var files = allFilePaths.ToList();
            if (Report.ContainsReportImplicitAssignments(files) || Report.ContainsImageData(files))
            {
                return true;
            }

            return false;
        }

        private static bool IsCodeFile(string filePath)
        {
            return filePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) ||
                   filePath.EndsWith(".vb", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Yields the simple base-type names of each class, interfaces included. Nested classes are
        /// visited both as descendants and through the inner loop, so a name can appear twice,
        /// which the Any checks above ignore.
        /// </summary>
        private static IEnumerable<string> GetCSharpBaseClassNames(string content)
        {
            var tree = CSharpSyntaxTree.ParseText(content);
            var root = tree.GetRoot();
            foreach (var classDecl in root.DescendantNodes().OfType<ClassDeclarationSyntax>())
            {
                if (classDecl.BaseList != null)
                {
                    foreach (var t in classDecl.BaseList.Types)
                    {
                        yield return GetCSharpSimpleName(t.Type);
                    }

                    foreach (var n in classDecl.Members.OfType<ClassDeclarationSyntax>())
                    {
                        if (n.BaseList != null)
                        {
                            foreach (var t in n.BaseList.Types)
                            {
                                yield return GetCSharpSimpleName(t.Type);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// VB counterpart: yields every type named in each class block's Inherits statements,
        /// reduced to its last identifier.
        /// </summary>
        private static IEnumerable<string> GetVbBaseClassNames(string content)
        {
            var tree = VisualBasicSyntaxTree.ParseText(content);
            var root = tree.GetRoot();
            foreach (var classBlock in root.DescendantNodes().OfType<ClassBlockSyntax>())
            {
                // VB: Class X Inherits A.B.C – each InheritsStatementSyntax may have multiple types
                foreach (var inherits in classBlock.Inherits)
                {
                    foreach (var t in inherits.Types)
                    {
                        yield return GetVbSimpleName(t);
                    }
                }
            }
        }

        /// <summary>
        /// Reduces a base type to its last identifier, so "GrapeCity.ActiveReports.SectionReport"
        /// gives "SectionReport" and "Foo&lt;T&gt;" gives "Foo". Other syntax kinds, such as
        /// alias-qualified names, fall back to their full source text.
        /// </summary>
        private static string GetCSharpSimpleName(CSharpSyntax.TypeSyntax typeSyntax)
        {
            return typeSyntax switch
            {
                CSharpSyntax.IdentifierNameSyntax id => id.Identifier.Text,
                CSharpSyntax.QualifiedNameSyntax q => q.Right.Identifier.Text,
                CSharpSyntax.GenericNameSyntax gen => gen.Identifier.Text,
                _ => typeSyntax.ToString()
            };
        }

        private static string GetVbSimpleName(VbSyntax.TypeSyntax typeSyntax)
        {
            return typeSyntax switch
            {
                VbSyntax.IdentifierNameSyntax id => id.Identifier.Text,
                VbSyntax.QualifiedNameSyntax q => q.Right.Identifier.Text,
                _ => typeSyntax.ToString()
            };
        }

        private static bool CSharpClassHasBase(ClassDeclarationSyntax classDecl, string[] names)
        {
            if (classDecl.BaseList == null) return false;
            return classDecl.BaseList.Types.Any(t => IsReportClassName(GetCSharpSimpleName(t.Type), names));
        }

        private static bool VbClassHasBase(ClassBlockSyntax classBlock, string[] names)
        {
            return classBlock.Inherits.SelectMany(inh => inh.Types).Any(t => IsReportClassName(GetVbSimpleName(t), names));
        }

        /// <summary>
        /// Case-insensitive exact match against the list; an empty list returns false.
        /// </summary>
        private static bool IsReportClassName(string className, string[] names)
        {
            foreach (var n in names)
            {
                if (n.Equals(className, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false; 
        }

        /// <summary>
        /// Plain substring search for "ImageData" in each file, read with its detected encoding.
        /// Files that throw IOException are skipped, and any hit, even inside a comment, returns
        /// true.
        /// </summary>
        private static bool ContainsImageData(IEnumerable<string> filePaths)
        {
            foreach (var filePath in filePaths)
            {
                string contents;
                try
                {
                    contents = File.ReadAllText(filePath, Report.GetEncodingForFile(filePath));
                }
                catch (IOException)
                {
                    continue;
                }

                if (contents.Contains("ImageData"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True as soon as any file matches a key regex of
        /// RegexToMatchCornersRadiusImplicitAssignment; files that throw IOException are skipped.
        /// </summary>
        private static bool ContainsReportImplicitAssignments(IEnumerable<string> filePaths)
        {
            foreach (var filePath in filePaths)
            {
                string contents;
                try
                {
                    contents = File.ReadAllText(filePath, Report.GetEncodingForFile(filePath));
                }
                catch (IOException)
                {
                    continue;
                }

                foreach (var pair in ScriptUpdater.RegexToMatchCornersRadiusImplicitAssignment)
                {
                    if (pair.Key.Matches(contents).Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Code-based path: the main file gets the AR3 regex updates in its method bodies and then
        /// the CodeProcessor. Each child .resx is converted and each other child file is processed.
        /// Picture properties renamed in the resx files are then renamed in code, and when no
        /// designer file exists the main file is split into main and designer parts.
        /// </summary>
        private void ModifyCodeBasedReport(CodeProcessor codeProcessor, ProcessingMode processingMode)
        {
            if (!IsCodeFile(_rpxFileName))
            {
                return;
            }

            ModifyMethodBodiesInFile(_rpxFileName, string.Empty, ScriptUpdater.RegexToMatchAR3);
            codeProcessor.ModifyFile(_rpxFileName, _encodingToWrite, processingMode);

            var replacedPictureProperties = new Dictionary<string, string>();
            foreach (var filePath in _allChildFilePaths)
            {
                if (filePath.EndsWith(".RESX", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The converted resx is buffered in memory and written only after the input
                    // stream is closed, because the same path is overwritten.
                    MemoryStream outStream = new MemoryStream();
                    using (var inStream = File.OpenRead(filePath))
                    {
                        ConvertResxFile(inStream, outStream, this._encodingToWrite, replacedPictureProperties);
                    }

                    File.WriteAllBytes(filePath, outStream.ToArray());
                }
                else
                {
                    codeProcessor.ModifyFile(filePath, _encodingToWrite, processingMode);
                }
            }
            if (replacedPictureProperties.Count > 0)
            {
                // Rewrites the matching resources.GetObject assignments in every child file and in
                // the main file, using the old-to-new names collected above.
                this.ReplacePictureImageDataInCode(string.Empty, replacedPictureProperties);
            }

            if (!this._allChildFilePaths.Any(file => IsDesignCodeFile(file)))
            {
                // _codeFileName is pointed at the main file before ReplaceRpxReport, which deletes
                // that project item and re-adds the rewritten file with the designer file nested
                // under it.
                string codeFile = this._codeFileName = this._rpxFileName;
                string resxFile = this.ChildFiles.FirstOrDefault(file => file.EndsWith(".RESX", StringComparison.InvariantCultureIgnoreCase));

                byte[] resource = null;
                string designerCodeFile = string.Empty;
                // A null CodeBehindSerializer gives null, which skips the split; the resx chosen
                // is the first .RESX entry of ChildFiles, if any.
                string mainCode = CodeBehindSerializer?.MigrateMainToDesigner(this._encodingToWrite, codeFile, resxFile, out designerCodeFile, out resource);
                if (mainCode != null)
                {
                    // Spaces become underscores in the designer name, so "My Report.cs" gets
                    // "My_Report.Designer.cs" in the same folder.
                    string targetName = Path.GetFileNameWithoutExtension(codeFile).Replace(' ', '_');
                    var designerFile = Path.Combine(Path.GetDirectoryName(codeFile),
                        $"{targetName}.Designer{Path.GetExtension(codeFile)}");

                    this.ReplaceRpxReport(codeFile, designerFile, mainCode, designerCodeFile);
                    this.ApplyRoslynRewriter(codeProcessor, codeFile, processingMode);
                    this.ApplyRoslynRewriter(codeProcessor, designerFile, processingMode);
                }

                if (resource != null)
                {
                    this.AddResourcesFile(resource, codeFile);
                }
            }
        }

        /// <summary>
        /// Matches .Designer.cs, .Designer.fs and .Designer.vb case-insensitively.
        /// </summary>
        private static bool IsDesignCodeFile(string name)
        {
            return name.EndsWith(".Designer.cs", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".Designer.fs", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".Designer.vb", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Applies the regex table only inside method bodies of a .cs or .vb file and rewrites the
        /// file, in its detected encoding, only when the text changed. Other extensions are left
        /// alone.
        /// </summary>
        private static void ModifyMethodBodiesInFile(
            string filePath,
            string assemblyAlias,
            IDictionary<Regex, string> regexes)
        {
            if (!IsCodeFile(filePath))
            {
                return;
            }

            var source = ReadAllText(filePath);
            string modified;

            if (filePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
            {
                modified = ModifyCSharpMethodBodies(source, regexes);
            }
            else
            {
                modified = ModifyVbMethodBodies(source, regexes);
            }

            // The reference check is a fast path for the unchanged case, where the helpers return
            // the original string instance.
            if (!ReferenceEquals(modified, source) && modified != source)
            {
                File.WriteAllText(filePath, modified, GetEncodingForFile(filePath));
            }
        }

        /// <summary>
        /// Each method's source span is run through RegexMatchAndReplace, and changed spans are
        /// stored by start offset in descending order. Splicing from the end backward keeps the
        /// earlier offsets valid: with methods at 10 (length 5) and 40 (length 8), replacing 40
        /// first leaves offset 10 unaffected whatever length the new text has.
        /// </summary>
        private static string ModifyCSharpMethodBodies(
            string source,
            IDictionary<Regex, string> regexes)
        {
            var tree = CSharpSyntaxTree.ParseText(source);
            var root = tree.GetRoot();

            var replacements =
                new SortedDictionary<int, (int length, string text)>(
                    Comparer<int>.Create((a, b) => b.CompareTo(a)));

            foreach (var method in root.DescendantNodes().OfType<MethodDeclarationSyntax>())
            {
                var span = method.Span;
                var original = source.Substring(span.Start, span.Length);

                var replacement =
                    ScriptUpdater.RegexMatchAndReplace(original, regexes);

                if (replacement != original)
                {
                    replacements[span.Start] = (span.Length, replacement);
                }
            }

            // Returns the original instance so the caller's ReferenceEquals check sees no change.
            if (replacements.Count == 0)
            {
                return source;
            }

            var sb = new StringBuilder(source);
            foreach (var r in replacements)
            {
                sb.Remove(r.Key, r.Value.length);
                sb.Insert(r.Key, r.Value.text);
            }

            return sb.ToString();
        }

        /// <summary>
        /// VB counterpart of ModifyCSharpMethodBodies; MethodBlockSyntax spans cover the whole Sub
        /// or Function block, including its header and End line.
        /// </summary>
        private static string ModifyVbMethodBodies(
            string source,
            IDictionary<Regex, string> regexes)
        {
            var tree = VisualBasicSyntaxTree.ParseText(source);
            var root = tree.GetRoot();

            var replacements =
                new SortedDictionary<int, (int length, string text)>(
                    Comparer<int>.Create((a, b) => b.CompareTo(a)));

            foreach (var method in root.DescendantNodes().OfType<MethodBlockSyntax>())
            {
                var span = method.Span;
                var original = source.Substring(span.Start, span.Length);

                var replacement =
                    ScriptUpdater.RegexMatchAndReplace(original, regexes);

                if (replacement != original)
                {
                    replacements[span.Start] = (span.Length, replacement);
                }
            }

            if (replacements.Count == 0)
            {
                return source;
            }

            var sb = new StringBuilder(source);
            foreach (var r in replacements)
            {
                sb.Remove(r.Key, r.Value.length);
                sb.Insert(r.Key, r.Value.text);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Loads a resx from a seekable stream, removes $this.Parameters entries, converts each
        /// element one level below the top-level nodes and writes the result with outEncoding. The
        /// writer settings are detected from the input first, so the stream is rewound to 0 before
        /// the text is read.
        /// </summary>
        public static void ConvertResxFile(Stream inputStream, Stream outStream, Encoding outEncoding, Dictionary<string, string> replacedPictureProperties)
        {
            var doc = new XmlDocument();

            var badXmlPrefixes = new HashSet<string>();

            XmlReaderSettings readerSettings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                // Only used for older lt2011 resx files (moved data from a designer-generated cs file to a resx)
                CheckCharacters = false
            };

            // Detection reads the stream, which is why it must be seekable and is rewound after
            // this call.
            XmlWriterSettings writerSettings = XmlHelper.DetectXmlSettings(inputStream);

            if (!inputStream.CanSeek)
            {
                throw new ArgumentException("Input stream must be seekable", "inputStream");
            }

            inputStream.Seek(0, SeekOrigin.Begin);

            string text;
            using (var streamReader = Report.CreateStreamReader(inputStream))
            {
                text = streamReader.ReadToEnd();
            }

            // Trailing NUL characters are cut off, since XmlDocument.Load would reject them after
            // the root element.
            text = text.TrimEnd('\0');

            using (var textReader = new StringReader(text))
            using (XmlReader xmlTextReader = XmlReader.Create(textReader, readerSettings))
            {
                doc.Load(xmlTextReader);
            }

            foreach (XmlNode xmlNode in doc.ChildNodes)
            {
                // The XPath starts with "//" and so searches the whole document; after the first
                // pass removes the matches, later top-level nodes find none. Removal runs backward
                // over the node list.
                XmlNodeList parameterNodes = xmlNode.SelectNodes("//data[contains(@name,'$this.Parameters')]");
                if (parameterNodes != null)
                {
                    for (int i = parameterNodes.Count - 1; i >= 0; --i)
                    {
                        XmlNode node = parameterNodes[i];
                        node.ParentNode?.RemoveChild(node);
                    }
                }

                foreach (XmlNode xmlChild in xmlNode.ChildNodes)
                {
                    ConvertResxElement(doc, xmlChild, replacedPictureProperties, badXmlPrefixes);
                }
            }

            writerSettings.Encoding = outEncoding;
            using (var outXmlTextWriter = XmlWriter.Create(outStream, writerSettings))
            {
                doc.Save(outXmlTextWriter);
            }
        }

        /// <summary>
        /// Converts one resx element in place. It fixes bad xml prefix declarations, updates the
        /// $this.Script text, re-encodes picture data under an ImageBase64String name and records
        /// the rename, strips bad characters from RTF, and remaps assembly aliases and data type
        /// assemblies.
        /// </summary>
        private static void ConvertResxElement(XmlDocument doc, XmlNode element, Dictionary<string, string> replacedPictureProperties, HashSet<string> badXmlPrefixes)
        {
            // Earlier converters put in wrong xmlns:xml declarations. Remove those.
            if (element.Attributes != null)
            {
                const string xmlNamespaceUri = "http://www.w3.org/XML/1998/namespace";
                var attribute = element.Attributes.Cast<XmlAttribute>()
                    .FirstOrDefault(attr => attr.Value == xmlNamespaceUri);

                if (attribute is { Prefix: "xmlns" })
                {
                    badXmlPrefixes.Add(attribute.LocalName);
                    element.Attributes.Remove(attribute);
                }

                element.Attributes.Cast<XmlAttribute>().Where(x => badXmlPrefixes.Contains(x.Prefix)).ToList()
                    .ForEach(x => x.Prefix = "xml");
            }

            // Update AR2 script calls that won't work with AR3 into calls that will
            if (element.Name == "data")
            {
                if (element.Attributes?["name"]?.Value == "$this.Script")
                {
                    element.InnerText = ScriptUpdater.UpdateScript(element.InnerText);
                }
            }

            // For "picture1.ImageData" the stored mapping is "picture1.ImageData" to
            // "picture1.ImageBase64String", which ReplacePictureImageDataInCode later uses on
            // code.
            if (element.Name == "data" && element.Attributes?["name"]?.Value?.EndsWith(".ImageData") == true)
            {
                //save picture property name
                var name = element.Attributes["name"].Value;
                ReplacePictureImageDataInResx(element, doc, name);
                replacedPictureProperties[name] = name.Replace(".ImageData", ".ImageBase64String");
            }

            if (element.Name == "data" && element.Attributes?["name"]?.Value?.EndsWith(".ImageBytes") == true)
            {
                var name = element.Attributes["name"].Value; 
                ReplacePictureImageBytesInResx(element, doc, name);
                replacedPictureProperties[name] = name.Replace(".ImageBytes", ".ImageBase64String");
            }

            if (element.Name == "data" && element.Attributes?["name"]?.Value?.EndsWith(".RTF") == true)
            {
                // RTF sections may have invalid XML characters
                element.InnerText = StripInvalidXMLCharacters(element.InnerText);
            }
                        
            if (element.Name == "assembly")
            {
                if (element.Attributes?["alias"] != null)
                {
                    // If an ActiveReports assembly in a resx (for a report's code) has been converted, replace its alias name
                    element.Attributes["alias"].Value = AssemblyNameMapper.MapAssembly(element.Attributes["alias"].Value);

                    // Fully qualify the assembly name based on its target assembly location
                    if (element.Attributes["name"] == null)
                    {
                        element.Attributes.Append(doc.CreateAttribute("name"));
                    }

                    element.Attributes["name"].Value = Report.GetFullName(element.Attributes["alias"].Value);
                }
            }

            if (element.Name == "data")
            {
                if (element.Attributes?["type"] != null)
                {
                    // replace the alias with the converted alias for parameter objects
                    var values = element.Attributes["type"].Value.Split(',');
                    if (values.Length == 2)
                    {
                        var newAssemblyName = AssemblyNameMapper.MapAssembly(values[1].Trim());
                        element.Attributes["type"].Value = values[0].Trim() + ", " + newAssemblyName;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps tab, LF, CR and the ranges 0x20–0xD7FF and 0xE000–0xFFFD; every other UTF-16 code
        /// unit is dropped. Null or empty input returns an empty string, and capacity equals the
        /// input length because the output can only be shorter.
        /// </summary>
        private static string StripInvalidXMLCharacters(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(s.Length, s.Length);
            foreach (char c in s)
            {
                if ((c == '\t') || (c == '\n') || (c == '\r') || ((c >= '\x0020') && (c <= '\xD7FF')) || ((c >= '\xE000') && (c <= '\xFFFD')) || ((c >= 0x10000) && (c <= 0x10FFFF)))
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes whitespace from the base64 text, deserializes it to a MemoryStream, strips all
        /// attributes except a new ImageBase64String name, and stores the stream's bytes from
        /// offset 5 onward as base64.
        /// </summary>
        private static void ReplacePictureImageDataInResx(XmlNode elem, XmlDocument doc, string oldName)
        {
            //replace ImageData to ImageBase64String & .Net Core ISerializable -> .Net datacontract serializable

            var pictureData = elem.FirstChild.InnerText
                .Replace(" ", string.Empty)
                .Replace("\t", string.Empty)
                .Replace("\n", string.Empty)
                .Replace("\r", string.Empty);

            BinaryFormatter formatter = new BinaryFormatter();
            // The binder resolves only the MemoryStream type name; any other type throws
            // SerializationException, which the catch below turns into empty image text.
            formatter.Binder = new MemoryStreamSerializationBinder();
            MemoryStream memoryStream;

            try
            {
                var inputStream = new MemoryStream(Convert.FromBase64String(pictureData));
                memoryStream = (MemoryStream)formatter.Deserialize(inputStream);
            }
            catch
            {
                // Five zero bytes are written so that skipping five bytes below leaves nothing,
                // and the element text becomes an empty string.
                memoryStream = new MemoryStream();
                for (int i = 0; i < 5; ++i)
                {
                    memoryStream.WriteByte(0);
                }
            }

            // Attributes are copied to a list first because removing them while enumerating the
            // live collection would alter it mid-loop.
            foreach (var a in elem.Attributes.Cast<XmlAttribute>().ToList())
            {
                elem.Attributes.Remove(a);
            }

            XmlAttribute attribute1 = doc.CreateAttribute("name");
            attribute1.Value = oldName.Replace(".ImageData", ".ImageBase64String");
            elem.Attributes.Append(attribute1);

            elem.FirstChild.InnerText = Convert.ToBase64String(memoryStream.ToArray(), 5, (int)memoryStream.Length - 5, Base64FormattingOptions.None);
        }

        private sealed class MemoryStreamSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(MemoryStream).FullName)
                {
                    return typeof(MemoryStream);
                }

                throw new SerializationException("Unexpected type in image data: " + typeName);
            }
        }

        /// <summary>
        /// Like ReplacePictureImageDataInResx but the base64 text is raw bytes, so it is decoded
        /// and re-encoded whole. Invalid base64 gives an empty array and empty text.
        /// </summary>
        private static void ReplacePictureImageBytesInResx(XmlNode elem, XmlDocument doc, string oldName)
        {
            //replace ImageData to ImageBase64String & .Net Core ISerializable -> .Net datacontract serializable

            var pictureData = elem.FirstChild.InnerText
                .Replace(" ", string.Empty)
                .Replace("\t", string.Empty)
                .Replace("\n", string.Empty)
                .Replace("\r", string.Empty);

            byte[] bytes;

            try
            {
                bytes = Convert.FromBase64String(pictureData);
            }
            catch
            {
                bytes = [];
            }

            foreach (var a in elem.Attributes.Cast<XmlAttribute>().ToList())
            {
                elem.Attributes.Remove(a);
            }

            XmlAttribute attribute1 = doc.CreateAttribute("name");
            attribute1.Value = oldName.Replace(".ImageBytes", ".ImageBase64String");
            elem.Attributes.Append(attribute1);

            elem.FirstChild.InnerText = Convert.ToBase64String(bytes, 0, bytes.Length, Base64FormattingOptions.None);
        }

        /// <summary>
        /// Builds four regexes per renamed picture property (C# Stream cast, C# byte[] cast, VB
        /// CType to Stream, VB CType to Byte()) and rewrites method bodies in all child files and
        /// the main file. For example this.picture1.ImageData =
        /// ((System.IO.Stream)(resources.GetObject("picture1.ImageData"))); becomes
        /// this.picture1.ImageBase64String = resources.GetString("picture1.ImageBase64String");
        /// </summary>
        private void ReplacePictureImageDataInCode(string codeAlias, IDictionary<string, string> replacedPictureProperties)
        {
            var regexes = new Dictionary<Regex, string>();
            const RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant;

            foreach (var pictureProperty in replacedPictureProperties)
            {
                regexes.Add(new Regex(@"this\." + pictureProperty.Key + @"(\s*)(=)(\s*)(\()(\(*)(System\.IO\.Stream)(\))(\)*)(\(*)(resources\.GetObject)(\()(\"")" + pictureProperty.Key + @"(\"")(\))(\)*)(\;)", options), @"this."
                + pictureProperty.Value + " = resources.GetString(\"" + pictureProperty.Value + "\");");

                regexes.Add(new Regex(@"this\." + pictureProperty.Key + @"(\s*)(=)(\s*)(\()(\(*)((System\.)*Byte\[\])(\))(\)*)(\(*)(resources\.GetObject)(\()(\"")" + pictureProperty.Key + @"(\"")(\))(\)*)(\;)", options), @"this."
                    + pictureProperty.Value + " = resources.GetString(\"" + pictureProperty.Value + "\");");

                // VB forms end without a semicolon, so their replacement text has none.
                regexes.Add(new Regex(@"Me\." + pictureProperty.Key + @"(\s*)(=)(\s*)(\(*)(CType)(\()(resources\.GetObject)(\()(\"")" + pictureProperty.Key + @"(\"")(\))(\s*)(\,)(\s*)(System\.IO\.Stream)(\))(\)*)", options), "Me."
                + pictureProperty.Value + " = resources.GetString(\"" + pictureProperty.Value + "\")");

                regexes.Add(new Regex(@"Me\." + pictureProperty.Key + @"(\s*)(=)(\s*)(\(*)(CType)(\()(resources\.GetObject)(\()(\"")" + pictureProperty.Key + @"(\"")(\))(\s*)(\,)(\s*)((System\.)*Byte\(\))(\))(\)*)", options), "Me."
                    + pictureProperty.Value + " = resources.GetString(\"" + pictureProperty.Value + "\")");
            }

            foreach (var filePath in _allChildFilePaths)
            {
                ModifyMethodBodiesInFile(filePath, codeAlias, regexes);
            }

            ModifyMethodBodiesInFile(_rpxFileName, codeAlias, regexes);
        }

        /// <summary>
        /// Returns the full name only for an assembly found in the GAC; otherwise, or when loading
        /// fails, the given name is returned unchanged.
        /// </summary>
        private static string GetFullName(string referenceName)
        {
            var assembly = LoadAssembly(referenceName);
            if (assembly != null && assembly.GlobalAssemblyCache)
            {
                try
                {
                    return assembly.FullName;
                }
                catch
                {
                    //no op;
                }
            }

            return referenceName;
        }

        /// <summary>
        /// IOException and BadImageFormatException give null; other exceptions propagate to the
        /// caller.
        /// </summary>
        private static Assembly LoadAssembly(string referenceName)
        {
            try
            {
                return Assembly.LoadWithPartialName(referenceName);
            }
            catch (IOException)
            {
                // no op
            }
            catch (BadImageFormatException)
            {
                // no op
            }

            return null;
        }

        /// <summary>
        /// Factory for the C# implementation; all arguments pass straight to the CSharpReport
        /// constructor.
        /// </summary>
        internal static Report CreateCSharpReport(string rpxFilePath, IEnumerable<string> childFilePaths,
            bool replaceRpxReports, ServiceContainer serviceContainer, IConverterUIService uiService,
            Encoding encodingToWrite, string projectName, string projectFilePath, string projectKind, string defaultNamespace,
            bool isWebProject, IReportProjectManagement projectManagement, ICodeBehindSerializer codeBehindSerializer = null, IFileSystem fileSystem = null)
        {
            return new CSharpReport(rpxFilePath, childFilePaths, replaceRpxReports, serviceContainer, uiService, encodingToWrite,
                projectName, projectFilePath, projectKind, defaultNamespace, isWebProject, projectManagement, codeBehindSerializer, fileSystem);
        }

        internal static Report CreateVBReport(string rpxFilePath, IEnumerable<string> childFilePaths,
            bool replaceRpxReports, ServiceContainer serviceContainer, IConverterUIService uiService,
            Encoding encodingToWrite, string projectName, string projectFilePath, string projectKind, string defaultNamespace,
            bool isWebProject, IReportProjectManagement projectManagement, ICodeBehindSerializer codeBehindSerializer = null, IFileSystem fileSystem = null)
        {
            return new VBReport(rpxFilePath, childFilePaths, replaceRpxReports, serviceContainer, uiService, encodingToWrite,
                projectName, projectFilePath, projectKind, defaultNamespace, isWebProject, projectManagement, codeBehindSerializer, fileSystem);
        }

        /// <summary>
        /// Stores the settings, then classifies each child .cs/.vb file other than the main file: a
        /// name ending in ".Designer" before the extension becomes the designer file, any other
        /// becomes the code file, and a later file overwrites an earlier one. "Report1.Designer.cs"
        /// and "Report1.cs" fill both slots.
        /// </summary>
        internal Report(string rpxFilePath, IEnumerable<string> childFilePaths, bool replaceRpxReports,
            ServiceContainer serviceContainer, IConverterUIService uiService,
            Encoding encodingToWrite, string projectName, string projectFilePath, string projectKind, string defaultNamespace,
            bool isWebProject, IReportProjectManagement projectManagement, ICodeBehindSerializer codeBehindSerializer = null, IFileSystem fileSystem = null)
        {
            _rpxFileName = rpxFilePath;
            _encodingToWrite = encodingToWrite;
            _isWebProject = isWebProject;
            _projectName = projectName;
            _projectFilePath = projectFilePath;
            _projectKind = projectKind;
            _defaultNamespace = defaultNamespace;
            _projectManagement = projectManagement;
            _serviceContainer = serviceContainer;
            _uiService = uiService;
            CodeBehindSerializer = codeBehindSerializer;
            _fileSystem = fileSystem ?? RealFileSystem.Instance;

            var allFilepaths = childFilePaths != null ? new List<string>(childFilePaths) : new List<string>();
            _allChildFilePaths = allFilepaths;
            foreach (var file in allFilepaths)
            {
                if (file == _rpxFileName)
                {
                    continue;
                }

                var ext = Path.GetExtension(file);
                if (ext.Equals(".CS", StringComparison.InvariantCultureIgnoreCase)
                  || ext.Equals(".VB", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (Path.GetFileNameWithoutExtension(file).EndsWith(".DESIGNER", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _designerCodeFileName = file;
                    }
                    else
                    {
                        _codeFileName = file;
                    }
                }
            }

            // if AR3 no-code report has .RPX and .CS files, new code-based AR9 report should include .CS file conversion as well
            _replaceRpxReports = replaceRpxReports || ForceReportReplacement();
        }

        /// <summary>
        /// True only when the main file exists and ends in .RPX and a .cs or .vb code file exists,
        /// so an .rpx with code-behind always becomes a code-based report.
        /// </summary>
        private bool ForceReportReplacement()
        {
            var hasSectionReport = _fileSystem.Exists(_rpxFileName) && _rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase);
            var hasCodebased = !String.IsNullOrEmpty(_codeFileName) && _fileSystem.Exists(_codeFileName) && (_codeFileName.EndsWith(".CS", StringComparison.InvariantCultureIgnoreCase) || _codeFileName.EndsWith(".VB", StringComparison.InvariantCultureIgnoreCase));
            return hasSectionReport && hasCodebased;
        }

        public void Dispose()
        {
            //no op right now.
        }

        public string ProjectName => _projectName;

        public string ProjectFilePath => _projectFilePath;

        public string ProjectKind => _projectKind;

        public string MainFile => _rpxFileName;

        public IList<string> ChildFiles => GetChildFiles();

        /// <summary>
        /// Lists the code file first, then the resx named after the main file ("Sales.rpx" looks
        /// for "Sales.resx"), and only when that resx exists. In a web project the resx is looked
        /// up in the global resources folder instead, and only the code file is returned when no
        /// such folder is available.
        /// </summary>
        private IList<string> GetChildFiles()
        {
            List<string> f = new List<string>();

            // convert existing codeFile (*.cs) first
            if (!string.IsNullOrEmpty(_codeFileName) && _codeFileName != _rpxFileName)
            {
                f.Add(_codeFileName);
            }

            // convert existing resource file (*.resx) which has the same name with report
            string reportName = Path.GetFileNameWithoutExtension(_rpxFileName);
            string resourceFile = _allChildFilePaths.FirstOrDefault(
                f => string.Equals(Path.GetFileName(f), reportName + ".resx",
                    StringComparison.InvariantCultureIgnoreCase));

            if (_isWebProject)
            {
                var visibleResourceFolder = _projectManagement.EnsureGlobalResourcesFolder();
                if (visibleResourceFolder == null)
                {
                    return f;
                }

                resourceFile = resourceFile == null ? null : Path.Combine(visibleResourceFolder, Path.GetFileName(resourceFile));
            }

            if (!String.IsNullOrEmpty(resourceFile) && _fileSystem.Exists(resourceFile))
            {
                f.Add(resourceFile);
            }

            return f;
        }

        /// <summary>
        /// Returns false and changes nothing when the project has no CodeProcessor; otherwise it
        /// closes the main and code documents before converting and returns true. Exceptions from
        /// the conversion propagate.
        /// </summary>
        bool IConvertableProjectItem.Modify(IConversionContext context, CancellationToken ct)
        {
            var codeProcessor = context.FindCodeProcessor(ProjectName);

            if (codeProcessor == null)
            {
                return false;
            }

            // Close all .rpx/.cs files in case if they are opened to avoid data loss
            _projectManagement.CloseDocument(_rpxFileName);
            if (_codeFileName != null)
            {
                _projectManagement.CloseDocument(_codeFileName);
            }

            ModifyImpl(codeProcessor, ProcessingMode.FullUpdate);
            return true;
        }

        public override string ToString() => _rpxFileName;
        public string GetDisplayName() => _rpxFileName;
        public bool CanBeSkipped => false;

        protected ServiceContainer ServiceContainer => _serviceContainer;

        /// <summary>
        /// For an .rpx, the code and designer text are read or generated, updated, and then either
        /// written as a code-based report replacing the .rpx or the .rpx layout is rewritten. The
        /// resulting code file and the designer file are then run through the Roslyn-based
        /// processor.
        /// </summary>
        private void ModifyImpl(CodeProcessor codeProcessor, ProcessingMode processingMode)
        {
            if (!_rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
            {
                ModifyCodeBasedReport(codeProcessor, processingMode);
                return;
            }

            string code = GetCodeBehind(false, out var codeFile);
            string designerCode = GetCodeBehind(true, out var designerCodeFile);

            byte[] resourceFile = null;

            // With no code-behind and replacement off, code stays null, so the else branch
            // rewrites the .rpx layout.
            if (!String.IsNullOrEmpty(code))
                UpdateCodeBehind(codeProcessor, codeFile, ref code, ref designerCode, out resourceFile);

            if (_replaceRpxReports && code != null)
            {
                ReplaceRpxReport(codeFile, designerCodeFile!, code, designerCode);
                AddResourcesFile(resourceFile, codeFile);
            }
            else
            {
                UpdateRpx();
            }

            // After ReplaceRpxReport, _codeFileName is null and _rpxFileName is the new code file,
            // so the second branch picks the new file. Without replacement the existing code file
            // is used, and a plain .rpx with no code gets no post-processing.
            string fileToPostProcess = null;
            if (_codeFileName != null)
            {
                fileToPostProcess = _codeFileName;
            }
            else if (!_rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
            {
                fileToPostProcess = _rpxFileName;
            }

            if (fileToPostProcess != null)
            {
                this.ApplyRoslynRewriter(codeProcessor, fileToPostProcess, processingMode);
                this.ApplyRoslynRewriter(codeProcessor, designerCodeFile, processingMode);
            }
        }

        /// <summary>
        /// Missing files are skipped. The text is read with _encodingToWrite, letting a BOM
        /// override it, passed to the VB or C# processor according to the extension, and written
        /// back with _encodingToWrite.
        /// </summary>
        private void ApplyRoslynRewriter(CodeProcessor codeProcessor, string filePath, ProcessingMode processingMode)
        {
            if (!_fileSystem.Exists(filePath))
            {
                return;
            }

            string text;
            using (var stream = _fileSystem.OpenRead(filePath))
            using (var reader = new StreamReader(stream, _encodingToWrite, true))
            {
                text = reader.ReadToEnd();
            }

            var processed = filePath.EndsWith(".vb", StringComparison.OrdinalIgnoreCase)
                ? codeProcessor.ProcessVbCode(text, processingMode)
                : codeProcessor.ProcessCode(text, processingMode);

            _fileSystem.WriteText(filePath, processed, _encodingToWrite);
        }

        /// <summary>
        /// Reads the code or designer file with detected encoding. When that file is absent and
        /// replacement is on, default content is generated using the default namespace, or
        /// "Default" when none is set. With replacement off and no file, both code and codeFile
        /// stay empty.
        /// </summary>
        private string GetCodeBehind(bool isDesignerCode, out string codeFile)
        {
            codeFile = isDesignerCode ? _designerCodeFileName : _codeFileName;
            string code = null;

            if (string.IsNullOrEmpty(codeFile))
            {
                if (_replaceRpxReports)
                {
                    var nameSpace = string.IsNullOrEmpty(_defaultNamespace) ? "Default" : _defaultNamespace;
                    codeFile = isDesignerCode ? GenDefaultDesignerCodeFile(_encodingToWrite, _rpxFileName, nameSpace, out code) : GenDefaultCodeFile(_encodingToWrite, _rpxFileName, nameSpace, out code);

                }
            }
            else
            {
                using (Stream stream = _fileSystem.OpenRead(codeFile))
                using (StreamReader reader = CreateStreamReader(stream))
                {
                    code = reader.ReadToEnd();
                }
            }

            return code;
        }

        /// <summary>
        /// Writes the resx bytes and nests the file under the code file. Null bytes or a failed
        /// write do nothing, and any exception here is swallowed so the conversion continues
        /// without the resx.
        /// </summary>
        private void AddResourcesFile(byte[] resourceFile, string codeFile)
        {
            try
            {
                if (resourceFile == null)
                {
                    return;
                }

                var resxFileName = GetResourceFile(codeFile, resourceFile);
                if (resxFileName == string.Empty)
                {
                    return;
                }

                _projectManagement.AddFileAsChildOfItem(codeFile, resxFileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the .rpx through the designer host. Loader errors are joined one per line into an
        /// ApplicationException, as is a root that is not a SectionReport. Otherwise the script is
        /// updated and the layout is saved over the same file with newlines entitized.
        /// </summary>
        private void UpdateRpx()
        {
            var loader = new ConverterDesignerLoader(_rpxFileName);
            var host = new DesignerHost(_serviceContainer);
            host.LoadDocument(loader);

            if (loader.Errors.Count > 0)
            {
                var sb = new StringBuilder();
                foreach (string err in loader.Errors)
                {
                    sb.AppendFormat("{0}\r\n", err);
                }
                throw new ApplicationException(sb.ToString());
            }

            SectionReport report = host.RootComponent as SectionReport;
            if (report == null)
            {
                throw new ApplicationException(string.Format("Could not parse rpx file: {0}.", _rpxFileName));
            }

            // update AR2 script calls that won't work with AR3 into calls that will
            report.Script = ScriptUpdater.UpdateScript(report.Script);

            var fileName = _rpxFileName;
            using (XmlWriter writer = XmlHelper.CreateXmlWriter(fileName, new XmlWriterSettings { NewLineHandling = NewLineHandling.Entitize, Encoding = _encodingToWrite }))
            {
                report.SaveLayout(writer);
            }
        }

        /// <summary>
        /// Replace rpx file with cs and Default.Designer.cs files
        /// </summary>
        /// <param name="codeFile"></param>
        /// <param name="designerCodeFile"></param>
        /// <param name="code"></param>
        /// <param name="designerCode"></param>
        private void ReplaceRpxReport(string codeFile, string designerCodeFile, string code, string designerCode)
        {
            // The old code item and the .rpx are removed from the project before the new files are
            // written and registered. Empty code or designer text is not written, and an empty
            // designer file is not nested.
            if (_codeFileName != null)
            {
                _projectManagement.DeleteItem(_codeFileName);
                _codeFileName = null;
            }
            _projectManagement.DeleteItem(_rpxFileName);

            if (!string.IsNullOrEmpty(code))
            {
                _fileSystem.WriteText(codeFile, code, _encodingToWrite);
            }

            if (!string.IsNullOrEmpty(designerCode))
            {
                _fileSystem.WriteText(designerCodeFile,designerCode, _encodingToWrite);
            }

            _projectManagement.AddCodeBasedReportToProject(codeFile);

            if (!string.IsNullOrEmpty(designerCode))
            {
                _projectManagement.AddFileAsChildOfItem(codeFile, designerCodeFile);
            }

            // Later steps and MainFile now refer to the new code file.
            _rpxFileName = codeFile;
        }

        /// <summary>
        /// Update the old code behind file for convert to new namespace and class name,
        /// add GetDefaultDataSource method and update the InitializeComponent method.
        /// </summary>
        /// <param name="codeFile"></param>
        /// <param name="code"></param>
        /// <param name="designerCode"></param>
        /// <param name="resourceFile"></param>
        internal void UpdateCodeBehind(CodeProcessor codeProcessor, string codeFile, ref string code, ref string designerCode, out byte[] resourceFile)
        {
            resourceFile = null;
            string dsTypeName = string.Empty;
            bool hasDataSource = false;

            // gets the data source type;
            Regex datasourceRegex = null;
            if (this is CSharpReport)
            {
                datasourceRegex =
                    new(
                        "(public)\\s+(?<TypeName>\\S+)\\s*ds\\s*=\\s*null;");
            }
            else if (this is VBReport)
            {
                datasourceRegex =
                    new(
                        "(Public)\\s+ds\\s*As\\s*(?<TypeName>\\S+)\\s*=\\s*Nothing");
            }

            if (datasourceRegex != null)
            {
                var match = datasourceRegex.Match(code);
                if (match.Success && match.Groups["TypeName"].Success)
                {
                    dsTypeName = match.Groups["TypeName"].Value;
                    hasDataSource = true;
                }
            }

            bool hasRemovedDatasource = false;
            Regex removeDatasourceRegex;
            Regex removeEventSourceRegex;
            switch (this)
            {
                case CSharpReport:
                    removeDatasourceRegex = new Regex("\\s*(private)\\s+(?<TypeName>\\S+)\\s*(?<MemberVariable>\\S+)\\s*=\\s*null;");
                    break;
                case VBReport:
                    removeDatasourceRegex = new Regex("\\s*(Private)\\s+(WithEvents)\\s+(?<MemberVariable>\\S+)\\s*As\\s*(?<TypeName>\\S+)\\s*=\\s*Nothing");
                    break;
                default:
                    removeDatasourceRegex = null;
                    break;
            }

            switch (this)
            {
                case CSharpReport:
                    removeEventSourceRegex = new Regex("\\s*(private)\\s+(?<TypeName>\\S+)\\s*(?<MemberVariable>\\S+);");
                    break;
                case VBReport:
                    removeEventSourceRegex = new Regex("\\s*(Private)\\s+(?<MemberVariable>\\S+)\\s*As\\s*(?<TypeName>\\S+)");
                    break;
                default:
                    removeEventSourceRegex = null;

                    break;
            }

            if (removeDatasourceRegex != null && removeEventSourceRegex != null)
            {
                // The match is taken before Replace so hasRemovedDatasource reflects the original
                // text; the event-field check runs on the already stripped code.
                Match datasourceMatch = removeDatasourceRegex.Match(code);
                code = removeDatasourceRegex.Replace(code, "");
                if (datasourceMatch.Success)
                {
                    hasRemovedDatasource = true;
                }
                else if (removeEventSourceRegex.Match(code).Success)
                {
                    hasRemovedDatasource = true;
                }

                GetInintializedComponentText(_encodingToWrite, _rpxFileName, codeFile, hasDataSource, dsTypeName, out designerCode, out resourceFile);
                code = ReplaceClassNamesInFunctionText(code, String.Empty);

                if (hasRemovedDatasource)
                {
                    // remove delegate
                    code = removeDatasourceRegex.Replace(code, "");

                    // remove event
                    code = removeEventSourceRegex.Replace(code, "");
                }

                // remove the designer generated code region tags
                int index = (this is CSharpReport) ? code.IndexOf("#region ActiveReports Designer generated code")
                    : code.IndexOf("#Region \"ActiveReports Designer generated code\"");

                if (index != -1)
                {
                    Regex regionTagRegex = new(
                        "\\s*#Region \"?ActiveReports Designer generated code\"?", RegexOptions.IgnoreCase);
                    code = regionTagRegex.Replace(code, "", 1);
                    Regex endregionTagRegex = new Regex(this is CSharpReport ? "\\s*#endregion\\s*" : "\\s*#End Region\\s*", RegexOptions.IgnoreCase);
                    code = endregionTagRegex.Replace(code, "", 1, index);
                }

                // Deal with NamespaceMap for AR2 to AR3 code-based reports.
                if (!string.IsNullOrEmpty(code))
                {
                    code = ReplaceStatementNamespaces(code, CodeProcessor.NamespacesMap);

                    var namespaceMap = new Dictionary<string, string>
                    {
                        {"CalroRenamics.ActiveReports.Document", "GrapeCity.ActiveReports.Document.SectionDocument"},
                        {"CalroRenamics.ActiveReports.DataSources", "GrapeCity.ActiveReports.Data"},
                        {"CalroRenamics.ActiveReports", "GrapeCity.ActiveReports.SectionReportModel"}
                    };

                    // Longest first to prevent partial replacements
                    var pattern = @"\b(" + string.Join("|", namespaceMap.Keys
                        .OrderByDescending(x => x.Length)
                        .Select(Regex.Escape)) + @")(\.[A-Za-z_][A-Za-z0-9_]*)*";

                    code = Regex.Replace(code, pattern, match => ResolveNamespaceReplacement(match.Value, namespaceMap));

                }

                string className = FindClassName(code);
                if (className != string.Empty)
                {
                    code = ReplaceClassName(code, className);
                }
            }
        }

        /// <summary>
        /// Replaces the longest matching key prefix and keeps the rest:
        /// "CalroRenamics.ActiveReports.DataSources.X" becomes "GrapeCity.ActiveReports.Data.X". A
        /// match with no key prefix is returned unchanged.
        /// </summary>
        private string ResolveNamespaceReplacement(string fullMatch, Dictionary<string, string> namespaceMap)
        {
            foreach (var kv in namespaceMap
                         .OrderByDescending(k => k.Key.Length))
            {
                if (fullMatch.StartsWith(kv.Key))
                {
                    var remainder = fullMatch.Substring(kv.Key.Length);
                    return kv.Value + remainder;
                }
            }

            return fullMatch;
        }

        /// <summary>
        /// Gets the specified resource code file path, if no resource code file specified,
        /// generate a resource code file using report name as file name and return it's file path.
        /// </summary>
        /// <param name="codeFileName"></param>
        /// <param name="resourceData">resource byte array.</param>
        /// <returns></returns>
        protected string GetResourceFile(string codeFileName, byte[] resourceData)
        {
            if (resourceData == null || resourceData.Length == 0)
            {
                return string.Empty;
            }

            var directory = Path.GetDirectoryName(codeFileName);
            var visibleFileName = Path.GetFileNameWithoutExtension(codeFileName);

            directory ??= string.Empty; // Path.GetDirectoryName can return null

            visibleFileName = Path.Combine(directory, visibleFileName + ".resx");

            try
            {
                if (_isWebProject)
                {
                    // In a web project the file goes to the global resources folder; when none is
                    // available the local path is returned without writing anything.
                    var visibleResourceFolder = _projectManagement.EnsureGlobalResourcesFolder();
                    if (visibleResourceFolder == null)
                    {
                        return visibleFileName;
                    }

                    visibleFileName = Path.Combine(visibleResourceFolder, Path.GetFileName(visibleFileName));
                }

                using (var stream = new FileStream(visibleFileName, File.Exists(visibleFileName) ? FileMode.Truncate : FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var writer = new BinaryWriter(stream, _encodingToWrite))
                {
                    writer.Write(resourceData, 0, resourceData.Length);
                }

            }
            catch (Exception)
            {
                visibleFileName = string.Empty;
            }

            return visibleFileName;
        }

        /// <summary>
        /// Scans backward from the last character and returns the index of the third '}' from the
        /// end, or 0 when fewer than three are found; index 0 itself is never examined.
        /// </summary>
        protected static int FindEndOfInitializeComponent(string code, int startIndex)
        {
            int endIndex = 0;
            int count = 0;

            for (int i = code.Length - 1; i > 0; i--)
            {
                if (code[i] == '}')
                {
                    count++;
                }

                if (count == 3)
                {
                    endIndex = i;
                    break;
                }
            }

            return endIndex;
        }

        [Conditional("DEBUG")]
        private void ShowMessageBox(string text, string caption)
        {
            _uiService?.ShowMessage(text, caption);
        }

        /// <summary>
        /// With an explicit encoding, BOM detection is enabled only when that encoding has a
        /// preamble. Otherwise the encoding is detected from the stream, and BOM detection follows
        /// whether the detected encoding has a preamble.
        /// </summary>
        internal static StreamReader CreateStreamReader(Stream file, Encoding encodingToRead = null)
        {
            Encoding encoding;
            if (encodingToRead != null)
            {
                var detectBom = encodingToRead.GetPreamble().Length > 0;
                return new StreamReader(file, encodingToRead, detectBom);
            }

            encoding = EncodingHelper.DetectEncoding(file);
            return new StreamReader(file, encoding, encoding.GetPreamble().Length > 0);
        }

        internal static Encoding GetEncodingForFile(string fileName)
        {
            return EncodingHelper.DetectEncoding(fileName);
        }

        /// <summary>
        /// Opens the file with shared read access and reads it with the detected encoding.
        /// </summary>
        internal static string ReadAllText(string fileName)
        {
            using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var streamReader = Report.CreateStreamReader(file))
            {
                return streamReader.ReadToEnd();
            }
        }
    }
}
