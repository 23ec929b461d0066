/*
 * Implements IFileSystem directly on the local disk through System.IO, and the shared Instance
 * holds no state. WriteText creates or truncates the file, so earlier content is replaced, and
 * writes content in the given encoding.
 */
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
  internal sealed class RealFileSystem : IFileSystem
  {
    public static readonly RealFileSystem Instance = new RealFileSystem();

    public bool Exists(string path) => File.Exists(path);

    public Stream OpenRead(string path) => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);

    public void WriteText(string path, string content, Encoding encoding)
    {
      using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
      using (var writer = new StreamWriter(fileStream, encoding))
      {
        writer.Write(content);
      }
    }
  }
}
