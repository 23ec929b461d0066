/*
 * Converts a web page's text in a fixed order of passes, each working on the previous pass's
 * output. The first passes add runat="server" to the head tag when a WebViewer tag is present,
 * remap assembly names, versions and public key tokens in Register directives through the injected
 * mapper, and remap Register namespaces through CodeProcessor.MapNamespace. These passes run in
 * every processing mode. Only full update mode goes on to rename WebReportViewer tags to WebViewer
 * under each registered tag prefix and to apply ScriptUpdater's name replacement. The constructor
 * also rereads the file so that a meta charset can override the encoding it was given.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.General;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class AspxFile : WebFile
    {
        /// <summary>
        /// Maps an old assembly name to its replacement; a null or empty result leaves that
        /// directive untouched.
        /// </summary>
        private readonly Func<string, string> _assemblyMapper;
        private readonly string _webViewerAssemblyVersion;
        private readonly string _publicKeyToken;

        public AspxFile(ProcessingMode processingMode, string mainFilePath, IEnumerable<string> childFilePaths,
            string projectName, string projectFilePath, string projectKind, 
            Encoding encoding,
            Func<string, string> assemblyMapper, string webViewerAssemblyVersion, string publicKeyToken)
            : base(processingMode, mainFilePath, childFilePaths, projectName, projectFilePath, projectKind, encoding)
        {
            _assemblyMapper = assemblyMapper;
            _webViewerAssemblyVersion = webViewerAssemblyVersion;
            _publicKeyToken = publicKeyToken;

            // This runs after the base constructor has finished, and its result replaces the
            // encoding the base was given.
            Encoding = GetActualEncoding(encoding);
        }

        protected override string ProcessContent(string content, string assemblyAlias)
        {
            var headTagOpenInd = content.IndexOf("<head>", StringComparison.InvariantCultureIgnoreCase);
            // Only the first <head>, found case-insensitively, is considered, and one at index 0
            // is left alone. The viewer test wants a tag name ending in :WebViewer followed by
            // whitespace.
            if (headTagOpenInd > 0)
            {
                var viewerRegex = new Regex(@"<[^>]*:WebViewer\s");
                var viewerMatch = viewerRegex.Match(content);
                if (viewerMatch.Success)
                {
                    content = content.Remove(headTagOpenInd, "<head>".Length);
                    // The tag is removed and reinserted in lowercase form, so for example <HEAD>
                    // becomes <head runat="server">.
                    content = content.Insert(headTagOpenInd, "<head runat=\"server\">");
                }
            }

            // The first two patterns accept only the two listed PublicKeyToken values and capture
            // the version. The third accepts any Register directive with an Assembly attribute and
            // captures everything inside its quotes.
            var assemblyImportRegexpPatterns = new[]
            {
                @"(?:<%@)\s(?:Register)[^>]+(?:Assembly="")" +
                @"(?<assembly>.*?)(?:,)\s(?:Version=)" +
                @"(?<version>.*?)(?:,)" +
                @"\s(?:Culture=neutral,)\s(?:PublicKeyToken=cc4967777c49a3ff"")" +
                @"[^>]+(?:%>)",

                @"(?:<%@)\s(?:Register)[^>]+(?:Assembly="")" +
                @"(?<assembly>.*?)(?:,)\s(?:Version=)" +
                @"(?<version>.*?)(?:,)" +
                @"\s(?:Culture=neutral,)\s(?:PublicKeyToken=d557f2f30a260da2"")" +
                @"[^>]+(?:%>)",

                @"(?:<%@)\s(?:Register)[^>]+(?:Assembly="")" +
                @"(?<assembly>.*?)(?:"")" +
                @"[^>]+(?:%>)"
            };


            foreach (var regexpPattern in assemblyImportRegexpPatterns)
            {
                var assemblyImportRegexp = new Regex(regexpPattern, RegexOptions.IgnoreCase);
                var assemblyImportMatches = assemblyImportRegexp.Matches(content);
                foreach (Match assemblyImportMatch in assemblyImportMatches)
                {
                    if (!assemblyImportMatch.Success) continue;


                    var assemblyName = assemblyImportMatch.Result("${assembly}");
                    var version = assemblyImportMatch.Result("${version}");

                    var mappedAssemblyName = _assemblyMapper(assemblyName);
                    if (string.IsNullOrEmpty(mappedAssemblyName))
                        continue;

                    var oldImport = assemblyImportMatch.ToString();
                    // Only the Assembly="name prefix is swapped, case-insensitively, so the rest
                    // of the directive keeps its original text.
                    var newImport = ReplaceCaseInsensitive(oldImport, $"Assembly=\"{assemblyName}",
                        $"Assembly=\"{mappedAssemblyName}");

                    // Only the first two patterns define a version group, and the version is
                    // changed only when a target version was supplied.
                    if (!string.IsNullOrEmpty(version) && _webViewerAssemblyVersion != null)
                    {
                        newImport = newImport.Replace($"Version={version}", $"Version={_webViewerAssemblyVersion}");
                    }

                    // Any occurrence of the second listed token becomes the configured token,
                    // while the first listed token is kept.
                    newImport = newImport.Replace("d557f2f30a260da2", _publicKeyToken);

                    // String.Replace rewrites every identical copy of the directive in the page,
                    // not just this match.
                    content = content.Replace(oldImport, newImport);
                }
            }

            var namespaceRegexp =
                @"(?:<%@)\s(?:Register)[^>]+(?:Namespace="")" + @"(?<namespace>.*?)(?:"")" +
                @"[^>]+(?:%>)";

            var namespaceRegex = new Regex(namespaceRegexp, RegexOptions.IgnoreCase);
            var namespaceMatches = namespaceRegex.Matches(content);
            foreach (Match namespaceMatch in namespaceMatches)
            {
                if (!namespaceMatch.Success) continue;


                var namespaceValue = namespaceMatch.Result("${namespace}");
                var mappedValues = CodeProcessor.MapNamespace(namespaceValue);
                if (mappedValues == null || mappedValues.Count == 0)
                    continue;

                // When a namespace maps to several values, only the first one is used.
                var mappedNamespaceValue = mappedValues[0];

                var oldImport = namespaceMatch.ToString();
                var newImport = ReplaceCaseInsensitive(oldImport, $"Namespace=\"{namespaceValue}\"",
                    $"Namespace=\"{mappedNamespaceValue}\"");

                content = content.Replace(oldImport, newImport);
            }

            if (ProcessingMode != ProcessingMode.FullUpdate)
                return content;

            var replaceControlTagRegex = @"(?:<%@)\s(?:Register)[^>]+(?:TagPrefix="")(?<prefix>.*?)(?:"")[^>]+(?:%>)";
            var replaceControlTag = new Regex(replaceControlTagRegex);
            var tagPrefixMatches = replaceControlTag.Matches(content);
            foreach (Match match in tagPrefixMatches)
            {
                if (!match.Success) continue;

                var tagPrefix = match.Result("${prefix}");
                if (!string.IsNullOrEmpty(tagPrefix))
                {
                    // Example: with TagPrefix="ar", <ar:WebReportViewer becomes <ar:WebViewer and
                    // the closing tag changes the same way. Tags under prefixes that have no
                    // Register directive are left as they are.
                    content = content.Replace($"<{tagPrefix}:WebReportViewer", $"<{tagPrefix}:WebViewer");
                    content = content.Replace($"</{tagPrefix}:WebReportViewer>", $"</{tagPrefix}:WebViewer>");
                }
            }

            content = ScriptUpdater.ReplaceCalroRenamicsNames(content, string.Empty, assemblyAlias);

            return content;
        }

        private Encoding GetActualEncoding(Encoding estimatedEncoding)
        {
            var fileContent = ReadFile(null);
            // Captures a meta tag's charset up to the first quote or semicolon, which must be
            // followed directly by > or />. For example, <meta charset="utf-8"> gives utf-8.
            var pageDirectiveRegexp =
                @"(?:<meta)\s[^>]*(?:charset=""?)(?<charset>.*?)["";](?:/?>)";
            var pageDirectiveRegex = new Regex(pageDirectiveRegexp, RegexOptions.IgnoreCase);
            var pageDirectiveMatches = pageDirectiveRegex.Matches(fileContent);
            foreach (Match match in pageDirectiveMatches)
            {
                if (!match.Success)
                    continue;
                var charset = match.Result("${charset}");
                // The first matching meta tag decides. Encoding.GetEncoding throws
                // ArgumentException for a charset name it does not know.
                return Encoding.GetEncoding(charset);
            }

            return estimatedEncoding;
        }

        private static string ReplaceCaseInsensitive(string input, string search, string replacement)
        {
            string result = Regex.Replace(
                input,
                Regex.Escape(search),
                replacement.Replace("$", "$$"),
                RegexOptions.IgnoreCase
            );
            return result;
        }
    }
}
