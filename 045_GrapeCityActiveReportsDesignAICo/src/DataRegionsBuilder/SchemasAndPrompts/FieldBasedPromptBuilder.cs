/*
 * Fills a prompt template from a subclass with a bulleted list of the requested fields and the
 * name of the output language.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Core.Helpers;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts
{
    public abstract class FieldBasedPromptBuilder
    {
        public abstract string GetPrompt();

        public string Build(
            BuildSettings buildSettings)
        {
            string prompt = GetPrompt();

            // A blank template or an empty field list gives an empty string, and no placeholders
            // are replaced.
            if (string.IsNullOrWhiteSpace(prompt) || !buildSettings.Fields.Any())
            {
                return string.Empty;
            }

            // For fields Name (String) and Age (Int32) this gives two lines joined by a comma and
            // a newline: ` - "Name" with data type "String",` and ` - "Age" with data type
            // "Int32"`.
            string terms = string.Join(", " + Environment.NewLine, buildSettings.Fields
                .Select(f => $" - \"{f.FieldName}\" with data type \"{f.FieldType.Name}\""))
                ?? "";

            string language = LanguageResolver.GetLanguage(buildSettings.CultureInfo);

            // Every occurrence of each placeholder is replaced. A template with neither
            // placeholder comes back unchanged.
            return prompt.Replace("{{fields}}", terms).Replace("{{language}}", language);
        }
    }
}
