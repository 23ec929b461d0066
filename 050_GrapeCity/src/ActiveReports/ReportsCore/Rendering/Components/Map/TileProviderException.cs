using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map
{
  /// <summary>
  /// Exception that is thrown by tile provider when an error occurs during tile retrieval
  /// </summary>
  [Serializable]
  class TileProviderException : ApplicationException
  {
    /// <summary>
    /// Instantiates the exception using the given <paramref name="message"/> 
    /// </summary>
    public TileProviderException(string message) : base(message) 
    {
    }

    /// <summary>
    /// Instantiates the exception using the given <paramref name="info"/> and <paramref name="context"/>,
    /// this supports the serialization framework in .NET.
    /// </summary>
    protected TileProviderException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
