/*
 * Adapts a Coder2<T0> to System.Text.Json. Reading parses the current JSON value into a
 * JsonDocument and hands its root element, with the coder, to JsonValueIO.Read. Writing encodes
 * the value with the coder and passes the result to JsonValueIO.Write.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// JSON converter that reads and writes values through a coder.
    /// </summary>
    /// <typeparam name="T0">The type to be serialized.</typeparam>
    internal class CodedJsonConverter<T0> : JsonConverter<T0>
    {
        private readonly Coder2<T0> _coder;

        public CodedJsonConverter(Coder2<T0> coder)
        {
            _coder = coder;
        }

        public override T0 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The document is disposed as soon as the value has been read, so nothing built from
            // the root element may be kept after this block.
            using (var document = JsonDocument.ParseValue(ref reader))
            {
                return JsonValueIO.Read<T0>(document.RootElement, _coder);
            }
        }

        public override void Write(Utf8JsonWriter writer, T0 value, JsonSerializerOptions options)
        {
            JsonValueIO.Write(_coder.Encode(value), writer);
        }
    }
}
