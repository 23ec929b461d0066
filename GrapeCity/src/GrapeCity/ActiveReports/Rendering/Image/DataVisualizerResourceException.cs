using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Properties;

namespace GrapeCity.ActiveReports.Rendering.Image
{
  /// <summary>
  /// Represents an exception thrown during internal data visualizer processing.
  /// </summary>
  [Serializable]
  public sealed class DataVisualizerResourceException : ArgumentException
  {
    /// <summary>
    /// Gets data visualizer type that caused the exception.
    /// </summary>
    public DataVisualizerType Type
    {
      // Type is stored in Data as text so that the exception serializes with plain strings. It is
      // parsed back into the enum on each read.
      get
      {
        // With the parameterless constructor Data holds no "Type", so reading this property
        // throws.
        return (DataVisualizerType) Enum.Parse(typeof(DataVisualizerType), Data["Type"].ToString());
      }
    }

    /// <summary>
    /// Gets image source of invalid data visualizer resource.
    /// </summary>
    public ImageSource Source
    {
      get
      {
        // As with Type, this needs the value the constructor stored in Data.
        return (ImageSource) Enum.Parse(typeof(ImageSource), Data["Source"].ToString());
      }
    }

    /// <summary>
    /// Gets resource key of invalid data visualizer resource.
    /// </summary>
    public string Resource
    {
      // The "Resource" entry is absent after the parameterless constructor, and ToString on it
      // then throws.
      get { return Data["Resource"].ToString(); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Rendering.Image.DataVisualizerResourceException"/> class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public DataVisualizerResourceException() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Rendering.Image.DataVisualizerResourceException"/> class from inner <paramref name="exception"/>
    /// with specified data visualizer <paramref name="type"/>, resource <paramref name="source"/> and <paramref name="resource"/> key.
    /// </summary>
    /// <param name="type">Data visualizer type that caused invalid reference.</param>
    /// <param name="source">The resource source.</param>
    /// <param name="resource">The resource key.</param>
    /// <param name="exception">The inner exception.</param>
    internal DataVisualizerResourceException(DataVisualizerType type, ImageSource source, string resource, Exception exception)
      : base(exception.Message, exception)
    {
      // Values go into Data instead of fields, so no custom serialization code is needed to keep
      // them.
      Data["Type"] = type.ToString();
      Data["Source"] = source.ToString();
      Data["Resource"] = resource;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Rendering.Image.DataVisualizerResourceException"/> class with serialized data.
    /// </summary>
    /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
    /// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is null or <see cref="P:System.Exception.HResult"/> is zero (0). </exception>
    /// <exception cref="T:System.ArgumentNullException">The <paramref name="info"/> parameter is null. </exception>
    ///   
    /// <exception cref="T:System.Security.Permissions.SecurityPermission">
    /// <paramref name="info"/> is a null reference.
    /// </exception>
    ///<filterpriority>2</filterpriority>
    protected DataVisualizerResourceException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    /// <summary>
    /// Gets a message that describes the exception.
    /// </summary>
    public override string Message
    {
      // Message reads Type, Source and Resource from Data, so it throws when those entries are
      // missing.
      get { return string.Format(Rendering.Properties.Resources.DataVisualizerResourceNotFound, Type, Source, Resource); }
    }
  }
}
