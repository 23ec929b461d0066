/*
 * Wraps another stream and passes every read, write, seek, length and position call straight to
 * it. Disposing the wrapper only flushes the wrapped stream and never closes it, so the stream
 * given to the constructor stays open and its owner must close it.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class DelegatingStream : Stream
  {
    private Stream innerStream;

    public DelegatingStream(Stream streamToClose)
    {
      innerStream = streamToClose;
    }

    public override void Flush()
    {
      innerStream.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      return innerStream.Read(buffer, offset, count);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      return innerStream.Seek(offset,origin);
    }

    public override void SetLength(long value)
    {
      innerStream.SetLength(value);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      innerStream.Write(buffer, offset, count);
    }

    public override bool CanRead
    {
      get { return innerStream.CanRead; }
    }

    public override bool CanSeek
    {
      get { return innerStream.CanSeek; }
    }

    public override bool CanWrite
    {
      get { return innerStream.CanWrite; }
    }

    public override long Length
    {
      get { return innerStream.Length; }
    }

    public override long Position
    {
      get
      {
        return innerStream.Position;
      }
      set
      {
        innerStream.Position = value;
      }
    }

    /// <summary>
    /// Neither base.Dispose nor innerStream.Dispose is called, so a using block around the wrapper
    /// leaves the inner stream flushed but still open.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      innerStream.Flush();
    }
  }
}
