/*
 * Rewrites ASPX page markup during conversion. The constructor reads the file once, and a meta
 * charset declaration in it overrides the encoding passed in. ProcessContent adds runat="server"
 * to the head when a WebViewer tag exists, then remaps assembly names, versions and namespaces in
 * Register directives. Only in full-update mode does it also rename WebReportViewer tags for each
 * registered prefix and run the ScriptUpdater name replacement.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.General;
using GrapeCity.ActiveReports.Web.Design.Packages;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal class AspxFile : WebFile
    {
        public AspxFile(ProcessingMode processingMode, EnvDTE.ProjectItem item, IUIService uiService, Encoding encodingToWrite)
            : base(processingMode, item, uiService, encodingToWrite)
        {
            // Runs after the base constructor has set up the item, so ReadFile can read the page
            // here.
            Encoding = GetActualEncoding(encodingToWrite);
        }

        protected override string ProcessContent(string content, string assemblyAlias)
        {
            // The head search ignores case, so "<HEAD>" is also found. The viewer check matches
            // any prefixed tag such as "<ar:WebViewer ID=...".
            var idx = content.IndexOf("<head>", System.StringComparison.InvariantCultureIgnoreCase);
            if (idx > 0 &&
                new Regex("<[^>]*:WebViewer\\s").Match(content).Success)
            {
                // Removing and inserting at the same index swaps the head tag in place, whatever
                // its original case.
                content = content.Remove(idx, "<head>".Length);
                content = content.Insert(idx, "<head runat=\"server\">");
            }

            // The first two patterns require Version, Culture and a specific PublicKeyToken. The
            // third accepts any Assembly value up to the closing quote. Each pattern runs on
            // content already rewritten by the earlier ones.
            foreach (var pattern in new[]
            {
                @"(?:<%@)\s(?:Register)[^>]+(?:Assembly=\"")(?<assembly>.*?)(?:,)\s(?:Version=)(?<version>.*?)(?:,)\s(?:Culture=neutral,)\s(?:PublicKeyToken=cc4967777c49a3ff"")[^>]+(?:%>)",
                @"(?:<%@)\s(?:Register)[^>]+(?:Assembly=\"")(?<assembly>.*?)(?:,)\s(?:Version=)(?<version>.*?)(?:,)\s(?:Culture=neutral,)\s(?:PublicKeyToken=d557f2f30a260da2"")[^>]+(?:%>)",
                @"(?:<%@)\s(?:Register)[^>]+(?:Assembly=\"")(?<assembly>.*?)(?:\"")[^>]+(?:%>)"
            })
            {
                var assemblyRegex = new Regex(pattern, RegexOptions.IgnoreCase);
                // The match collection comes from content as it was before this loop started, and
                // later replacements in the loop do not change it.
                foreach (var match in assemblyRegex.Matches(content))
                {
                    var matchObj = (Match)match;
                    if (matchObj.Success)
                    {
                        var assemblyName = matchObj.Result("${assembly}");
                        var assemblyVersion = matchObj.Result("${version}");
                        // Assemblies for which MapAssembly gives null or empty are left untouched.
                        var newAssembly = ConvertProjectTask.MapAssembly(assemblyName);

                        if (!string.IsNullOrEmpty(newAssembly))
                        {
                            var oldImport = matchObj.ToString();
                            // A case-insensitive replace is needed because the patterns use
                            // IgnoreCase, so the directive may say "assembly=" in lower case.
                            var newImport = ReplaceCaseInsensitive(oldImport, "Assembly=\"" + assemblyName, "Assembly=\"" + newAssembly);
                            if (!string.IsNullOrEmpty(assemblyVersion) && Packages.WebViewer.AssemblyVersion != null)
                            {
                                // The old version text is swapped for the WebViewer package's
                                // version only when both are present; this replace is
                                // case-sensitive.
                                newImport = newImport.Replace("Version=" + assemblyVersion, "Version=" + Packages.WebViewer.AssemblyVersion);
                            }

                            // Rewrites the second token text to the first one, so the directive
                            // matches the first pattern's token form.
                            newImport = newImport.Replace("d557f2f30a260da2", "cc3b692c8fd27fdb");
                            // string.Replace changes every identical copy of the directive in the
                            // page, not just this match.
                            content = content.Replace(oldImport, newImport);
                        }
                    }
                }
            }

            // The namespace pass runs even in basic mode. When MapNamespace gives several
            // candidates, only the first is used.
            var nsRegex = new Regex(@"(?:<%@)\s(?:Register)[^>]+(?:Namespace=\"")(?<namespace>.*?)(?:\"")[^>]+(?:%>)", RegexOptions.IgnoreCase);
            foreach (var match in nsRegex.Matches(content))
            {
                var matchObj = (Match)match;
                if (matchObj.Success)
                {
                    var nameSpace = matchObj.Result("${namespace}");
                    var newNamespace = CodeProcessor.MapNamespace(nameSpace);
                    if (newNamespace != null && newNamespace.Count > 0)
                    {
                        var updatedns = newNamespace[0];
                        var oldImport = matchObj.ToString();
                        var newImport = ReplaceCaseInsensitive(oldImport, "Namespace=\"" + nameSpace + "\"", "Namespace=\"" + updatedns + "\"");
                        content = content.Replace(oldImport, newImport);
                    }
                }
            }

            // Tag prefix renaming and CalroRenamics name replacement run only in a full update.
            if (ProcessingMode != ProcessingMode.FullUpdate)
            {
                return content;
            }

            // This regex has no IgnoreCase, unlike the others, so "tagprefix=" is not matched.
            // With TagPrefix="ar", "<ar:WebReportViewer" becomes "<ar:WebViewer". Self-closing
            // tags are covered by the opening-tag replace.
            var prefixPattern = @"(?:<%@)\s(?:Register)[^>]+(?:TagPrefix=\"")(?<prefix>.*?)(?:\"")[^>]+(?:%>)";
            var prefixRegex = new Regex(prefixPattern);
            foreach (var match in prefixRegex.Matches(content))
            {
                var matchObj = (Match)match;
                if (matchObj.Success)
                {
                    var prefix = matchObj.Result("${prefix}");
                    if (!string.IsNullOrEmpty(prefix))
                    {
                        content = content.Replace("<" + prefix + ":WebReportViewer", "<" + prefix + ":WebViewer");
                        content = content.Replace("</" + prefix + ":WebReportViewer>", "</" + prefix + ":WebViewer>");
                    }
                }
            }

            content = ScriptUpdater.ReplaceCalroRenamicsNames(content, string.Empty, assemblyAlias);

            return content;
        }

#pragma warning disable 0618

        /// <summary>
        /// Returns the first charset found. For example, content="text/html; charset=utf-8"&gt;
        /// yields "utf-8". If no tag matches, the estimated encoding is kept. An unrecognized name
        /// makes Encoding.GetEncoding throw.
        /// </summary>
        private Encoding GetActualEncoding(Encoding estimatedEncoding)
        {
            var content = ReadFile(null);
            var metaRegex = new Regex(@"(?:<meta)\s[^>]*(?:charset=""?)(?<charset>.*?)["";](?:/?>)", RegexOptions.IgnoreCase);
            foreach (var match in metaRegex.Matches(content))
            {
                var matchObj = (Match)match;
                if (matchObj.Success) return Encoding.GetEncoding(matchObj.Result("${charset}"));
            }

            return estimatedEncoding;
        }
#pragma warning restore 0618

        /// <summary>
        /// The search text is escaped so that characters such as '.' and '"' match literally. Any
        /// '$' in the replacement is doubled so it is not read as a group reference.
        /// </summary>
        private static string ReplaceCaseInsensitive(string input, string search, string replacement)
        {
            return Regex.Replace(
                input,
                Regex.Escape(search),
                replacement.Replace("$", "$$"),
                RegexOptions.IgnoreCase
            );
        }
    }
}
