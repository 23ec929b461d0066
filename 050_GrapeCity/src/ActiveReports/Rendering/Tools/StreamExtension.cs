/*
 * Stream helpers for copying to a byte array, reading as text, and wrapping in WrappedStream.
 */
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using System.IO;
    using GrapeCity.ActiveReports.Core.Rendering.Internal;

    public static class StreamExtension
    {
        public static byte[] ToArray(this Stream stream)
        {
            // A MemoryStream yields all its contents regardless of Position, while other streams
            // are copied only from their current position.
            if (stream is MemoryStream memoryStream)
            {
                return memoryStream.ToArray();
            }

            using (memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public static string ReadToEnd(this Stream stream)
        {
            // Disposing the reader also closes the stream passed in.
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static Stream MakeUndisposable(this Stream stream)
        {
            return new WrappedStream(stream);
        }
    }
}
