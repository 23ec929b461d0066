/*
 * Builds the text of a regeneration prompt for tables or tablixes that failed validation. Both
 * public entry points pass a resource template and a label to one shared builder. That builder
 * numbers each failed item with its JSON and errors, then fills the template's {{tabulars}},
 * {{fields}} and {{language}} placeholders from the items and the build settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Core.Helpers {
  internal sealed class PromptBuilder {
    public static string BuildTableBatchRegeneration(IEnumerable<(string json, IReadOnlyList<string> errors)> invalidTables, GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings) =>
      BuildBatchRegeneration(CoreAIResources.TableRebuildPromptTemplate, invalidTables, "Table", buildSettings);

    public static string BuildTablixBatchRegeneration(IEnumerable<(string json, IReadOnlyList<string> errors)> invalidTablixes, GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings) =>
      BuildBatchRegeneration(CoreAIResources.TablixRebuildPromptTemplate, invalidTablixes, "Tablix", buildSettings);

    private static string BuildBatchRegeneration(
      string promptTemplate,
      IEnumerable<(string json, IReadOnlyList<string> errors)> invalidItems,
      string itemLabel,
      GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings) {
      // An empty template or an empty batch yields an empty string, which the caller treats as
      // nothing to send.
      if (string.IsNullOrWhiteSpace(promptTemplate))
        return string.Empty;

      var failures = invalidItems?.ToList();
      if (failures == null || failures.Count == 0)
        return string.Empty;

      var sb = new StringBuilder();
      // For two failures labelled Table, the block reads "Table 1:", its JSON, "Errors: a; b", a
      // blank line, then "Table 2:" and its lines, with no blank line after the last item.
      for (int i = 0; i < failures.Count; i++) {
        var (json, errors) = failures[i];
        sb.AppendLine($"{itemLabel} {i + 1}:");
        sb.AppendLine(json);
        sb.AppendLine("Errors: " + string.Join("; ", errors));
        if (i < failures.Count - 1)
          sb.AppendLine();
      }

      var language = LanguageResolver.GetLanguage(buildSettings.CultureInfo);
      var fields = BuildFieldEnumeration(buildSettings);

      // A placeholder absent from the template is left as is, and the fields placeholder becomes
      // an empty string when the settings list no fields.
      return promptTemplate
        .Replace("{{tabulars}}", sb.ToString())
        .Replace("{{fields}}", fields)
        .Replace("{{language}}", language);
    }

    private static string BuildFieldEnumeration(GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings) {
      if (buildSettings?.Fields == null || !buildSettings.Fields.Any())
        return string.Empty;

      // Each field becomes a line like - "Amount" with data type "Decimal", and the lines are
      // joined by a comma and a newline.
      return string.Join(
        ("," + Environment.NewLine),
        buildSettings.Fields.Select(f => $" - \"{f.FieldName}\" with data type \"{f.FieldType.Name}\""));
    }
  }
}
