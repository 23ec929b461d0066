/*
 * Loads a report document from an existing file, using a given format or one inferred from the
 * file extension. Loading itself is passed to the target object's LoadFromFile.
 */
using System;
using System.ComponentModel;
using System.IO;
using GrapeCity.Viewer.Common;

namespace GrapeCity.Viewer.WinformsSpecific
{
  public class FileDocumentLoader : IDocumentLoader
  {
    private readonly FileInfo _fileInfo;

    public FileDocumentLoader(FileInfo fileInfo) : this(fileInfo, DetectDocumentFormat(fileInfo))
    {
    }

    public FileDocumentLoader(FileInfo fileInfo, DocumentFormat format)
    {
      // A missing file fails at construction, not later at Load.
      if (!fileInfo.Exists)
      {
        throw new ArgumentException("no file at " + fileInfo.FullName);
      }

      DocumentFormat = format;
      _fileInfo = fileInfo;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static DocumentFormat? DetectDocumentFormat(string extension)
    {
      // Matching ignores case, so ".RDLX" maps to Rdlx. The argument must include the leading dot,
      // as FileInfo.Extension returns it.
      switch (extension.ToLowerInvariant())
      {
        case ".rpx":
          return DocumentFormat.Rpx;
        case ".rdf":
          return DocumentFormat.Rdf;
        case ".rdl":
        case ".rdlx":
        case ".rdlx-master":
          return DocumentFormat.Rdlx;
      }

      return null;
    }

    private static DocumentFormat DetectDocumentFormat(FileInfo fileInfo)
    {
      var format = DetectDocumentFormat(fileInfo.Extension);
      // Unknown extensions throw, so the one-argument constructor never produces a loader without
      // a format.
      if (!format.HasValue)
      {
        throw new ArgumentException("Unknown file format");
      }

      return format.Value;
    }

    public DocumentFormat DocumentFormat { get; private set; }

    public void Load(ILoadableFromFileAndStream obj)
    {
      obj.LoadFromFile(_fileInfo);
    }
	}
}
