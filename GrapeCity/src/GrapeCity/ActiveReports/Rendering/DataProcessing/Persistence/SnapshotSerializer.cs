using System.Buffers;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing.Persistence
{
    /// <summary>
    /// Represents serializer for plain data.
    /// </summary>
	public static class SnapshotSerializer
	{
		#region Internal names

		private static readonly JsonReaderOptions JsonReaderOptions;

		private static readonly JsonSerializerOptions JsonSerializerOptions;

		private static readonly JsonSerializerOptions PrettyJsonSerializerOptions;

		#endregion

		/// <summary>
		/// Both serializer option sets come from the same factory, differing only in indentation,
		/// so loading accepts what either Save variant writes.
		/// </summary>
		static SnapshotSerializer()
		{
			JsonSerializerOptions = JsonOptionsFactory.GetOptions(false);
			PrettyJsonSerializerOptions = JsonOptionsFactory.GetOptions(true);
			// The raw reader options copy depth, trailing-comma and comment settings from the
			// serializer options so that Load from a Stream parses by the same rules as Load from
			// text.
			JsonReaderOptions = new JsonReaderOptions
			{
				MaxDepth = JsonSerializerOptions.MaxDepth,
				AllowTrailingCommas = JsonSerializerOptions.AllowTrailingCommas,
				CommentHandling = JsonSerializerOptions.ReadCommentHandling
			};
		}
		#region Json
		/// <summary>
		/// Converts the specified string, which encodes Json data, into appropriated C# object.
		/// </summary>
		/// <typeparam name="T">The expected type of the Json data.</typeparam>
		/// <param name="s">The string, which encodes Json data.</param>
		/// <returns>The converted object.</returns>
		public static T Parse<T>(string s)
		{
			// An empty string is rejected together with null, since it holds no JSON value to
			// parse.
			if (string.IsNullOrEmpty(s))
				throw new System.ArgumentNullException(nameof(s));

			return Load<T>(new StringReader(s));
		}


		/// <summary>
		/// Writes the specified data onto the specified stream as Json.
		/// </summary>
		/// <typeparam name="T">The type of the Json data.</typeparam>
		/// <param name="output">The Stream to write to.</param>
		/// <param name="data">The data to write.</param>
		/// <param name="formatted">If True, the data will be formatted - split on lines and shifted.</param>
		public static void Save<T>(Stream output, T data, bool formatted = false)
		{
			// Relaxed escaping writes non-ASCII and HTML-sensitive characters unescaped, so the
			// output is meant for storage and is not fit to embed in HTML as it stands.
			var opt = new JsonWriterOptions
			{
				Indented = formatted,
				Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
			};

			// Disposing the writer flushes buffered JSON into the stream but leaves the stream
			// open; the caller still owns it.
			using var writer = new Utf8JsonWriter(output, opt);
			JsonSerializer.Serialize(writer, data, formatted ? PrettyJsonSerializerOptions : JsonSerializerOptions);
		}

		/// <summary>
		/// Writes the specified data onto the specified stream as Json.
		/// </summary>
		/// <typeparam name="T">The type of the Json data.</typeparam>
		/// <param name="textWriter">The TextWriter to write to.</param>
		/// <param name="data">The data to write.</param>
		/// <param name="formatted">If True, the data will be formatted - split on lines and shifted.</param>
		public static void Save<T>(TextWriter textWriter, T data, bool formatted = false)
		{
			// The whole document is built in memory as a string before being written; the escaping
			// comes from the serializer options, not the relaxed encoder used by the Stream
			// overload.
			string jsonString = JsonSerializer.Serialize(data, formatted ? PrettyJsonSerializerOptions : JsonSerializerOptions);
			textWriter.Write(jsonString);
		}

		/// <summary>
		/// Writes the specified data into the specified file as Json.
		/// </summary>
		/// <typeparam name="T">The type of the Json data.</typeparam>
		/// <param name="file">The destination file.</param>
		/// <param name="data">The data to write.</param>
		/// <param name="formatted">If True, the data will be formatted - split on lines and shifted.</param>
		public static void Save<T>(FileInfo file, T data, bool formatted = false)
		{
			// File.Create overwrites an existing file, and the stream is disposed after Save
			// returns.
			using var fStream = File.Create(file.FullName);
			Save(fStream, data, formatted);
		}

		/// <summary>
		/// Asynchronously serializes specified data into the specified stream as Json.
		/// </summary>
		/// <typeparam name="T">The type of the Json data.</typeparam>
		/// <param name="output">The stream to serialize to.</param>
		/// <param name="data">The data to write</param>
		/// <param name="token">The cancellation that allows cancel async operation.</param>
		public static Task SaveAsync<T>(Stream output, T data, CancellationToken token)
		{
			// Always compact output; there is no formatted option here.
			return JsonSerializer.SerializeAsync(output, data, JsonSerializerOptions, token);
		}

		/// <summary>
		/// Parses the specified stream as Json.
		/// </summary>
		/// <typeparam name="T">The type of the data.</typeparam>
		/// <param name="input">The input data.</param>
		public static T Load<T>(Stream input)
		{
			// The whole stream is buffered into pooled memory before parsing, and isFinalBlock is
			// true because the sequence holds all the input.
			var utf8JsonReader = new Utf8JsonReader(input.ToReadOnlySequence(), true, new JsonReaderState(JsonReaderOptions));

			return JsonSerializer.Deserialize<T>(ref utf8JsonReader, JsonSerializerOptions);
		}

		/// <summary>
		/// Parses the specified TextReader as Json.
		/// </summary>
		/// <typeparam name="T">The type of the data.</typeparam>
		/// <param name="textReader">The input data.</param>
		public static T Load<T>(TextReader textReader)
		{
			// The whole reader is read to the end before parsing begins.
			var jsonString = textReader.ReadToEnd();
			return JsonSerializer.Deserialize<T>(jsonString, JsonSerializerOptions);
		}

		/// <summary>
		/// Asynchronously deserializes the specified utf-8 encoded input stream as Json.
		/// </summary>
		/// <typeparam name="T">The type of the data.</typeparam>
		/// <param name="input">The input data.</param>
		/// <param name="token">The cancellation that allows cancel async operation.</param>
		public static ValueTask<T> LoadAsync<T>(Stream input, CancellationToken token)
		{
			return JsonSerializer.DeserializeAsync<T>(input, JsonSerializerOptions, token);
		}
		#endregion
	}
}
