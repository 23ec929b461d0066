/*
 * Repairs a JSON list of tables by asking a Semantic Kernel model to regenerate only the tables
 * that fail validation. ProcessAsync parses the input and collects the invalid tables with their
 * errors. It sends them all in one prompt built by PromptBuilder and parses the reply as a new
 * table list. Valid tables keep their order, and the rebuilt ones are appended after them. Parse
 * and model failures are swallowed: unparsable or fully valid input comes back unchanged, and a
 * failed rebuild yields no replacements, so the invalid tables are dropped from the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using Microsoft.SemanticKernel;

namespace GrapeCity.ActiveReports.Design.AI.Core.Helpers {
  internal sealed class TableRebuilder {
    private readonly Kernel _kernel;
    private readonly Func<GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings, PromptExecutionSettings> _getPromptExecutionSettings;

    public TableRebuilder(Kernel kernel, Func<GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings, PromptExecutionSettings> getPromptExecutionSettings) {
      _kernel = kernel;
      _getPromptExecutionSettings = getPromptExecutionSettings;
    }

    /// <summary>
    /// These options both serialize tables into the prompt and parse the model's reply; the reply
    /// is read case-insensitively, with enums as strings and trailing commas allowed.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions {
      PropertyNameCaseInsensitive = true,
      Converters = { new JsonStringEnumConverter() },
      AllowTrailingCommas = true,
      WriteIndented = false,
      DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    public async Task<string> ProcessAsync(string tablesJson, GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings) {
      // Blank, unparsable, empty or fully valid input is returned as the same string, not
      // re-serialized.
      if (string.IsNullOrWhiteSpace(tablesJson))
        return tablesJson;

      var tableOutput = DeserializeTables(tablesJson);
      if (tableOutput == null || !tableOutput.Tables.Any())
        return tablesJson;

      var invalidEntries = GetInvalidEntries(tableOutput.Tables);
      if (invalidEntries.Count == 0)
        return tablesJson;

      var rebuilt = await RebuildInvalidAsync(invalidEntries, buildSettings);
      return BuildResultJson(tableOutput.Tables, invalidEntries, rebuilt);
    }

    private TableOutputModel DeserializeTables(string tablesJson) {
      try {
        return JsonUtilities.Deserialize<TableOutputModel>(tablesJson);
      } catch {
        return null;
      }
    }

    private static IReadOnlyList<(TableDefinition definition, IReadOnlyList<string> errors)> GetInvalidEntries(IEnumerable<TableDefinition> allTables) =>
      TableValidator.GetInvalidTablesWithErrors(new TableOutputModel { Tables = allTables });

    private async Task<IEnumerable<TableDefinition>> RebuildInvalidAsync(IReadOnlyList<(TableDefinition definition, IReadOnlyList<string> errors)> invalidEntries, GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings) {
      // Each invalid table is serialized on its own, wrapped in a one-element array, and paired
      // with its error list to form one batch item.
      var batch = invalidEntries.Select(entry => (json: JsonSerializer.Serialize(new[] { entry.definition }, _jsonOptions), entry.errors)).ToList();
      var response = await RebuildBatchAsync(batch, buildSettings);
      if (string.IsNullOrWhiteSpace(response))
        return new List<TableDefinition>();

      try {
        var result = JsonSerializer.Deserialize<TableOutputModel>(response, _jsonOptions);
        return result?.Tables ?? new List<TableDefinition>();
      } catch {
        return new List<TableDefinition>();
      }
    }

    private async Task<string> RebuildBatchAsync(IEnumerable<(string json, IReadOnlyList<string> errors)> batch, GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings) {
      var promptCore = PromptBuilder.BuildTableBatchRegeneration(batch, buildSettings);
      if (string.IsNullOrWhiteSpace(promptCore))
        return string.Empty;

      try {
        // Execution settings come from the supplied factory on each call. Any exception, including
        // cancellation through the settings' token, becomes an empty reply.
        var result = await _kernel.InvokePromptAsync(promptCore, new KernelArguments(_getPromptExecutionSettings.Invoke(buildSettings)), cancellationToken: GetCancellationToken(buildSettings));
        return result?.ToString() ?? string.Empty;
      } catch {
        return string.Empty;
      }
    }

    private static string BuildResultJson(IEnumerable<TableDefinition> allTables, IReadOnlyList<(TableDefinition definition, IReadOnlyList<string> errors)> invalidEntries, IEnumerable<TableDefinition> keptRebuilt) {
      // Invalid tables are matched by reference, so a table is removed only if the validator
      // returned the same instance that was passed in. An equal copy would stay in the list
      // alongside its rebuild.
      var finalTables = allTables
        .Where(t => !invalidEntries.Any(e => ReferenceEquals(e.definition, t)))
        .ToList()
        .Concat(keptRebuilt)
        .ToList();
      return JsonSerializer.Serialize(new TableOutputModel { Tables = finalTables }, _jsonOptions);
    }

    private static CancellationToken GetCancellationToken(GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings) =>
      buildSettings.CancellationToken ?? CancellationToken.None;
  }
}
