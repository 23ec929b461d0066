/*
 * Appends serialized items to one temporary file and keeps an in-memory map from each key to the
 * byte offset where its item starts. Get seeks back to that offset and lets the persist
 * implementation read the item. The file is created in the given directory, or in machine-level
 * isolated storage when the path is empty or the directory cannot be created. Remove only drops
 * the offset, so the bytes stay in the file. Dispose closes the stream and deletes the file, after
 * which Add and Get throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Core.Document.ResourceStorage
{
  internal sealed class DiskCache<TKey, TItem> : ICache<TKey, TItem>, IDisposable where TKey : IEquatable<TKey>
  {
    private readonly object __readWriteLock = new object();
    private static readonly object __createFileLock=new object();
        
    private readonly IBinaryPersist<TItem> _persistImpl;
    private readonly IDictionary<TKey, PosInfo> _id2PosHash;
    private FileStream _stream;
    private IsolatedStorageFile _isf;
    private bool _disposed;
    private string _fileName = "";

    private struct PosInfo
    {
      public readonly long Pos;
      
      public PosInfo(long pos)
      {
        Pos = pos;
      }
    }
    
    public DiskCache(string initialPath, IBinaryPersist<TItem> persistImpl)
    {
      if (initialPath == null)
      {
        throw new ArgumentNullException("initialPath");
      }
      if (persistImpl==null)
      {
        throw new ArgumentNullException("persistImpl");
      }

      // The static lock makes constructors across instances create directories and pick file names
      // one after another.
      lock (__createFileLock)
      {
        if (!string.IsNullOrEmpty(initialPath))
        {
          try
          {
            if (!Directory.Exists(initialPath))
              Directory.CreateDirectory(initialPath);
          }
          catch (Exception)
          {
            // An empty path routes the file to isolated storage instead of failing construction.
            initialPath = "";
          }
        }
        if (initialPath.Length > 0 && !initialPath.EndsWith("\\"))
          initialPath += "\\";
        CreateFile(initialPath);
      }

      _id2PosHash = new Dictionary<TKey, PosInfo>();
      _persistImpl = persistImpl;
    }

    public void Add(TKey id, TItem objectToCache)
    {
      CheckStreamInitialized();

      if (_id2PosHash.ContainsKey(id))
      {
        throw new ArgumentException("Item already exists");
      }

      lock (__readWriteLock)
      {
        // The offset is recorded only after Save returns, so a failed Save leaves no key pointing
        // at partial bytes.
        var currentPos = _stream.Seek(0, SeekOrigin.End);
        // The writer and the reader are not disposed, because disposing them would close the
        // shared stream.
        var writer = new BinaryWriter(_stream);
        _persistImpl.Save(objectToCache, writer);

        _id2PosHash[id] = new PosInfo(currentPos);
        _stream.Flush();
      }
    }

    public TItem Get(TKey id)
    {
      CheckStreamInitialized();

      if (!_id2PosHash.ContainsKey(id))
      {
        throw new ArgumentException("Item not found");
      }

      lock (__readWriteLock)
      {
        var info = _id2PosHash[id];
        // Load must start exactly at the recorded offset, and the lock keeps another Add or Get
        // from moving the position in between.
        _stream.Seek(info.Pos, SeekOrigin.Begin);

        var reader = new BinaryReader(_stream);
        return _persistImpl.Load(reader);
      }
    }

    public bool Contains(TKey id)
    {
      return _id2PosHash.ContainsKey(id);
    }

    public void Remove(TKey key)
    {
      if (_id2PosHash.ContainsKey(key))
      {
        _id2PosHash.Remove(key);
      }
    }

    public int Count
    {
      get { return _id2PosHash.Count; }
    }

    public long Size
    {
      get
      {
        if (_stream == null || !_stream.CanSeek)
          return 0;

        lock (__readWriteLock)
        {
          // Seeking to the end returns the total number of bytes written so far.
          return _stream.Seek(0, SeekOrigin.End);
        }
      }
    }


    /// <summary>
    /// Tries "&lt;stamp&gt;.tmp", then "&lt;stamp&gt;-0001.tmp", "&lt;stamp&gt;-0002.tmp" and so
    /// on, retrying on access or IO errors. Once k reaches 1000 the error is rethrown, so at most
    /// 1001 names are tried.
    /// </summary>
    private static void CreateStream<T>(Func<string, T> createStream, out string newFileName, out T stream)
    {
      var now = DateTime.Now.ToString("yyyyMMdd-hhmmss");
      for (var k = 0; ; k++)
      {
        try
        {
          newFileName = now + (k == 0 ? "" : $"-{k:0000}") + ".tmp";
          stream = createStream(newFileName);
        }
        catch (UnauthorizedAccessException)
        {
          if (k >= 1000)
            throw;
          continue;
        }
        catch (IOException)
        {
          if (k >= 1000)
            throw;
          continue;
        }
        break;
      }
    }

    private static IsolatedStorageFile GetIsf()
    {
      try
        {
          (new IsolatedStorageFilePermission(PermissionState.Unrestricted)).Assert();
          return IsolatedStorageFile.GetMachineStoreForAssembly();
        }
        finally
        {
          System.Security.CodeAccessPermission.RevertAssert();
        }
    }

    private void CreateFile(string initialPath)
    {
      if (string.IsNullOrEmpty(initialPath))
      {
        _isf = GetIsf();
        CreateStream(filename => new IsolatedStorageFileStream(filename, FileMode.Create, _isf),
          out _fileName, out _stream);
      }
      else
      {
        string fileName;
        // DeleteOnClose has the system remove the file when the stream closes, and _fileName keeps
        // the full path for RemoveCacheFile.
        CreateStream(fileName1 => File.Create(Path.Combine(initialPath, fileName1), 1000, FileOptions.DeleteOnClose),
          out fileName, out _stream);
        _fileName = Path.Combine(initialPath, fileName);
      }
    }

    private void RemoveCacheFile()
    {
      if (_isf != null)
      {
        try
        {
          _isf.DeleteFile(_fileName);
          _isf.Close();
        }
        catch (ObjectDisposedException)
        {
          // If the isolated store was already disposed, a fresh machine store is opened just to
          // delete the file.
          using (var isf = IsolatedStorageFile.GetMachineStoreForAssembly())
          {
            isf.DeleteFile(_fileName);
          }
        }

        _isf = null;
      }

      if (!string.IsNullOrEmpty(_fileName))
      {
        try
        {
          File.Delete(_fileName);
        }
        catch (IOException)
        {
        }
      }

      _fileName = string.Empty;
    }

    private void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        _id2PosHash.Clear();
      }

      if (_stream != null)
      {
        var tmp = _stream;
        // The field is cleared before Close, so any later call finds a null stream and throws from
        // CheckStreamInitialized.
        _stream = null;
        tmp.Close();

        try
        {
          RemoveCacheFile();
        }
        catch (Exception)
        {
          // do nothing
        }
      }

      _disposed = true;
    }

    private void CheckStreamInitialized()
    {
      if (_stream == null)
      {
        throw new InvalidOperationException("Stream is not initialized");
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~DiskCache()
    {
      Dispose(false);
    }
  }
}
