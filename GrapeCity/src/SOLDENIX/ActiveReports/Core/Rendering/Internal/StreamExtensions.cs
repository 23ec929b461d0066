/*
 * Reads a whole stream into a chain of pooled memory blocks and exposes them as one
 * ReadOnlySequence, which SnapshotSerializer.Load hands to a Utf8JsonReader.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Buffers;
    using System.IO;

    internal static class StreamExtensions
    {
        /// <summary>
        /// Each block holds at least bufferSize bytes; the stream is read until a read returns 0.
        /// </summary>
        public static ReadOnlySequence<byte> ToReadOnlySequence(this Stream stream, int bufferSize = 10_000_000)
        {
            MemorySegment first = null;
            MemorySegment last = null;
            int readResult;
            int offset;
            int endOffset = 0;
            do
            {
                var newSegment = new MemorySegment(bufferSize, last);
                first ??= newSegment;

                offset = 0;

                // Fills the current block until it is full or the stream reports no more data, so
                // every linked block except the last is completely full.
                do
                {
                    readResult = stream.ReadSpan(newSegment.Owner.Memory.Span.Slice(offset));
                    offset += readResult;
                } while (readResult > 0 && offset < newSegment.Owner.Memory.Length);

                // A block that received no bytes, such as one started just after the previous
                // block filled exactly, is released and never linked.
                if (offset > 0)
                {
                    last?.SetNext(newSegment);
                    last = newSegment;
                    endOffset = offset;
                }
                else
                    newSegment.Owner.Dispose();
            } while (readResult != 0);

            // endOffset is the byte count in the last linked segment, so it marks where the sequence
            // ends; an empty stream links no segment and gives an empty sequence.
            return last == null ? ReadOnlySequence<byte>.Empty : new ReadOnlySequence<byte>(first, 0, last, endOffset);
        }

        /// <summary>
        /// Reads through a rented array and copies the bytes into the span; the array goes back to
        /// the pool even if Read throws.
        /// </summary>
        private static int ReadSpan(this Stream stream, Span<byte> span)
        {
            var buffer = ArrayPool<byte>.Shared.Rent(span.Length);

            try
            {
                var result = stream.Read(buffer, 0, span.Length);
                new ReadOnlySpan<byte>(buffer, 0, result).CopyTo(span);
                return result;
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buffer);
            }
        }

        private sealed class MemorySegment : ReadOnlySequenceSegment<byte>
        {
            private readonly IMemoryOwner<byte> owner;

            internal IMemoryOwner<byte> Owner => owner;

            public MemorySegment(int bufferSize, MemorySegment previous)
            {
                owner = MemoryPool<byte>.Shared.Rent(bufferSize);
            
                Memory = Owner.Memory;
                // The start offset equals the previous block's start plus its length, e.g. with
                // 10,000,000-byte blocks the second starts at 10,000,000 and the first at 0.
                RunningIndex = (previous?.RunningIndex + previous?.Memory.Length) ?? 0;
            }

            /// <summary>
            /// Links the next block; the Next setter of the base class is protected.
            /// </summary>
            public void SetNext(MemorySegment nextSegment)
            {
                Next = nextSegment;
            }
        }
    }
}
