/*
 * Public entry point for saving and loading snapshot objects as JSON, with compact and indented
 * options taken from `JsonOptionsFactory`. `Load(Stream)` buffers the whole stream into a segment
 * sequence and reads it with a hand-built `Utf8JsonReader`. The other paths hand data straight to
 * `JsonSerializer`.
 */
namespace GrapeCity.ActiveReports.Rendering.DataProcessing.Persistence;

using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

public static class SnapshotSerializer
{
    private static readonly JsonReaderOptions JsonReaderOptions;
    private static readonly JsonSerializerOptions JsonSerializerOptions;
    private static readonly JsonSerializerOptions PrettyJsonSerializerOptions;

    static SnapshotSerializer()
    {
        JsonSerializerOptions = JsonOptionsFactory.GetOptions(false);
        PrettyJsonSerializerOptions = JsonOptionsFactory.GetOptions(true);

        // A hand-built `Utf8JsonReader` does not take these settings from serializer options, so
        // depth, trailing commas and comment handling are copied over to match.
        JsonReaderOptions = new JsonReaderOptions
        {
            MaxDepth = JsonSerializerOptions.MaxDepth,
            AllowTrailingCommas = JsonSerializerOptions.AllowTrailingCommas,
            CommentHandling = JsonSerializerOptions.ReadCommentHandling
        };
    }

    public static T Parse<T>(string s)
    {
        // Both null and empty input throw `ArgumentNullException`.
        if (string.IsNullOrEmpty(s)) throw new ArgumentNullException(nameof(s));
        return Load<T>(new StringReader(s));
    }

    public static void Save<T>(Stream output, T data, bool formatted = false)
    {
        // Relaxed escaping writes characters such as `<` and non-ASCII text as-is. `formatted`
        // selects both indentation and the pretty options.
        using var writer = new Utf8JsonWriter(output, new JsonWriterOptions { Indented = formatted, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        JsonSerializer.Serialize(writer, data, formatted ? PrettyJsonSerializerOptions : JsonSerializerOptions);
    }

    public static void Save<T>(TextWriter textWriter, T data, bool formatted = false)
    {
        var json = JsonSerializer.Serialize(data, formatted ? PrettyJsonSerializerOptions : JsonSerializerOptions);
        textWriter.Write(json);
    }

    public static void Save<T>(FileInfo file, T data, bool formatted = false)
    {
        using var stream = File.Create(file.FullName);
        Save(stream, data, formatted);
    }

    public static Task SaveAsync<T>(Stream output, T data, CancellationToken token)
    {
        // Always uses the compact options.
        return JsonSerializer.SerializeAsync(output, data, JsonSerializerOptions, token);
    }

    public static T Load<T>(Stream input)
    {
        var seq = input.ToReadOnlySequence(10000000);
        // `isFinalBlock` is true because the whole stream is already buffered in the sequence.
        var reader = new Utf8JsonReader(seq, isFinalBlock: true, new JsonReaderState(JsonReaderOptions));
        return JsonSerializer.Deserialize<T>(ref reader, JsonSerializerOptions);
    }

    public static T Load<T>(TextReader textReader)
    {
        // Reads all remaining text into one string before parsing.
        return JsonSerializer.Deserialize<T>(textReader.ReadToEnd(), JsonSerializerOptions);
    }

    public static ValueTask<T> LoadAsync<T>(Stream input, CancellationToken token)
    {
        return JsonSerializer.DeserializeAsync<T>(input, JsonSerializerOptions, token);
    }
}
