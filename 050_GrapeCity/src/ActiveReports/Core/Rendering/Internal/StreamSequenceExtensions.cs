/*
 * Reads a whole stream into a `ReadOnlySequence<byte>` made of linked segments rented from
 * `MemoryPool<byte>.Shared`. Each segment is filled completely before the next is rented, which
 * keeps the running indexes correct. `RentRead` copies through a pooled array because it uses the
 * array-based `Stream.Read`.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

using System;
using System.Buffers;
using System.IO;

internal static class StreamSequenceExtensions
{
    public static ReadOnlySequence<byte> ToReadOnlySequence(this Stream stream, int segmentSize = 10000000)
    {
        MemorySegment firstSegment = null;
        MemorySegment current = null;
        int read;
        int readBytes;
        int endIndex = 0;

        do
        {
            var segment = new MemorySegment(segmentSize, current);
            firstSegment ??= segment;
            readBytes = 0;

            do
            {
                read = stream.RentRead(segment.Buffer.Memory.Span.Slice(readBytes));
                readBytes += read;
            } while (read > 0 && readBytes < segment.Buffer.Memory.Length);

            // Only segments that received data are linked; `endIndex` marks how many bytes of the
            // last one are used.
            if (readBytes > 0)
            {
                current?.SetNext(segment);
                current = segment;
                endIndex = readBytes;
            }
            else
            {
                segment.Buffer.Dispose();
            }
        } while (read != 0);

        // An empty stream leaves current null, so an empty sequence is returned.
        return current == null ? ReadOnlySequence<byte>.Empty : new ReadOnlySequence<byte>(firstSegment, 0, current, endIndex);
    }

    private sealed class MemorySegment : ReadOnlySequenceSegment<byte>
    {
        private readonly IMemoryOwner<byte> _memoryOwner;
        internal IMemoryOwner<byte> Buffer => _memoryOwner;

        public MemorySegment(int size, MemorySegment previous)
        {
            _memoryOwner = MemoryPool<byte>.Shared.Rent(size);
            Memory = Buffer.Memory;
            // Offset equals the previous segment's start plus its full memory length, since every
            // linked segment but the last is filled to that length.
            RunningIndex = previous?.RunningIndex + previous?.Memory.Length ?? 0;
        }

        public void SetNext(MemorySegment next) => Next = next;
    }

    private static int RentRead(this Stream s, Span<byte> buffer)
    {
        var tmp = ArrayPool<byte>.Shared.Rent(buffer.Length);
        try
        {
            var read = s.Read(tmp, 0, buffer.Length);
            new ReadOnlySpan<byte>(tmp, 0, read).CopyTo(buffer);
            return read;
        }
        finally
        {
            ArrayPool<byte>.Shared.Return(tmp);
        }
    }
}
