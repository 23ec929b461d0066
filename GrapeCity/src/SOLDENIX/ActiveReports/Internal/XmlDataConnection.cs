/*
 * Adapts an XMLDataSource to IDbConnection so report code can get commands from it. CreateCommand
 * builds an XmlDataCommand over the same source, Database reports the source's FileURL, and State
 * is always Open, so no Open call is needed first.
 */
using GrapeCity.ActiveReports.Data;
using System;
using System.Data;

namespace GrapeCity.ActiveReports.Internal
{
  internal class XmlDataConnection : IDbConnection
  {
    private readonly XMLDataSource _source;

    /// <summary>
    /// The source is required because both the commands and the Database property read from it.
    /// </summary>
    public XmlDataConnection(XMLDataSource source)
    {
      if (source == null)
      {
        throw new ArgumentNullException("source");
      }

      _source = source;
    }

    #region IDbConnection Members

    public IDbTransaction BeginTransaction()
    {
      return null;
    }

    public IDbTransaction BeginTransaction(IsolationLevel il)
    {
      return null;
    }

    public void Close()
    {
    }

    public void ChangeDatabase(string databaseName)
    {
    }

    public IDbCommand CreateCommand()
    {
      return new XmlDataCommand(_source);
    }

    public void Open()
    {
    }

    public string ConnectionString
    {
      get
      {
        return string.Empty;
      }
      set
      {
      }
    }

    public int ConnectionTimeout
    {
      get
      {
        return 0x0;
      }
    }

    public string Database
    {
      get
      {
        return _source.FileURL;
      }
    }

    public ConnectionState State
    {
      get
      {
        return ConnectionState.Open;
      }
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
    }

    #endregion
  }
}
