using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using Microsoft.SemanticKernel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.AI.Core.Helpers;

/// <summary>
/// Validates TablixNew (the new data-region builder output), regenerates the invalid
/// tablixes with a single batch prompt, and re-embeds the rebuilt tablixes alongside the
/// originally-valid ones.
///
/// Pipeline:
///  1. Deserialize the LLM's tablix output JSON.
///  2. Structurally validate each tablix via <see cref="TablixValidator"/>.
///  3. Serialize every invalid tablix together with its validation errors and build one
///     batch regeneration prompt for all of them.
///  4. Invoke the kernel once and deserialize the rebuilt tablixes.
///  5. Return the valid original tablixes followed by the rebuilt ones; invalid originals
///     are dropped.
/// </summary>
internal sealed class TablixRepairer
{
    /// <summary>
    /// Enum values are read and written as names, and null properties are left out of the
    /// serialized output, so the returned JSON carries no explicit nulls.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions
    {
        PropertyNameCaseInsensitive = true,
        Converters =
        {
            new JsonStringEnumConverter()
        },
        AllowTrailingCommas = true,
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    private readonly Kernel _kernel;
    private readonly Func<BuildSettings, PromptExecutionSettings> _getPromptExecutionSettings;

    public TablixRepairer(Kernel kernel, Func<BuildSettings, PromptExecutionSettings> getPromptExecutionSettings)
    {
        _kernel = kernel;
        _getPromptExecutionSettings = getPromptExecutionSettings;
    }

    /// <summary>
    /// Validates TablixNew tablixes from the LLM's output JSON and fixes invalid ones.
    /// Returns the LLM output JSON with invalid tablixes replaced by the rebuilt versions.
    /// The input is returned unchanged when it is empty, can't be parsed, holds no
    /// tablixes or all tablixes are valid.
    /// </summary>
    public async Task<string> ProcessAsync(string tablixesJson, BuildSettings buildSettings)
    {
        if (string.IsNullOrWhiteSpace(tablixesJson))
        {
            return tablixesJson;
        }

        var model = DeserializeTablixes(tablixesJson);
        // A parsed model with no tablixes has nothing to validate, so the input string is returned
        // as it came rather than re-serialized.
        if (model is null || !model.Tablixes.Any())
        {
            return tablixesJson;
        }

        var invalidEntries = GetInvalidEntries(model.Tablixes);
        if (invalidEntries.Count == 0)
        {
            return tablixesJson;
        }

        // Only the invalid tablixes reach the kernel; when regeneration fails, the result keeps
        // just the valid originals, so invalid tablixes are dropped rather than retained.
        var allTablixes = await RebuildInvalidAsync(invalidEntries, buildSettings);
        // From here the output is re-serialized, so even the valid originals come back in the
        // shape of _jsonOptions rather than as the input text.
        return BuildResultJson(model.Tablixes, invalidEntries, allTablixes);
    }

    /// <summary>
    /// Attempts to deserialize the TablixNew output JSON. Returns null on any exception so the
    /// caller can pass the input through unchanged.
    /// </summary>
    private TablixOutputModel? DeserializeTablixes(string tablixesJson)
    {
        try
        {
            return JsonUtilities.Deserialize<TablixOutputModel>(tablixesJson);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Runs <see cref="TablixValidator.GetInvalidTablixesWithErrors"/> on the deserialized
    /// TablixNew definitions and returns the failing ones with their error messages.
    /// </summary>
    private static IReadOnlyList<(TablixDefinition Tablix, IReadOnlyList<string> Errors)> GetInvalidEntries(
        IEnumerable<TablixDefinition> allTablixes)
        => TablixValidator.GetInvalidTablixesWithErrors(new TablixOutputModel { Tablixes = allTablixes });

    /// <summary>
    /// Rebuilds invalid TablixNew tablixes: each invalid tablix is serialized together with
    /// its validation issues, all of them are regenerated in one batch kernel call, and the
    /// returned JSON is deserialized into the rebuilt tablixes.
    ///
    /// Returns an empty list when the regeneration produced nothing or its output couldn't
    /// be parsed.
    /// </summary>
    private async Task<IEnumerable<TablixDefinition>> RebuildInvalidAsync(
        IReadOnlyList<(TablixDefinition Tablix, IReadOnlyList<string> Errors)> invalidEntries,
        BuildSettings buildSettings)
    {
        // Each tablix is wrapped in a one-element array before serializing, so every batch entry
        // has the same array shape as the tablix list.
        var batchJsons = invalidEntries
            .Select(entry => (
                TablixJson: JsonSerializer.Serialize(new[] { entry.Tablix }, _jsonOptions),
                Issues: (IReadOnlyList<string>)entry.Errors))
            .ToList();

        var rebuiltJson = await RebuildBatchAsync(batchJsons, buildSettings);

        IEnumerable<TablixDefinition> rebuiltTablixes;
        if (string.IsNullOrWhiteSpace(rebuiltJson))
        {
            rebuiltTablixes = new List<TablixDefinition>();
        }
        else
        {
            try
            {
                // A null model or missing Tablixes property yields an empty list, so one bad
                // repair answer costs the invalid tablixes but never the valid ones.
                rebuiltTablixes = JsonSerializer.Deserialize<TablixOutputModel>(rebuiltJson, _jsonOptions)?.Tablixes
                    ?? new List<TablixDefinition>();
            }
            catch
            {
                rebuiltTablixes = new List<TablixDefinition>();
            }
        }

        return rebuiltTablixes;
    }

    /// <summary>
    /// Runs the batch regeneration kernel call. Returns the raw JSON string from the regen
    /// prompt invocation, or an empty string when the build prompt couldn't be assembled or
    /// the kernel call failed.
    /// </summary>
    private async Task<string> RebuildBatchAsync(
        IEnumerable<(string TablixJson, IReadOnlyList<string> Issues)> batch,
        BuildSettings buildSettings)
    {
        // All invalid tablixes go into a single prompt; with three invalid tablixes there is one
        // kernel call, not three.
        var regeneratePrompt = PromptBuilder.BuildTablixBatchRegeneration(batch, buildSettings);
        if (string.IsNullOrWhiteSpace(regeneratePrompt))
        {
            return string.Empty;
        }

        try
        {
            var result = await _kernel.InvokePromptAsync(
                regeneratePrompt,
                new KernelArguments(_getPromptExecutionSettings(buildSettings)),
                cancellationToken: GetCancellationToken(buildSettings));

            // Every failure, cancellation included, becomes an empty string, so a cancelled repair
            // still returns the valid originals instead of throwing.
            return result?.ToString() ?? string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Builds the final JSON payload to hand back to DataRegionsBuilder: original tablixes
    /// that passed validation, followed by the rebuilt tablixes. Invalid original tablixes
    /// are dropped.
    /// </summary>
    private static string BuildResultJson(
        IEnumerable<TablixDefinition> allTablixes,
        IReadOnlyList<(TablixDefinition Tablix, IReadOnlyList<string> Errors)> invalidEntries,
        IEnumerable<TablixDefinition> keptRebuilt)
    {
        // Matching is by reference, so only the exact instances the validator reported are
        // removed; a valid tablix equal in content to an invalid one stays.
        var keptOriginal = allTablixes
            .Where(t => !invalidEntries.Any(e => ReferenceEquals(e.Tablix, t)))
            .ToList();

        // Rebuilt tablixes are appended after the kept originals, so a repaired tablix moves to
        // the end; with A valid, B invalid and C valid, the order becomes A, C, B'.
        var merged = keptOriginal.Concat(keptRebuilt).ToList();
        var output = new TablixOutputModel { Tablixes = merged };
        return JsonSerializer.Serialize(output, _jsonOptions);
    }

    /// <summary>
    /// A null token means the repair call cannot be cancelled.
    /// </summary>
    private static CancellationToken GetCancellationToken(BuildSettings buildSettings) =>
        buildSettings.CancellationToken ?? CancellationToken.None;
}
